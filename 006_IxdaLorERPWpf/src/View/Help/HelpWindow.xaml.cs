/*
 * Opens help in its own window. The window title combines a translated prefix with the page title,
 * and the embedded browser loads the help page for the view. Web links are intercepted and opened
 * outside the window.
 */
using IxdaLor.ERP.Wpf.Helpers.Help;
using IxdaLor.ERP.Wpf.Localization;
using System.Windows;
using System.Windows.Navigation;

namespace IxdaLor.ERP.Wpf.View.Help;

public partial class HelpWindow : Window
{
    public HelpWindow(string viewKey, string pageTitle)
    {
        InitializeComponent();
        // When pageTitle is null, empty or whitespace, the title defined in XAML is kept.
        if (!string.IsNullOrWhiteSpace(pageTitle))
        {
            // The prefix is looked up by key from the translation source, so it follows the
            // current language.
            Title = TranslationSource.Instance["UserManualWindowTitlePrefix"] + pageTitle;
        }
        HelpBrowser.Navigating += HelpBrowser_Navigating;
        HelpBrowser.Navigate(HelpContentProvider.GetHelpUri(viewKey, pageTitle));
    }

    private void HelpBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
    {
        if (e.Uri is null)
            return;

        // http and https navigations are cancelled and passed to the shell. All other schemes stay
        // inside HelpBrowser.
        if (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps)
        {
            e.Cancel = true;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            catch
            {
                // ignored
            }
        }
    }
}
