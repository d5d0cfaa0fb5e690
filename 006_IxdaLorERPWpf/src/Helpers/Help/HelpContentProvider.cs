using System.IO;

namespace IxdaLor.ERP.Wpf.Helpers.Help
{
    /// <summary>The help page of a screen: Help\&lt;view key&gt;.html beside the program, else Help\index.html.</summary>
    public static class HelpContentProvider
    {
        public static Uri GetHelpUri(string viewKey, string pageTitle)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Help");
            var page = Path.Combine(folder, (string.IsNullOrWhiteSpace(viewKey) ? "index" : viewKey) + ".html");
            return new Uri(File.Exists(page) ? page : Path.Combine(folder, "index.html"));
        }
    }
}
