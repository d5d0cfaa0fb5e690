/*
 * Runs the main shell window after login. On load it refreshes company settings, starts with the
 * compact menu, shows the user name and lays out the header for the current language; for
 * main-department users it also binds and loads the shared department filter. When the tab view
 * model reports IsSideMenuVisible as Collapsed, the side menu becomes an overlay: a
 * TranslateTransform slides it away, and a hot zone brings it back on mouse enter, with
 * _menuHiddenMode gating both mouse handlers. Closing the window asks about a backup, waits up to
 * 30 seconds for any open session to close while still pumping messages, then exits the process.
 * Logout sets _isLoggingOut so that this close path is skipped and the login window is shown
 * instead.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Tools;
using IxdaLor.ERP.Wpf.View.Login;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Settings.Printing;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf;

/// <summary>
/// Main shell window: hosts the tabbed workspace, the side menu and the
/// header toolbar (settings, help videos, language, current user).
/// </summary>
public partial class Dashboard : Window
{
    /// <summary>
    /// Used only on load, to refresh the company settings before the rest of the window is set up.
    /// </summary>
    private readonly IndexViewModel _settingViewModel;
    private readonly ERPServices _services;
    /// <summary>
    /// Set by logout before it calls Close, so Window_Closing skips the backup prompt and the
    /// process exit while the login window is being shown.
    /// </summary>
    private bool _isLoggingOut;
    /// <summary>
    /// True only while the menu is an overlay; the hot-zone and mouse-leave handlers return at once
    /// when it is false.
    /// </summary>
    private bool _menuHiddenMode;
    /// <summary>
    /// Created lazily by EnsureMenuTransform and reused, so every slide animates the same object;
    /// it is detached from the menu when the docked layout is restored.
    /// </summary>
    private TranslateTransform? _menuTransform;

    public Dashboard(IndexViewModel settingViewModel, ERPServices services)
    {
        InitializeComponent();
        _settingViewModel = settingViewModel;
        _services = services;
        // Setup waits for Loaded because it reads DataContext, so the PropertyChanged subscription
        // happens only if the view model is assigned before the window loads.
        this.Loaded += Dashboard_Loaded;
    }

    private async void Dashboard_Loaded(object sender, RoutedEventArgs e)
    {
        await _settingViewModel.UpdateCompanySettingOnLogin();
        SetToggleCollapsedMenu();
        DisplayCurrentUser();
        DisplayCurrentUser();
        UpdateLanguageToggleCaption();
        ApplyLanguageLayout();
        await InitializeGlobalDepartmentFilterAsync();

        // If DataContext is not a TabPanelViewModel, nothing is subscribed and the side menu never
        // switches to overlay mode.
        if (this.DataContext is TabPanelViewModel vm)
        {
            vm.PropertyChanged += OnTabWorkspacePropertyChanged;
        }
    }

    private void OnTabWorkspacePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Other property changes are ignored; the new visibility is read from the sender rather
        // than from the event.
        if (e.PropertyName == nameof(TabPanelViewModel.IsSideMenuVisible)
            && sender is TabPanelViewModel vm)
        {
            ApplySideMenuVisibility(vm.IsSideMenuVisible);
        }
    }

    /// <summary>الوضع C (مخفية حتى يمر الماوس): القائمة انسحابية فوق المحتوى
    /// ومنطقة المحتوى (contentArea) تتمدد لعمودين.</summary>
    private void ApplySideMenuVisibility(Visibility v)
    {
        // Returns early if the named elements do not exist yet.
        if (sideMenuGrid is null || contentArea is null)
        {
            return;
        }
        // Collapsed switches to overlay mode; any other value, Hidden included, restores the
        // docked layout.
        if (v == Visibility.Collapsed)
        {
            _menuHiddenMode = true;
            // المحتوى يملأ العرض.
            Grid.SetColumnSpan(contentArea, 2);
            // القائمة فوق المحتوى وخارجة من الشبكة.
            Panel.SetZIndex(sideMenuGrid, 1000);
            sideMenuGrid.Effect = new System.Windows.Media.Effects.DropShadowEffect
            {
                BlurRadius = 18, ShadowDepth = 0, Opacity = 0.45, Color = System.Windows.Media.Colors.Black
            };
            // Jumps without animation by the menu's own width, moving it out of view; for example,
            // a 320-wide menu gets X = 320.
            SlideMenu(toX: MenuWidth(), animate: false);
            if (menuHotZone is not null)
            {
                menuHotZone.Visibility = Visibility.Visible;
            }
        }
        else
        {
            _menuHiddenMode = false;
            // أوقف الأنيميشن ثم أزل الـ transform نهائيًا ⇒ القائمة تعود بموضعها الطبيعي.
            _menuTransform?.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, null);
            sideMenuGrid.RenderTransform = null;
            sideMenuGrid.Effect = null;
            Grid.SetColumnSpan(contentArea, 1);
            Panel.SetZIndex(sideMenuGrid, 0);
            if (menuHotZone is not null)
            {
                menuHotZone.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Falls back to 320 while ActualWidth is 0, for example before layout has measured the menu,
    /// so the hide offset is never zero.
    /// </summary>
    private double MenuWidth() =>
        sideMenuGrid.ActualWidth > 0 ? sideMenuGrid.ActualWidth : 320;

    private void EnsureMenuTransform()
    {
        // The transform is reattached if RenderTransform was set to null when the docked layout
        // was restored.
        _menuTransform ??= new TranslateTransform();
        if (sideMenuGrid.RenderTransform != _menuTransform)
        {
            sideMenuGrid.RenderTransform = _menuTransform;
        }
    }

    private void SlideMenu(double toX, bool animate = true)
    {
        EnsureMenuTransform();
        if (!animate)
        {
            // Clearing the animation is needed so the direct X assignment takes effect; otherwise
            // an animated value would override the local one.
            _menuTransform!.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, null);
            _menuTransform.X = toX;
            return;
        }
        // With no From value the slide starts at the current X, so reversing in mid-slide
        // continues smoothly over 220 ms with ease-out.
        var anim = new System.Windows.Media.Animation.DoubleAnimation
        {
            To = toX,
            Duration = System.TimeSpan.FromMilliseconds(220),
            EasingFunction = new System.Windows.Media.Animation.CubicEase
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            }
        };
        _menuTransform!.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, anim);
    }

    private void MenuHotZone_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (!_menuHiddenMode)
        {
            return;
        }
        // The hot zone is hidden while the menu is open, so the menu's own MouseLeave is what
        // closes it again.
        SlideMenu(toX: 0);
        if (menuHotZone is not null)
        {
            menuHotZone.Visibility = Visibility.Collapsed;
        }
    }

    private void SideMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (!_menuHiddenMode)
        {
            return;
        }
        SlideMenu(toX: MenuWidth());
        if (menuHotZone is not null)
        {
            menuHotZone.Visibility = Visibility.Visible;
        }
    }

    // ---- global department filter (in the settings popup) ----
    private async Task InitializeGlobalDepartmentFilterAsync()
    {
        // Only main-department users get the filter; for everyone else deptFilterInPopup keeps its
        // markup visibility and no data is loaded.
        if (!Service.WpfCurrentUser.Shared.IsMainDepartment)
        {
            return;
        }
        deptFilterInPopup.DataContext = Service.DepartmentFilterState.Shared;
        deptFilterInPopup.Visibility = Visibility.Visible;
        // The popup binds to the same shared state object that LoadAsync fills.
        await Service.DepartmentFilterState.Shared.LoadAsync(_services);
    }

    private async void PopupSettings_Opened(object sender, EventArgs e)
    {
        if (!Service.WpfCurrentUser.Shared.IsMainDepartment)
        {
            return;
        }
        // Reloads every time the settings popup opens, so the list reflects current data rather
        // than the load at startup.
        await Service.DepartmentFilterState.Shared.LoadAsync(_services);
    }

    // Loads the help-video list when the search popup opens, then focuses the search box.
    private async void PopupHelpVideoSearch_Opened(object sender, EventArgs e)
    {
        if (this.DataContext is TabPanelViewModel tabVm)
        {
            await tabVm.HelpVideoSearch.EnsureLoadedAsync();
        }
        // Focus is set even when the DataContext is not a TabPanelViewModel and nothing was
        // loaded.
        TxtHelpVideoSearch.Focus();
    }

    #region Initial Method

    private void SetToggleCollapsedMenu()
    {
        // 6 star is half of the 12 star used for the extended menu, so the compact column takes a
        // smaller share of the width.
        var widthCollapsed = new GridLength(6, GridUnitType.Star);

        // Only extendedMenu is null-checked; collapsedMenu and menuColumn are used as they are.
        if (extendedMenu != null)
        {
            extendedMenu.Visibility = Visibility.Collapsed;
            collapsedMenu.Visibility = Visibility.Visible;
            this.menuColumn.Width = widthCollapsed;
        }
    }

    public void DisplayCurrentUser()
    {
        // Any exception while reading the user shows the localized DataLoadError text instead.
        try
        {
            var currentUser = WpfCurrentUser.Shared;
            if (currentUser.IsAuthenticated)
            {
                if (!string.IsNullOrEmpty(currentUser.Name))
                {
                    txtCurrentUser.Text = currentUser.Name;
                }
                else
                {
                    txtCurrentUser.Text = TranslationSource.Instance["CurrentUserNameEmpty"];
                }
            }
            else
            {
                txtCurrentUser.Text = TranslationSource.Instance["CurrentUserMissing"];
            }
        }
        catch (Exception)
        {
            txtCurrentUser.Text = TranslationSource.Instance["DataLoadError"];
        }
    }

    // ---- العربية/الإنجليزية: التشغيل من اليمين لليسار ----

    // معاينة الزر يمثل "التالي": في وضع العربية يظهر الإنجليزية، والعكس.
    private void UpdateLanguageToggleCaption() =>
        BtnLanguageToggle.Content = AppLanguage.IsEnglish ? "عربي" : "English";

    /// <summary>نقل تخطيط الهيدر واتجاه مساحة العمل حسب اللغة.</summary>
    private void ApplyLanguageLayout()
    {
        // The language is read once, so every setting below uses the same value.
        var isEn = AppLanguage.IsEnglish;
        var rtl = FlowDirection.RightToLeft;
        var ltr = FlowDirection.LeftToRight;

        // The workspace host flows right-to-left in English and left-to-right in Arabic, while the
        // content area and side menu are pinned to left-to-right whatever the language.
        WorkspaceHost.FlowDirection = isEn ? rtl : ltr;
        contentArea.FlowDirection = ltr;   // محتوى الشاشات يظل بإعداداته الأصلية
        sideMenuGrid.FlowDirection = ltr;  // القائمة الجانبية يسار/يمين

        // نقل الأقسام + محاذاتها واتجاهها حسب اللغة
        Grid.SetColumn(HeaderIdentity, isEn ? 0 : 2);
        // Identity and toolbar swap columns 0 and 2. In English, identity sits in column 0,
        // left-aligned with a left margin of 10, and the toolbar sits in column 2, right-aligned.
        Grid.SetColumn(HeaderToolbar, isEn ? 2 : 0);
        HeaderIdentity.HorizontalAlignment = isEn ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        HeaderToolbar.HorizontalAlignment = isEn ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        HeaderIdentity.Margin = isEn ? new Thickness(10, 0, 0, 0) : new Thickness(0, 0, 10, 0);
        HeaderToolbar.Margin = isEn ? new Thickness(0, 0, 10, 0) : new Thickness(10, 0, 0, 0);
        var headerFlow = isEn ? ltr : rtl;
        HeaderIdentity.FlowDirection = headerFlow;
        HeaderUserBadge.FlowDirection = headerFlow;
    }

    private void BtnLanguageToggle_Click(object sender, RoutedEventArgs e)
    {
        // تبديل اللغة + تحديث الواجهة.
        AppLanguage.Toggle();

        // Both refreshes run after Toggle, so they read the new value of AppLanguage.IsEnglish.
        UpdateLanguageToggleCaption();
        ApplyLanguageLayout();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // Logout has already closed the session and shown the login window, so the backup prompt
        // and Environment.Exit must not run.
        if (_isLoggingOut)
        {
            return;
        }

        // Cancel keeps the window open; No closes without a backup; Yes takes a backup first.
        var backupAnswer = MessageBox.Show(Core.Resources.Messages.DoYouWantTakeBackup, TranslationSource.Instance["NoticeDialogTitle"], MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
        // Cancel keeps the window open; with YesNoCancel, dismissing the dialog also returns
        // Cancel.
        if (backupAnswer == MessageBoxResult.Cancel)
        {
            e.Cancel = true;
            return;
        }

        // A failed backup leads to a second question, and any answer but Yes keeps the window
        // open.
        if (backupAnswer == MessageBoxResult.Yes && !TakeExitBackup())
        {
            var resultMessageBox = MessageBox.Show(TranslationSource.Instance["ExitWithoutBackupQuestion"], TranslationSource.Instance["NoticeDialogTitle"],
                 MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (resultMessageBox != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }
        }

        // The session is closed before Environment.Exit(0), which ends the whole process at once.
        CloseActiveSessionAndWait();
        System.Environment.Exit(0);
    }

    private bool TakeExitBackup()
    {
        var backupPath = ERPSettingProperty.BackupPath;
        // A blank path is reported to the user and counts as a failed backup.
        if (string.IsNullOrWhiteSpace(backupPath))
        {
            _services.DisplayMessage(Core.Resources.Messages.BackupPathNotValid);
            return false;
        }

        // The file name carries the local time down to the second, in the form
        // ERP_yyyy_MM_dd_HH_mm_ss.bak.
        var backupFilePath = System.IO.Path.Combine(
            backupPath,
            $"ERP{DateTime.Now.ToString("_yyyy_MM_dd_HH_mm_ss")}.bak");

        return _services.TakeBackup(backupFilePath);
    }

    private void CloseActiveSessionAndWait()
    {
        // With no open session there is no wait at all.
        if (!_services.IsSessionOpenWithOutMessage())
        {
            return;
        }

        var viewModel = new SesionFormViewModel();
        // Blocks the caller for at most 30 seconds, but the UI keeps processing messages, so the
        // session close can run on the dispatcher.
        WaitPumpingMessages(viewModel.SafeCloseSessionAsync(), TimeSpan.FromSeconds(30));
    }

    private void WaitPumpingMessages(Task task, TimeSpan timeout)
    {
        // A task that is already finished needs no nested message loop.
        if (task.IsCompleted)
        {
            return;
        }

        var frame = new System.Windows.Threading.DispatcherFrame();
        // The timer starts as soon as it is constructed; its tick ends the frame, which caps the
        // wait at the timeout.
        var timer = new System.Windows.Threading.DispatcherTimer(timeout, System.Windows.Threading.DispatcherPriority.Normal,
            (_, _) => frame.Continue = false, this.Dispatcher);

        // The continuation runs on the UI context whether the task succeeds, faults or is
        // cancelled, and it ends the frame early.
        task.ContinueWith(_ => frame.Continue = false, TaskScheduler.FromCurrentSynchronizationContext());

        // Runs a nested message loop until either the task or the timer sets Continue to false.
        System.Windows.Threading.Dispatcher.PushFrame(frame);
        // Stops the timer so it does not keep ticking after the wait has ended.
        timer.Stop();
    }

    #endregion Initial Method

    #region Events

    private void Expander_Expanded(object sender, RoutedEventArgs e)
    {
        try
        {
            // Accordion behaviour: every other Expander under stackMyMenu is collapsed when one is
            // expanded.
            foreach (FrameworkElement subExpander in GetAllChildElements.GetAllChildFrameworkElement(this.stackMyMenu, typeof(System.Windows.Controls.Expander)))
            {
                Expander otherExpander = (Expander)subExpander;
                // Compared by reference, so the expander that raised the event stays open;
                // collapsing the others raises Collapsed rather than Expanded, so this handler is
                // not re-entered.
                if (otherExpander != (Expander)sender)
                {
                    otherExpander.IsExpanded = false;
                }
            }
        }
        catch (Exception)
        {
            // Best-effort UI behavior – never crash the app over a misshapen
            // visual tree.
        }
    }

    /// <summary>Close button – closes the currently-active workspace tab.</summary>
    private void BtnClose_Click(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is TabPanelViewModel vm)
        {
            vm.CloseCurrentContent();
        }
    }

    /// <summary>Logout button – confirms then logs out the user.</summary>
    private void BtnLogout_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (MessageBox.Show(TranslationSource.Instance["LogoutFromSystemQuestion"], TranslationSource.Instance["LogoutConfirmTitle"],
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Set before Close so that Window_Closing returns early.
                _isLoggingOut = true;
                ERPSettingProperty.LogOutUser();
                // أغلق الجلسة بشكل صحيح.
                ERPSettingProperty.ActiveSessionId = System.Guid.Empty;
                CloseActiveSessionAndWait();

                try
                {
                    // The dashboard is hidden before the login window is resolved from the service
                    // provider; if that fails, the process exits because no usable window would
                    // remain.
                    this.Hide();
                    var loginWindow = ServiceProviderHelper.ServiceProvider.GetRequiredService<Login>();
                    loginWindow.Show();
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(TranslationSource.Instance["LoginScreenOpenError"], ex.Message), TranslationSource.Instance["NoticeDialogTitle"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);

                    System.Environment.Exit(0);
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Format(TranslationSource.Instance["LogoutFailedError"], ex.Message), TranslationSource.Instance["ErrorDialogTitle"],
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void CbToggleMenu_Checked(object sender, RoutedEventArgs e)
    {
        var cb = (CheckBox)sender;
        // A 0-pixel column hides the menu; 12 star fits the extended menu and 6 star the compact
        // one.
        var widthMax = new GridLength(0, GridUnitType.Pixel);
        var widthNotNull = new GridLength(12, GridUnitType.Star);
        var widthCollapsed = new GridLength(6, GridUnitType.Star);

        // Checked restores the column width that matches whichever menu is visible and keeps the
        // content in one column; unchecked hides the column and lets the content span both.
        if (cb.IsChecked.GetValueOrDefault())
        {
            if (this.extendedMenu.Visibility == Visibility.Visible)
            {
                this.menuColumn.Width = widthNotNull;
            }
            else
            {
                this.menuColumn.Width = widthCollapsed;
            }
            this.contentDataGrid.SetValue(Grid.ColumnSpanProperty, 1);
        }
        else
        {
            this.menuColumn.Width = widthMax;
            this.contentDataGrid.SetValue(Grid.ColumnSpanProperty, 2);
        }
    }

    private void CbToggleMenu_Unchecked(object sender, RoutedEventArgs e)
    {
        var cb = (CheckBox)sender;
        var widthMax = new GridLength(0, GridUnitType.Pixel);
        var widthNotNull = new GridLength(12, GridUnitType.Star);

        // Unlike the Checked handler, this always restores the 12-star width when checked,
        // whichever menu is visible.
        if (cb.IsChecked.GetValueOrDefault())
        {
            this.menuColumn.Width = widthNotNull;
            this.contentDataGrid.SetValue(Grid.ColumnSpanProperty, 1);
        }
        else
        {
            this.menuColumn.Width = widthMax;
            this.contentDataGrid.SetValue(Grid.ColumnSpanProperty, 2);
        }
    }

    private void CbToggleExpandedMenu_Checked(object sender, RoutedEventArgs e)
    {
        var cb = (CheckBox)sender;

        var widthMax = new GridLength(0, GridUnitType.Pixel);
        var widthNotNull = new GridLength(12, GridUnitType.Star);

        // Swaps which toggle is shown, so the compact toggle becomes available while the extended
        // menu is open.
        if ((cb.IsChecked == true) && (extendedMenu != null))
        {
            collapsedMenu.Visibility = Visibility.Collapsed;
            cbToggleExpandedMenu.Visibility = Visibility.Collapsed;
            cbToggleCollapsedMenu.Visibility = Visibility.Visible;

            extendedMenu.Visibility = Visibility.Visible;
            this.menuColumn.Width = widthNotNull;
        }
        else
        {
            this.menuColumn.Width = widthMax;
        }

        // Inverting IsChecked raises the box's Checked or Unchecked event again; a null IsChecked
        // stays null.
        cb.IsChecked = !cb.IsChecked;
    }

    private void CbToggleCollapsedMenu_Checked(object sender, RoutedEventArgs e)
    {
        var cb = (CheckBox)sender;

        var widthMax = new GridLength(0, GridUnitType.Pixel);
        var widthCollapsed = new GridLength(6, GridUnitType.Star);

        // Mirror of the extended toggle: it shows the compact menu at 6 star and swaps the toggle
        // visibility back.
        if (cb.IsChecked == true && extendedMenu != null)
        {
            extendedMenu.Visibility = Visibility.Collapsed;
            cbToggleCollapsedMenu.Visibility = Visibility.Collapsed;
            cbToggleExpandedMenu.Visibility = Visibility.Visible;

            collapsedMenu.Visibility = Visibility.Visible;
            this.menuColumn.Width = widthCollapsed;
        }
        else
        {
            this.menuColumn.Width = widthMax;
        }

        cb.IsChecked = !cb.IsChecked;
    }

    private void CbToggleCollapsedMenu_Unchecked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Click runs the same logic as Checked, reading IsChecked after the click has already changed
    /// it.
    /// </summary>
    private void CbToggleExpandedMenu_Click(object sender, RoutedEventArgs e) => CbToggleExpandedMenu_Checked(sender, e);

    private void CbToggleCollapsedMenu_Click(object sender, RoutedEventArgs e) => CbToggleCollapsedMenu_Checked(sender, e);

    #endregion Events
}
