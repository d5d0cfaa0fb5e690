using System.Resources;

namespace IxdaLor.ERP.Wpf.Helpers.PageTitles
{
    /// <summary>Page titles by view key, from CommonRes.resx.</summary>
    public static class CommonRes
    {
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("IxdaLor.ERP.Wpf.Helpers.PageTitles.CommonRes", typeof(CommonRes).Assembly);
    }
}
