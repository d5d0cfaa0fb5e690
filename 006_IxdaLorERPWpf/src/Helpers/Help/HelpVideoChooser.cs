/*
 * Shows a modal list of the given videos, captioned by title, and returns the video picked by
 * double-click or Enter.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Helpers.Help
{
    /// <summary>Lets the user pick one of a screen's help videos; null when the picker is closed without a choice.</summary>
    public static class HelpVideoChooser
    {
        public static HelpVideo Pick(string viewKey, IReadOnlyList<HelpVideo> videos)
        {
            // The first video starts selected, so Enter alone picks it. With an empty list nothing
            // is selected, and Enter yields null.
            var list = new ListBox { ItemsSource = videos, DisplayMemberPath = nameof(HelpVideo.Title), SelectedIndex = 0, Margin = new Thickness(8) };
            var window = new Window
            {
                Title = TranslationSource.Instance["HelpVideoLabel"],
                Width = 420,
                Height = 360,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = list
            };
            HelpVideo chosen = null;
            list.MouseDoubleClick += (_, _) => { chosen = list.SelectedItem as HelpVideo; window.Close(); };
            list.KeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Enter) { chosen = list.SelectedItem as HelpVideo; window.Close(); } };
            // ShowDialog blocks until the window closes, so chosen holds whatever a handler set
            // before it called Close.
            window.ShowDialog();
            return chosen;
        }
    }
}
