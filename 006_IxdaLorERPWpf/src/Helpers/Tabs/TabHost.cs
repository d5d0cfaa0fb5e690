using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Workspace;

namespace IxdaLor.ERP.Wpf.Helpers.Tabs
{
    /// <summary>
    /// يضع أي UserControl داخل Tab جديد في الشاشة الرئيسية (بدل شاشة منبثقة).
    /// </summary>
    public static class TabHost
    {
        /// <summary>ما إذا كانت الشاشة الرئيسية (TabPanel) جاهزة.</summary>
        public static bool IsAvailable => TabPanelViewModel.Current != null;

        /// <summary>
        /// إضافة شاشة كـ Tab وعرضها. إن لم تكن الشاشة الرئيسية جاهزة، تُفتح كشاشة منبثقة.
        /// </summary>
        public static WorkspaceTab Open(string key, UserControl content, string title, bool hideSideMenu = false, bool replace = false)
        {
            // A null content opens nothing, neither a tab nor a window, and returns null.
            if (content == null) return null;

            var panel = TabPanelViewModel.Current;
            if (panel != null)
            {
                CloseSameKey(panel, key, replace);
                // Any duplicate handling for the key is done by AddContentTab. This returns
                // whatever that method gives back.
                return panel.AddContentTab(key, content, title, hideSideMenu);
            }

            // This fallback blocks until the window is closed, and callers always get null here,
            // so they cannot close it through Close(tab).
            OpenAsWindow(content, title);
            return null;
        }

        /// <summary>
        /// فتح Tab واستدعاء callback عند إغلاقه (حفظ، Back، أو غيره) — بديل عن ShowDialog()
        /// </summary>
        public static WorkspaceTab OpenThen(string key, UserControl content, string title, System.Action onClosed, bool hideSideMenu = false, bool replace = false)
        {
            if (content == null) return null;

            var panel = TabPanelViewModel.Current;
            if (panel == null)
            {
                // ShowDialog blocks here, so onClosed runs only after the user has closed the
                // window. That matches the tab path, where it runs on Closed.
                OpenAsWindow(content, title);
                onClosed?.Invoke();
                return null;
            }

            CloseSameKey(panel, key, replace);
            var tab = panel.AddContentTab(key, content, title, hideSideMenu);
            // If AddContentTab returns null, onClosed is never called.
            if (tab != null && onClosed != null)
                tab.Closed += (s, e) => onClosed();
            return tab;
        }

        /// <summary>
        /// فتح Tab واشتراك في RequestClose عبر callback — لشاشات CloseRequested
        /// </summary>
        public static WorkspaceTab Open(string key, UserControl content, string title,
            System.Action<System.EventHandler> subscribeCloseRequested, bool hideSideMenu = false)
        {
            // Each RequestClose closes this tab. In window mode tab is null, so the handler is
            // never subscribed.
            var tab = Open(key, content, title, hideSideMenu);
            if (tab != null && subscribeCloseRequested != null)
                subscribeCloseRequested(delegate { Close(tab); });
            return tab;
        }

        /// <summary>
        /// إغلاق Tab المعطى.
        /// </summary>
        public static void Close(WorkspaceTab tab)
        {
            // Without a main panel this does nothing. A screen shown through OpenAsWindow is not
            // closed by this method.
            if (tab != null)
                TabPanelViewModel.Current?.CloseWorkspaceTab(tab);
        }

        /// <summary>
        /// يغلق الـ Tab أو النافذة التي تحتوي العنصر — استخدمه عند "Back" داخل شاشة مفتوحة كـ Tab
        /// </summary>
        public static void CloseHost(DependencyObject view)
        {
            if (view == null) return;

            var panel = TabPanelViewModel.Current;
            if (panel != null)
            {
                foreach (var tab in panel.WorkspaceTabs)
                {
                    // Walk up from the view to find which tab's Content holds it. Views nested
                    // inside the content must still close their own tab.
                    var dep = view;
                    while (dep != null)
                    {
                        if (ReferenceEquals(dep, tab.Content))
                        {
                            panel.CloseWorkspaceTab(tab);
                            return;
                        }
                        // The visual parent is tried first and the logical parent is the fallback.
                        // That covers elements that are not yet in the visual tree, or that only
                        // have a logical link.
                        dep = System.Windows.Media.VisualTreeHelper.GetParent(dep) ?? System.Windows.LogicalTreeHelper.GetParent(dep);
                    }
                }
            }

            // This runs only when no tab holds the view. The main window and the Dashboard are
            // never closed here, so Back cannot shut the application shell.
            if (view is FrameworkElement fe)
            {
                var window = Window.GetWindow(fe);
                if (window != null && !ReferenceEquals(window, System.Windows.Application.Current?.MainWindow) && !(window is Dashboard))
                    window.Close();
            }
        }

        /// <summary>With replace, the tabs already open under the key close first, so the new content takes their place.</summary>
        private static void CloseSameKey(TabPanelViewModel panel, string key, bool replace)
        {
            if (replace)
                foreach (var open in panel.WorkspaceTabs.Where(t => t.Key == key).ToList())
                    panel.CloseWorkspaceTab(open);
        }

        private static void OpenAsWindow(UserControl content, string title)
        {
            var window = new Window
            {
                Title = title,
                Content = content,
                Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
                Background = Helpers.Background.BackgroundHelper.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized
            };
            // This is a modal call, so Open and OpenThen do not return until the user closes the
            // window.
            window.ShowDialog();
        }
    }
}
