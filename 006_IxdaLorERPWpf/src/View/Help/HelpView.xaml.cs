/*
 * Shows the help page for a view in an embedded browser and sends web links to the system's
 * default handler instead.
 */
using IxdaLor.ERP.Wpf.Helpers.Help;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace IxdaLor.ERP.Wpf.View.Help;

public partial class HelpView : UserControl
{
    public HelpView(string viewKey, string pageTitle)
    {
        InitializeComponent();
        // The handler is attached before Navigate, so the first navigation is checked too.
        HelpBrowser.Navigating += HelpBrowser_Navigating;
        HelpBrowser.Navigate(HelpContentProvider.GetHelpUri(viewKey, pageTitle));
    }

    private void HelpBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
    {
        if (e.Uri is null)
            return;

        // Only http and https links are cancelled and handed to the shell. Other schemes load
        // inside the embedded browser.
        if (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps)
        {
            e.Cancel = true;
            try
            {
                // UseShellExecute lets the URL open in its associated application. Any failure is
                // swallowed.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            catch
            {
                // ignored
            }
        }
    }
}
