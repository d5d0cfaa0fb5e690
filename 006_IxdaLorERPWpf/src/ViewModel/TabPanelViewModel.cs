/*
 * Backs the main shell window. It exposes the commands and bindable state that open screens as
 * workspace tabs, keep the page and tab titles in the current language, and decide which side-menu
 * entries the signed-in user sees. Menu commands pass strings, often a view name and a panel name
 * joined by a comma. The handlers check activity capabilities or the activity screen map, set the
 * page title from CommonRes, and hand a view to AddContentTab, which records the tab that was
 * selected as the new tab's opener so CloseWorkspaceTab can return to it. The permission-group
 * getters use the public Permissions list as a shared scratch buffer: each one appends its group,
 * and HasPermission tests the list against the current user and then empties it. The
 * single-permission properties query the user directly, and the accordion properties keep at most
 * one menu group expanded through a dictionary filled in the constructor.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Wpf.Commands;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.PageTitles;
using IxdaLor.ERP.Wpf.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using IxdaLor.ERP.Wpf.View;
using IxdaLor.ERP.Wpf.View.BarcodeReader;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.Help;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.RecoveredSales;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.Sessions;
using IxdaLor.ERP.Wpf.View.Settings;
using IxdaLor.ERP.Wpf.View.TouchSalesInvoice;
using IxdaLor.ERP.Wpf.View.Account;
using IxdaLor.ERP.Wpf.View.Treasury;
using IxdaLor.ERP.Wpf.ViewModel.Settings;
using IxdaLor.ERP.Wpf.ViewModel.Workspace;
using IxdaLor.ERP.Wpf.ViewModel.Help;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;
using System.Windows.Threading;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel
{
    /// <summary>
    /// Shell view model. It owns the workspace tab collection and selection, the page title and its
    /// resource key, the visibility flags for the content area, connection status text, menu
    /// expansion state, and every permission flag the menu binds to.
    /// </summary>
    public class TabPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Read on every access rather than cached, so each resource lookup uses whatever culture
        /// the translation source currently holds.
        /// </summary>
        private static CultureInfo cultureInfo => Localization.TranslationSource.Instance.Culture;

        public ICommand ShowOtherWindow { get; private set; }
        public ICommand ShowSalesInvoiceWindows { get; private set; }
        public ICommand ShowRecoverSalesInvoiceWindows { get; private set; }
        public ICommand ShowManualRecoveredSaleForm { get; private set; }
        public ICommand ShowManualRecoveredSaleIndex { get; private set; }
        public ICommand ShowManualRecoveredPurchaseForm { get; private set; }
        public ICommand ShowManualRecoveredPurchaseIndex { get; private set; }
        public ICommand ShowBarcodeReaderWindows { get; private set; }
        public ICommand ShowPurshaseInvoiceWindow { get; private set; }
        public ICommand ShowPurshaseInvoiceImportWindow { get; private set; }
        public ICommand ShowItemWindows { get; private set; }
        public ICommand ShowPaymentWindow { get; private set; }
        public ICommand CloseTabCommand { get; private set; }
        public ICommand OpennewTab { get; private set; }
        public ICommand OpenPopup { get; private set; }
        public ICommand OpenQuantityInvoiceForm { get; private set; }
        public ICommand OpenPriceInvoiceForm { get; private set; }
        public ICommand UploadItemImage { get; private set; }
        public ICommand ShowTabWindow { get; private set; }
        public ICommand ShowInvoiceWindow { get; private set; }
        public ICommand ShowPurchaseInvoicIndexWindow { get; private set; }
        public ICommand ShowSessionDetailIndexV3Window { get; private set; }
        public ICommand OpenHelpCommand { get; private set; }
        public ICommand OpenHelpVideoCommand { get; private set; }

        /// <summary>
        /// The most recently created TabPanelViewModel instance.
        /// </summary>
        public static TabPanelViewModel? Current { get; private set; }

        /// <summary>
        /// Created with the shell and exposed read-only, so bindings always see the same help video
        /// search instance for the lifetime of this view model.
        /// </summary>
        public HelpVideoSearchViewModel HelpVideoSearch { get; } = new HelpVideoSearchViewModel();

        /// <summary>
        /// Every direct permission property and HasPermission ask this shared current-user object,
        /// so a permission change there is seen on the next binding read without touching this
        /// class.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Public and mutable. The group getters append to it and HasPermission clears it, so
        /// between binding reads it is normally empty; SetPermissions fills it, and some session
        /// getters replace the list object outright.
        /// </summary>
        public List<EnumPermission> Permissions = new List<EnumPermission>();

        /// <summary>
        /// Read once in the constructor from the settings service and never refreshed, so toggling
        /// ManualRecoveredSale.Enabled affects only shell instances created afterwards.
        /// </summary>
        private readonly bool _manualRecoveredSaleEnabled;
        /// <summary>
        /// Same read-once rule as the sale flag, but for the ManualRecoveredPurchase.Enabled
        /// setting, which decides between the regular and the manual returned-purchase menu
        /// entries.
        /// </summary>
        private readonly bool _manualRecoveredPurchaseEnabled;

        /// <summary>
        /// Wires every menu command to its private handler, reads the two manual-returns settings,
        /// fills the expander dictionary, and subscribes to activity and culture changes. The
        /// authenticator argument is not stored by the constructor.
        /// </summary>
        public TabPanelViewModel(IAuthenticator authenticator)
        {
            // Clears the title that the pageTitle field initializer resolved, so the shell starts
            // with an empty page title until a screen or tab sets one.
            PageTitle = "";
            // Publishes this instance through the static Current property before any command is
            // created, so code that reaches the shell through Current during construction gets
            // this object.
            Current = this;
            // An activity profile change alters many capability checks in the getters below, so
            // the handler re-raises all bindings rather than tracking which ones depend on the
            // activity.
            IxdaLorApp.Activity.Changed += OnActivityChanged;
            // RelayCommand<string> receives the bound command parameter; ShowClickedWindow expects
            // it in the form "viewName,panelName".
            ShowOtherWindow = new RelayCommand<string>(param => ShowClickedWindow(param));
            ShowSalesInvoiceWindows = new ActionCommand(() => ShowSalesInvoiceWindow());
            ShowRecoverSalesInvoiceWindows = new ActionCommand(() => ShowRecoverSalesInvoiceWindow());
            ShowManualRecoveredSaleForm = new ActionCommand(() => ShowManualRecoveredSaleFormWindow());
            ShowManualRecoveredSaleIndex = new ActionCommand(() => ShowManualRecoveredSaleIndexWindow());
            // Read between command setup steps; the value feeds AddRecoveredSales,
            // ViewRecoveredSales and the two manual sale properties.
            _manualRecoveredSaleEnabled = ReadManualRecoveredSaleEnabled();
            ShowManualRecoveredPurchaseForm = new ActionCommand(() => ShowManualRecoveredPurchaseFormWindow());
            ShowManualRecoveredPurchaseIndex = new ActionCommand(() => ShowManualRecoveredPurchaseIndexWindow());
            // Feeds the four returned-purchase properties the same way the sale flag feeds the
            // sale ones.
            _manualRecoveredPurchaseEnabled = ReadManualRecoveredPurchaseEnabled();
            ShowBarcodeReaderWindows = new ActionCommand(() => ShowBarcodeReaderWindow());
            ShowPurshaseInvoiceWindow = new ActionCommand(() => ShowPurcheInvoiceWindow());
            ShowPurshaseInvoiceImportWindow = new ActionCommand(() => ShowPurshasInvoiceImportWindow());
            // Takes the same "viewName,panelName" parameter shape as ShowOtherWindow, but opens
            // the item screen chosen by OpenViewHelper instead of looking the view up by name.
            ShowItemWindows = new RelayCommand<string>(param => ShowItemWindow(param));
            ShowPaymentWindow = new ActionCommand(() => ShowPaymentMethodWindow());
            OpenQuantityInvoiceForm = new ActionCommand(() => ShowOpenQuantityInvoiceForm());
            OpenPriceInvoiceForm = new ActionCommand(() => ShowOpenPriceInvoiceForm());
            UploadItemImage = new ActionCommand(() => UploadItemImageFromSystem());
            CloseTabCommand = new RelayCommand<string>(param => CloseTabItem(param));
            OpennewTab = new RelayCommand<string>(param => OpenNewTab(param));
            // Null parameters are ignored, so a binding that passes no tab leaves the current
            // selection unchanged.
            SelectWorkspaceTabCommand = new RelayCommand<WorkspaceTab>(t => { if (t != null) SelectedWorkspaceTab = t; });
            CloseWorkspaceTabCommand = new RelayCommand<WorkspaceTab>(CloseWorkspaceTab);
            CloseAllWorkspaceTabsCommand = new ActionCommand(CloseAllWorkspaceTabs);
            OpenPopup = new RelayCommand<string>(param => OpenPopupByName(param));
            // Pack URIs into the application's own resources; the image properties are plain
            // strings so UploadItemImageFromSystem can later replace ItemImage with a file URI.
            BackgroundImage = "pack://application:,,,/Image/background.png";
            ItemImage = "pack://application:,,,/Image/camera.jpg";
            ShowTabWindow = new ActionCommand(() => ShowTabViewWindow());
            ShowInvoiceWindow = new RelayCommand<string>(param => ShowInvoiceWindowByName(param));
            ShowPurchaseInvoicIndexWindow = new ActionCommand(() => ShowPurchaseInvoicesIndexWindow());
            ShowSessionDetailIndexV3Window = new ActionCommand(() => ShowSessionDetailsIndexV3Window());
            OpenHelpCommand = new ActionCommand(OpenHelp);
            OpenHelpVideoCommand = new ActionCommand(OpenHelpVideo);

            // Must run before any binding reads an Expanded property, because those getters index
            // the dictionary and would throw KeyNotFoundException for an absent key.
            FillExpandedList();

            // Any property change on the translation source triggers RefreshTitles, not only
            // culture changes, so every title is looked up again on each such notification.
            Localization.TranslationSource.Instance.PropertyChanged += (_, __) => RefreshTitles();
        }

        // Resource key of the current page title, resolved again when the culture changes.
        private string _pageTitleKey = nameof(EnumTabName.Dashboard);
        private string pageTitle = CommonRes.ResourceManager.GetString(nameof(EnumTabName.Dashboard), Localization.TranslationSource.Instance.Culture);

        /// <summary>
        /// Re-resolves the page title from _pageTitleKey and the titles of tabs that were named
        /// from a resource key, using the current culture. Tabs opened with an explicit title keep
        /// it unchanged.
        /// </summary>
        private void RefreshTitles()
        {
            try
            {
                // When the key has no resource entry, GetString returns null and the key itself
                // becomes the title, so an unknown key like "Foo" shows as "Foo" rather than
                // blank.
                PageTitle = CommonRes.ResourceManager.GetString(_pageTitleKey, cultureInfo) ?? _pageTitleKey;
            }
            catch { }

            // Each tab is wrapped in its own try, so one failing lookup does not stop the rest of
            // the tabs from being retitled.
            foreach (WorkspaceTab t in WorkspaceTabs)
                if (t.TitleFromKey && !string.IsNullOrEmpty(t.Key))
                    try { t.Title = CommonRes.ResourceManager.GetString(t.Key, cultureInfo) ?? t.Key; } catch { }
        }

        public object SelectedExpander { get; set; }

        /// <summary>
        /// Set from several places: resource lookups in the open handlers, the selected tab's
        /// title, RefreshTitles, and CloseAllWorkspaceTabs, which resets it to empty.
        /// </summary>
        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; OnPropertyChanged(nameof(PageTitle)); }
        }
        bool isVisible = false;
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }
        /// <summary>
        /// Starts collapsed. ShowClickedWindow and ShowItemWindow set it to Visible, and
        /// CloseCurrentContent sets it to Hidden rather than Collapsed.
        /// </summary>
        System.Windows.Visibility currentControlisVisible = Visibility.Collapsed;
        public System.Windows.Visibility CurrentControlisVisible
        {
            get { return currentControlisVisible; }
            set { currentControlisVisible = value; OnPropertyChanged(nameof(CurrentControlisVisible)); }
        }
        private System.Windows.Visibility dashboardVisibleWithOutTabs;

        public System.Windows.Visibility DashboardVisibleWithOutTabs
        {
            get { return dashboardVisibleWithOutTabs; }
            set { dashboardVisibleWithOutTabs = value; OnPropertyChanged(nameof(DashboardVisibleWithOutTabs)); }
        }

        Visibility isTabsOpen = Visibility.Collapsed;
        public Visibility IsTabsOpen
        {
            get { return isTabsOpen; }
            set { isTabsOpen = value; OnPropertyChanged(nameof(IsTabsOpen)); }
        }
        bool isOpened = true;
        public bool IsOpened
        {
            get { return isOpened; }
            set { isOpened = value; OnPropertyChanged(nameof(IsOpened)); }
        }
        bool isPopupOpen;
        public bool IsPopupOpen
        {
            get { return isPopupOpen; }
            set { isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }
        string backgroundImage;
        public string BackgroundImage
        {
            get { return backgroundImage; }
            set { backgroundImage = value; OnPropertyChanged(nameof(BackgroundImage)); }

        }
        string itemImage;
        public string ItemImage
        {
            get { return itemImage; }
            set { itemImage = value; OnPropertyChanged(nameof(ItemImage)); }

        }
        /// <summary>
        /// Holds the panel part of the last "viewName,panelName" parameter handled by
        /// ShowClickedWindow or ShowItemWindow.
        /// </summary>
        string openPanel;
        public string OpenPanel
        {
            get { return openPanel; }
            set { openPanel = value; OnPropertyChanged(nameof(OpenPanel)); }

        }
        /// <summary>
        /// The single-content host. ActiveViewKey falls back to Common.ClickedView only while this
        /// holds a control, and CloseCurrentContent clears it.
        /// </summary>
        System.Windows.Controls.UserControl openedControlContents;
        public System.Windows.Controls.UserControl OpenedControlContents
        {
            get { return openedControlContents; }
            set { openedControlContents = value; OnPropertyChanged(nameof(OpenedControlContents)); }

        }
        private void ShowPaymentMethodWindow()
        {
        }

        private void ShowOpenQuantityInvoiceForm()
        {
        }

        private void ShowOpenPriceInvoiceForm()
        {
        }

        // ==============================================================
        // Connection status
        // ==============================================================
        private string _connectionStatus;
        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            set { _connectionStatus = value; OnPropertyChanged(nameof(ConnectionStatus)); }
        }

        /// <summary>
        /// Awaits the reachability check and writes one of two English status strings. When called
        /// from the UI thread, the continuation resumes on the captured context, so the property
        /// change is raised there.
        /// </summary>
        public async Task UpdateConnectionStatusAsync()
        {
            bool isConnected = await IsInternetConnectedAsync();

            ConnectionStatus = isConnected
                ? "Connected to the Internet"
                : "No Internet Connection";
        }

        /// <summary>
        /// Checks a local network interface first so that a machine with no link returns false
        /// immediately, without waiting up to the ping timeout.
        /// </summary>
        public async Task<bool> IsInternetConnectedAsync()
        {
            if (!IsNetworkAvailable())
                return false;

            return await IsInternetAvailableAsync();
        }

        /// <summary>
        /// Reports only whether some network interface is up; it says nothing about reaching the
        /// internet, which is why IsInternetConnectedAsync adds a ping.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Treats the internet as reachable only when a single ping to a fixed public host succeeds
        /// within 3000 ms. Timeouts and non-success statuses give false, and exceptions thrown by
        /// Ping are also mapped to false.
        /// </summary>
        public async Task<bool> IsInternetAvailableAsync()
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // The second argument is the timeout in milliseconds, so the worst-case wait
                    // before a false result is about three seconds.
                    PingReply reply = await ping.SendPingAsync("8.8.8.8", 3000);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch
            {
                // Covers exceptions thrown by the ping itself, so callers never see them.
                return false;
            }
        }



        /// <summary>
        /// Lets the user pick a JPEG or PNG and stores its location as a file URI string in
        /// ItemImage, replacing the default camera image. Cancelling leaves ItemImage unchanged.
        /// </summary>
        private void UploadItemImageFromSystem()
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Title = "Select a image";
            // Filter entries come in description|pattern pairs separated by '|'. The first pair
            // lists both extensions and is preselected by the dialog's default filter index.
            op.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                  "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                  "Portable Network Graphic (*.png)|*.png";
            // ShowDialog returns a nullable bool, and comparing with true treats both cancel
            // (false) and null as no selection.
            if (op.ShowDialog() == true)
            {
                ItemImage = new Uri(op.FileName).ToString();
            }
        }
        /// <summary>
        /// Opens the user manual as a new workspace tab for the current screen. The tab key is
        /// "__help__:" plus the active help key, and the title is a localized prefix followed by
        /// the screen name.
        /// </summary>
        private void OpenHelp()
        {
            string activeViewKey = ActiveViewKey();
            // Prefers the selected tab's title and falls back to the page title when no tab is
            // selected.
            string activeScreenName = SelectedWorkspaceTab?.Title
                ?? PageTitle;

            HelpView helpView = new HelpView(activeViewKey, activeScreenName);

            // Passing an explicit title makes TitleFromKey false, so RefreshTitles will not
            // retranslate this tab; its prefix stays in the language that was active when it
            // opened. The final false keeps the side menu visible.
            AddContentTab(
                "__help__:" + (activeViewKey ?? string.Empty),
                helpView,
                Localization.TranslationSource.Instance["UserManualTabTitlePrefix"]
                + (string.IsNullOrWhiteSpace(activeScreenName) ? Localization.TranslationSource.Instance["UserManualDefaultScreenName"] : activeScreenName),
                false);
        }

        /// <summary>
        /// Uses the same help key as OpenHelp, so the video shown matches the manual topic for the
        /// current screen.
        /// </summary>
        private void OpenHelpVideo()
        {
            Helpers.Help.HelpVideoProvider.Open(ActiveViewKey());
        }

        /// <summary>The help topic key for the screen the user is currently on.</summary>
        public string ActiveViewKey()
        {
            // A general settings form exposes its own ActiveHelpKey, which is returned in place of
            // the tab key.
            if (SelectedWorkspaceTab?.Content is GeneralSettingsForm gsf)
                return gsf.ActiveHelpKey;

            // Tab keys may carry a suffix after a colon. Only the part before the first colon is
            // returned, and only when the colon is not the first character.
            if (!string.IsNullOrWhiteSpace(SelectedWorkspaceTab?.Key))
            {
                string key = SelectedWorkspaceTab.Key;

                // Example: "__help__:ItemIndex" gives idx 8 and returns "__help__"; ":X" gives idx
                // 0, so the whole key ":X" is returned.
                int idx = key.IndexOf(':');
                if (idx > 0)
                    return key.Substring(0, idx);

                return key;
            }

            // Without a selected keyed tab, the last clicked view counts only while the content
            // host still shows a control.
            if (OpenedControlContents is not null && !string.IsNullOrWhiteSpace(Common.ClickedView))
                return Common.ClickedView;

            // The final fallback, so the method never returns null or blank from this path.
            return nameof(EnumTabName.Dashboard);
        }

        // Screen to go back to when the user manual is closed.
        private string? _helpReturnView;
        private string? _helpReturnPanel;

        /// <summary>
        /// Closes the single-content host. If a help view is showing and a return screen was
        /// recorded, that screen is reopened instead of blanking the area.
        /// </summary>
        public void CloseCurrentContent()
        {
            // Both conditions are needed: a recorded return view alone does not redirect when the
            // host shows something other than a help view.
            if (OpenedControlContents is HelpView && !string.IsNullOrWhiteSpace(_helpReturnView))
            {
                string view = _helpReturnView;
                string panel = _helpReturnPanel;

                // The recorded screen is cleared before reopening, so a later close does not
                // return to the same place again.
                _helpReturnView = null;
                _helpReturnPanel = null;

                // Rebuilds the "view,panel" parameter ShowClickedWindow expects; a null panel
                // concatenates as empty, giving "view,".
                ShowClickedWindow(view + "," + panel);
                return;
            }

            // Hidden keeps the content area's layout space, unlike Collapsed, which is the initial
            // value of CurrentControlisVisible.
            OpenedControlContents = null;
            CurrentControlisVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Handles menu clicks of the form "viewName,panelName". It maps the view through the
        /// activity screen map, stops silently when the activity does not allow it, records the
        /// click in Common, sets the title and opens the view as a tab.
        /// </summary>
        private void ShowClickedWindow(string viewname)
        {
            try
            {
                // A parameter without a comma makes index 1 out of range, and a null parameter
                // throws on Split; both are caught below and shown in a message box.
                string panelName = viewname.Split(',')[1];

                // Only the view part is mapped; the panel part is used as given.
                viewname = IxdaLorApp.ActivityScreenMap.Resolve(viewname.Split(',')[0]);
                // A screen the current activity does not allow ends the call before any shared
                // state or title is touched.
                if (!IxdaLorApp.ActivityScreenMap.Allows(viewname))
                {
                    return;
                }

                // These statics are read elsewhere, including by ActiveViewKey's fallback path.
                Common.OpenedPanelName = panelName;
                Common.ClickedView = viewname;

                try
                {
                    // The key is stored even if the lookup below fails, so a later culture change
                    // retries it through RefreshTitles.
                    _pageTitleKey = viewname;
                    // GetString returns null for an absent key, so the title can become null here,
                    // unlike RefreshTitles, which falls back to the key.
                    PageTitle = CommonRes.ResourceManager.GetString(viewname, cultureInfo);
                }
                catch (Exception) { }
                IsVisible = true;
                OpenPanel = panelName;
                // OpenViewTab runs the screen-map mapping and the Allows check again on the
                // already mapped name before adding the tab.
                OpenViewTab(viewname);
                CurrentControlisVisible = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // Shows the exception message followed by the inner exception's text; a null inner
                // exception adds nothing to the string.
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Insertion order is the display order, and CloseWorkspaceTab relies on it when choosing
        /// the neighbour to select.
        /// </summary>
        public ObservableCollection<WorkspaceTab> WorkspaceTabs { get; } = new ObservableCollection<WorkspaceTab>();

        private WorkspaceTab? _selectedWorkspaceTab;
        /// <summary>
        /// Setting this marks exactly the tab that is the same object as selected and all others
        /// unselected, then copies a non-null tab's title into PageTitle.
        /// </summary>
        public WorkspaceTab? SelectedWorkspaceTab
        {
            get => _selectedWorkspaceTab;
            set
            {
                _selectedWorkspaceTab = value;
                // Compares by reference, so two distinct tabs with equal data are never both
                // selected.
                foreach (WorkspaceTab t in WorkspaceTabs) t.IsSelected = ReferenceEquals(t, value);
                OnPropertyChanged(nameof(SelectedWorkspaceTab));
                // IsSideMenuVisible derives from the selected tab, so it must be re-raised
                // whenever the selection changes.
                OnPropertyChanged(nameof(IsSideMenuVisible));

                // Clearing the selection keeps the previous page title; CloseAllWorkspaceTabs
                // resets the title itself for that reason.
                if (value is not null)
                {
                    PageTitle = value.Title;
                }
            }
        }

        /// <summary>
        /// The side menu is collapsed only when a tab is selected and that tab asked to hide it;
        /// with no selection the menu is visible.
        /// </summary>
        public Visibility IsSideMenuVisible =>
            (_selectedWorkspaceTab?.HideSideMenu ?? false)
                ? Visibility.Collapsed
                : Visibility.Visible;

        /// <summary>
        /// The three tab commands are created in the constructor. Select ignores null, and
        /// close-all asks for confirmation first.
        /// </summary>
        public ICommand SelectWorkspaceTabCommand { get; private set; }
        public ICommand CloseWorkspaceTabCommand { get; private set; }
        public ICommand CloseAllWorkspaceTabsCommand { get; private set; }

        // screens that don't need the narrow menu column get the full width
        private static readonly HashSet<string> WideViewKeys = new HashSet<string>
        {
            nameof(EnumTabName.InternalSaleForm),
            nameof(EnumTabName.SalesInvoicesForm),
        };

        /// <summary>
        /// Opens a named screen as a tab after mapping and gating it through the activity screen
        /// map. Screens listed in WideViewKeys always hide the side menu, whatever the caller
        /// passed.
        /// </summary>
        private void OpenViewTab(string key, bool hideSideMenu = false)
        {
            // Mapping happens here too, so OpenNewTab, which calls this directly, gets the same
            // mapping as menu clicks.
            key = IxdaLorApp.ActivityScreenMap.Resolve(key);
            if (!IxdaLorApp.ActivityScreenMap.Allows(key))
                return;

            // A null window, or a window with no content, makes AddContentTab return null, so
            // nothing opens and no error is shown.
            ActionTabItem? window = GetWindow(key);
            // Example: opening SalesInvoicesForm with hideSideMenu false still hides the menu
            // because the key is in WideViewKeys.
            AddContentTab(key, window?.Content, hideSideMenu: hideSideMenu || WideViewKeys.Contains(key));
        }

        /// <summary>
        /// Creates a tab for the given content, makes it the selected tab and returns it; null
        /// content returns null without changing anything. Every call adds a new tab; no check is
        /// made for an open tab with the same key.
        /// </summary>
        public WorkspaceTab? AddContentTab(string key, System.Windows.Controls.UserControl content, string? title = null, bool hideSideMenu = false)
        {
            // Callers that wire events to the returned tab, such as the purchase invoice handlers,
            // test for null before subscribing.
            if (content is null)
                return null;

            // A missing title means the key doubles as a resource key, and the TitleFromKey flag
            // lets RefreshTitles retranslate the tab later.
            bool titleIsResourceKey = string.IsNullOrEmpty(title);
            if (titleIsResourceKey)
            {
                // Falls back to the raw key both when the resource is absent and when the lookup
                // throws.
                try { title = CommonRes.ResourceManager.GetString(key, cultureInfo) ?? key; }
                catch { title = key; }
            }

            // The opener is whatever tab was selected before this one, which is read before the
            // new tab is selected; CloseWorkspaceTab uses it to go back.
            var tab = new WorkspaceTab
            {
                Key = key,
                Title = title!,
                TitleFromKey = titleIsResourceKey,
                Content = content,
                HideSideMenu = hideSideMenu,
                Opener = SelectedWorkspaceTab
            };
            // Added before selecting, because the SelectedWorkspaceTab setter sets IsSelected only
            // on tabs already in the collection.
            WorkspaceTabs.Add(tab);
            SelectedWorkspaceTab = tab;
            return tab;
        }

        /// <summary>
        /// Removes a tab and keeps the opener chain intact. Tabs opened from the closed tab inherit
        /// its opener, and if the closed tab was selected, its opener or a neighbour becomes
        /// selected.
        /// </summary>
        public void CloseWorkspaceTab(WorkspaceTab tab)
        {
            // A null tab is ignored. A tab not in the collection still runs the steps below:
            // IndexOf gives -1 and Remove does nothing.
            if (tab == null) return;

            // The index is taken before removal so the neighbour can be chosen relative to the
            // tab's old position.
            int index = WorkspaceTabs.IndexOf(tab);
            WorkspaceTabs.Remove(tab);

            // Re-links children to the grandparent. Example: with A opens B and B opens C, closing
            // B makes C's opener A.
            foreach (WorkspaceTab t in WorkspaceTabs)
                if (ReferenceEquals(t.Opener, tab))
                    t.Opener = tab.Opener;

            // Closing a tab in the background leaves the current selection alone.
            if (ReferenceEquals(SelectedWorkspaceTab, tab))
            {
                // The opener is used only if it is still open; otherwise the choice falls through
                // to the neighbour rule.
                WorkspaceTab? opener = tab.Opener is not null && WorkspaceTabs.Contains(tab.Opener) ? tab.Opener : null;

                // Picks the tab just before the removed position. Example: tabs [A,B,C] closing C
                // at index 2 selects B; closing A at index 0 selects the new first tab via
                // Math.Max(0, -1) = 0; an empty collection gives null.
                SelectedWorkspaceTab = opener ?? (WorkspaceTabs.Count > 0
                    ? WorkspaceTabs[Math.Max(0, index - 1)]
                    : null);
            }

            // Drops the closed tab's reference to its opener, so it no longer links back to a tab
            // in the workspace.
            tab.Opener = null;
            // Raised last, after the collection and selection are updated, so handlers of Closed
            // see the final workspace state.
            tab.RaiseClosed();
        }

        /// <summary>
        /// Asks once for confirmation with the open tab count, then closes every tab through
        /// CloseWorkspaceTab so each one still raises its Closed notification.
        /// </summary>
        public void CloseAllWorkspaceTabs()
        {
            if (WorkspaceTabs.Count == 0)
                return;

            // The warning text is a localized format string filled with the current number of open
            // tabs.
            MessageBoxResult result = MessageBox.Show(
                string.Format(Localization.TranslationSource.Instance["CloseAllTabsWarningFormat"], WorkspaceTabs.Count),
                Localization.TranslationSource.Instance["CloseAllTabsTitle"],
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Anything other than Yes, including closing the message box, cancels with all tabs
            // left open.
            if (result != MessageBoxResult.Yes)
                return;

            // Iterates a copy, because CloseWorkspaceTab removes from the collection and changing
            // an ObservableCollection while enumerating it directly throws
            // InvalidOperationException.
            foreach (WorkspaceTab tab in WorkspaceTabs.ToList())
                CloseWorkspaceTab(tab);

            // The setter keeps the old title when the selection becomes null, so the title is
            // cleared explicitly once the last tab is gone.
            PageTitle = "";
        }

        /// <summary>
        /// Picks the sales invoice screen. The Mazaden domain always gets the factory form;
        /// otherwise the SalesInvoiceType setting chooses between the factory form and the two
        /// touch layouts. All variants use the SalesInvoicesForm key and hide the side menu.
        /// Exceptions from creating the view are not caught here.
        /// </summary>
        private void ShowSalesInvoiceWindow()
        {
            // Checked before the setting is read, so for this domain the configured invoice type
            // has no effect.
            if (IxdaLorApp.Activity.Profile.Domain == Core.Models.Enum.ActivityDomain.Mazaden)
            {
                AddContentTab(nameof(EnumTabName.SalesInvoicesForm), Wpf.Helpers.OpenViews.SalesFormFactory.CreateNew(), Localization.TranslationSource.Instance["SalesInvoiceTabTitle"], hideSideMenu: true);
                return;
            }
            // The setting is a byte, so each case casts the enum member to byte for the
            // comparison.
            byte salesInvoiceType = IxdaLorApp.ERPSettingProperty.SalesInvoiceType;
            // Example: a stored value matching SmallSizeTouchInvoice opens FirstTabView; a value
            // matching none of the cases falls to default and opens the factory form.
            switch (salesInvoiceType)
            {
                case (byte)Core.Models.Enums.SalesInvoiceViewType.BigSizeInvoice:
                    {
                        var content = Wpf.Helpers.OpenViews.SalesFormFactory.CreateNew();
                        AddContentTab(nameof(EnumTabName.SalesInvoicesForm), content, Localization.TranslationSource.Instance["SalesInvoiceTabTitle"], hideSideMenu: true);
                        break;
                    }
                // Both touch views are constructed with a null argument.
                case (byte)Core.Models.Enums.SalesInvoiceViewType.SmallSizeTouchInvoice:
                    {

                        AddContentTab(nameof(EnumTabName.SalesInvoicesForm), new View.TouchSalesInvoice.FirstTouchSalesInvoice.FirstTabView(null), Localization.TranslationSource.Instance["SalesInvoiceTabTitle"], hideSideMenu: true);
                        break;
                    }
                case (byte)Core.Models.Enums.SalesInvoiceViewType.BigSizeTouchInvoice:
                    {

                        AddContentTab(nameof(EnumTabName.SalesInvoicesForm), new View.TouchSalesInvoice.SecondTouchSalesInvoice.SecondTabView(null), Localization.TranslationSource.Instance["SalesInvoiceTabTitle"], hideSideMenu: true);

                        break;
                    }
                // Produces the same result as the BigSizeInvoice case, so unrecognised settings
                // behave like the big-size form.
                default:
                    {
                        var content = Wpf.Helpers.OpenViews.SalesFormFactory.CreateNew();
                        AddContentTab(nameof(EnumTabName.SalesInvoicesForm), content, Localization.TranslationSource.Instance["SalesInvoiceTabTitle"], hideSideMenu: true);
                        break;
                    }
            }
        }
        /// <summary>
        /// Opens the regular returned-sales form in a full-width tab; construction errors are
        /// reported in a message box instead of propagating.
        /// </summary>
        private void ShowRecoverSalesInvoiceWindow()
        {
            try
            {
                AddContentTab(nameof(EnumTabName.RecoveredSalesForm), new RecoveredSalesForm(), Localization.TranslationSource.Instance["RecoveredSalesTabTitle"], hideSideMenu: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Opens the manual returned-sale form, but only when the current activity allows manual
        /// recovered documents; otherwise it returns silently with no tab and no message.
        /// </summary>
        private void ShowManualRecoveredSaleFormWindow()
        {
            try
            {
                // This gate checks the activity capability only; the ManualRecoveredSale.Enabled
                // setting decides which menu entry is offered, not whether this handler runs.
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments))
                    return;

                AddContentTab(
                    nameof(EnumTabName.ManualRecoveredSaleForm),
                    new ManualRecoveredSaleForm(),
                    Localization.TranslationSource.Instance["ManualRecoveredSaleTabTitle"],
                    hideSideMenu: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Lists manual returned sales. Unlike the form handlers, the list keeps the side menu
        /// visible because no hideSideMenu argument is passed.
        /// </summary>
        private void ShowManualRecoveredSaleIndexWindow()
        {
            try
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments))
                    return;

                AddContentTab(
                    nameof(EnumTabName.ManualRecoveredSaleIndex),
                    new ManualRecoveredSaleIndex(),
                    Localization.TranslationSource.Instance["ManualRecoveredSalesListTabTitle"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Reads the ManualRecoveredSale.Enabled setting as a bool with false as the default. A
        /// missing service provider or settings service gives false, and any exception while
        /// resolving or reading also gives false.
        /// </summary>
        private static bool ReadManualRecoveredSaleEnabled()
        {
            try
            {
                // Static access to the container; a null provider short-circuits to null, and the
                // ?? below turns that into false.
                var settings = ServiceProviderHelper.ServiceProvider?.GetService<Application.Contracts.ISettingsService>();
                return settings?.Get<bool>("ManualRecoveredSale.Enabled", false) ?? false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Opens the manual returned-purchase form under the same activity capability gate as the
        /// manual sale form.
        /// </summary>
        private void ShowManualRecoveredPurchaseFormWindow()
        {
            try
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments))
                    return;

                AddContentTab(
                    nameof(EnumTabName.ManualRecoveredPurchaseForm),
                    new ManualRecoveredPurchaseForm(),
                    Localization.TranslationSource.Instance["ManualRecoveredPurchaseTabTitle"],
                    hideSideMenu: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Lists manual returned purchases under the capability gate, keeping the side menu
        /// visible.
        /// </summary>
        private void ShowManualRecoveredPurchaseIndexWindow()
        {
            try
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments))
                    return;

                AddContentTab(
                    nameof(EnumTabName.ManualRecoveredPurchaseIndex),
                    new ManualRecoveredPurchaseIndex(),
                    Localization.TranslationSource.Instance["ManualRecoveredPurchasesListTabTitle"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Same lookup and fallbacks as ReadManualRecoveredSaleEnabled, for the
        /// ManualRecoveredPurchase.Enabled key.
        /// </summary>
        private static bool ReadManualRecoveredPurchaseEnabled()
        {
            try
            {
                var settings = ServiceProviderHelper.ServiceProvider?.GetService<Application.Contracts.ISettingsService>();
                return settings?.Get<bool>("ManualRecoveredPurchase.Enabled", false) ?? false;
            }
            catch { return false; }
        }
        /// <summary>
        /// Opens the barcode reader screen in a full-width tab; errors are shown in a message box.
        /// </summary>
        private void ShowBarcodeReaderWindow()
        {
            try
            {
                AddContentTab(nameof(EnumTabName.BarcodeReaderIndex), new BarcodeReaderIndex(), Localization.TranslationSource.Instance["BarcodeReaderTabTitle"], hideSideMenu: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Opens a purchase invoice form built by OpenViewHelper and links the form's
        /// CloseRequested event to closing its own tab.
        /// </summary>
        private void ShowPurcheInvoiceWindow()
        {
            try
            {
                // The concrete form type is chosen by OpenViewHelper; this code relies only on the
                // base type's CloseRequested event.
                PurchaseInvoicesFormBase form = OpenViewHelper.CreatePurchaseInvoiceView();
                WorkspaceTab? tab = AddContentTab(nameof(EnumTabName.PurchaseInvoicesForm), form, Localization.TranslationSource.Instance["PurchaseInvoiceTabTitle"], hideSideMenu: true);

                // The lambda captures this specific tab, so a close request from the form closes
                // its own tab even when another tab is selected.
                if (tab is not null)
                    form.CloseRequested += (s, e) => CloseWorkspaceTab(tab);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }
    

    /// <summary>
    /// Opens the purchase invoice list, keeping the side menu visible.
    /// </summary>
    private void ShowPurchaseInvoicesIndexWindow()
        {
            try
            {
                AddContentTab(nameof(EnumTabName.PurchaseInvoicesIndex), new PurchaseInvoicesIndex(), Localization.TranslationSource.Instance["PurchaseInvoicesListTabTitle"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Opens the work sessions list under the SessionDetailIndexV3 key with a localized title.
        /// </summary>
        private void ShowSessionDetailsIndexV3Window()
        {
            try
            {
                AddContentTab(nameof(EnumTabName.SessionDetailIndexV3), new SessionDetailIndexV3(), Localization.TranslationSource.Instance["WorkSessionsTabTitle"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }
        /// <summary>
        /// Opens the purchase invoice import form, with the same close-request wiring as the
        /// purchase invoice form.
        /// </summary>
        private void ShowPurshasInvoiceImportWindow()
        {
            try
            {
                PurchaseInvoicesImportForm form = new PurchaseInvoicesImportForm();
                WorkspaceTab? tab = AddContentTab(nameof(EnumTabName.PurchaseInvoicesImportForm), form, Localization.TranslationSource.Instance["ImportPurchaseInvoiceTabTitle"], hideSideMenu: true);

                // If AddContentTab returned null, no handler is attached and a close request from
                // the form closes nothing.
                if (tab is not null)
                    form.CloseRequested += (s, e) => CloseWorkspaceTab(tab);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }
        /// <summary>
        /// Opens the item screen chosen by OpenViewHelper for a "viewName,panelName" parameter. It
        /// is gated by the Products capability instead of the activity screen map, and the view
        /// name is used as given, without mapping.
        /// </summary>
        private void ShowItemWindow(string viewname)
        {
            try
            {
                // Same parameter rule as ShowClickedWindow: a missing comma throws and is reported
                // by the outer catch.
                string panelName = viewname.Split(',')[1];
                viewname = viewname.Split(',')[0];

                    // Returns before Common or the title is touched, so a disallowed click leaves
                    // the previous screen state in place.
                    if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products))
                        return;

                Common.OpenedPanelName = panelName;
                Common.ClickedView = viewname;
                try
                {
                    _pageTitleKey = viewname;
                    // Trim runs on the lookup result, so an absent resource throws
                    // NullReferenceException, the inner catch swallows it and PageTitle keeps its
                    // old value while _pageTitleKey already holds the new key.
                    PageTitle = CommonRes.ResourceManager.GetString(viewname, cultureInfo).Trim();
                }
                catch (Exception) { }

                // Only the view returned here is used; the view name from the parameter serves
                // only as the tab key and title key.
                ActionTabItem? window = OpenViewHelper.GetAppropriateItemView();

                IsVisible = true;
                OpenPanel = panelName;

                // The tab key is the unmapped view name, and the title comes from that key because
                // no explicit title is passed.
                AddContentTab(viewname, window?.Content);
                CurrentControlisVisible = Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        private void CloseTabItem(string tabName)
        {
        }

        /// <summary>
        /// Opens only the view part of a comma-separated parameter; blank or null parameters do
        /// nothing. Split always yields at least one element, so index 0 cannot go out of range.
        /// </summary>
        private void OpenNewTab(string viewname)
        {
            if (!string.IsNullOrWhiteSpace(viewname))
            {
                OpenViewTab(viewname.Split(',')[0]);
            }
        }

        /// <summary>
        /// Accepts one popup name or a comma-separated list and passes each part to OpenPop_up in
        /// order. Any exception, including the one from a null name, is swallowed.
        /// </summary>
        private void OpenPopupByName(string popupName)
        {
            try
            {
                // With a comma, empty pieces are passed on too; for example "a,,b" calls
                // OpenPop_up with "a", "" and "b".
                if (popupName.Contains(","))
                {
                    foreach (var item in popupName.Split(','))
                    {
                        OpenPop_up(item);
                    }
                }
                else
                {
                    OpenPop_up(popupName);
                }
            }
            catch (Exception)
            {
            }

        }
        private void OpenPop_up(string popupName)
        {
        }

        /// <summary>
        /// Builds a fully opaque brush from the packed background image. Any failure, such as an
        /// unreadable resource, returns null, so callers must handle a null brush.
        /// </summary>
        private static ImageBrush GetImageBrush()
        {

            try
            {
                ImageBrush imgBrush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)));
                imgBrush.Opacity = 1;
                return imgBrush;
            }
            catch (Exception)
            {
                return null;
            }
        }



        private void ShowTabViewWindow()
        {
        }
        private void ShowInvoiceWindowByName(string invoiceName)
        {
        }
        /// <summary>
        /// Replaces the contents of the shared Permissions list and raises its change notification.
        /// The same list object is kept, so holders of the reference see the new contents.
        /// </summary>
        public void SetPermissions(IEnumerable<EnumPermission> permissions)
        {
            Permissions.Clear();
            Permissions.AddRange(permissions);
            OnPropertyChanged(nameof(Permissions));
        }
        /// <summary>
        /// Each group getter follows the same pattern: it appends a fixed set of permissions to the
        /// shared list and returns HasPermission, which is true if the user holds any one of them
        /// and always empties the list. This group spans the basic definition screens, four
        /// permissions for each entity.
        /// </summary>
        public bool BasicGroups
        {
            get
            {
                // AddRange appends rather than replaces, so entries already in the list, such as
                // ones placed by SetPermissions, take part in this check and are cleared with the
                // rest.
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditRegion, EnumPermission.AddRegion, EnumPermission.ViewRegion, EnumPermission.DeleteRegion,
                    EnumPermission.EditUser,EnumPermission.AddUser,EnumPermission.ViewUser,EnumPermission.DeleteUser,
                    EnumPermission.EditCategoty,EnumPermission.AddCategoty,EnumPermission.ViewCategoty,EnumPermission.DeleteCategoty,
                    EnumPermission.EditMeasureUnit,EnumPermission.AddMeasureUnit,EnumPermission.ViewMeasureUnit,EnumPermission.DeleteMeasureUnit,
                    EnumPermission.EditTreasury,EnumPermission.AddTreasury,EnumPermission.ViewTreasury,EnumPermission.DeleteTreasury,
                    EnumPermission.EditBank,EnumPermission.AddBank,EnumPermission.ViewBank,EnumPermission.DeleteBank,
                    EnumPermission.EditPaymentMethod,EnumPermission.AddPaymentMethod,EnumPermission.ViewPaymentMethod,EnumPermission.DeletePaymentMethod,
                    EnumPermission.EditCurrency,EnumPermission.AddCurrency,EnumPermission.ViewCurrency,EnumPermission.DeleteCurrency,
                    EnumPermission.EditPlace,EnumPermission.AddPlace,EnumPermission.ViewPlace,EnumPermission.DeletePlace,
                    EnumPermission.EditExpenseType,EnumPermission.AddExpenseType,EnumPermission.ViewExpenseType,EnumPermission.DeleteExpenseType,
                    EnumPermission.EditInventory,EnumPermission.AddInventory,EnumPermission.ViewInventory,EnumPermission.DeleteInventory,
                    EnumPermission.EditLocker,EnumPermission.AddLocker,EnumPermission.ViewLocker,EnumPermission.DeleteLocker,
                    EnumPermission.EditOrigenNumber ,EnumPermission.AddOrigenNumber , EnumPermission.ViewOrigenNumber , EnumPermission.DeleteOrigenNumber});
                // Example: a user holding only ViewBank walks the list until ViewBank, gets true,
                // and the list is emptied.
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Visible when the user holds any of edit, add, view or delete on groups.
        /// </summary>
        public bool ViewGroup
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditGroup, EnumPermission.AddGroup, EnumPermission.ViewGroup, EnumPermission.DeleteGroup });
                return HasPermission(Permissions);
            }
        }
        public bool ViewUser
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditUser, EnumPermission.AddUser, EnumPermission.ViewUser, EnumPermission.DeleteUser });
                return HasPermission(Permissions);
            }
        }
        public bool ViewCategory
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditCategoty, EnumPermission.AddCategoty, EnumPermission.ViewCategoty, EnumPermission.DeleteCategoty });
                return HasPermission(Permissions);
            }
        }
        public bool ViewMeasureUnit
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditMeasureUnit, EnumPermission.AddMeasureUnit, EnumPermission.ViewMeasureUnit, EnumPermission.DeleteMeasureUnit });
                return HasPermission(Permissions);
            }
        }

        public bool ViewTreasury
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditTreasury, EnumPermission.AddTreasury, EnumPermission.ViewTreasury, EnumPermission.DeleteTreasury });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Offered only in the Mazaden domain; other domains return false before the list is
        /// touched, leaving its contents in place.
        /// </summary>
        public bool ViewShip
        {
            get
            {
                if (IxdaLorApp.Activity.Profile.Domain != Core.Models.Enum.ActivityDomain.Mazaden)
                    return false;
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditShip, EnumPermission.AddShip, EnumPermission.ViewShip, EnumPermission.DeleteShip });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Same domain gate as ViewShip, applied to the port permissions.
        /// </summary>
        public bool ViewPort
        {
            get
            {
                if (IxdaLorApp.Activity.Profile.Domain != Core.Models.Enum.ActivityDomain.Mazaden)
                    return false;
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditPort, EnumPermission.AddPort, EnumPermission.ViewPort, EnumPermission.DeletePort });
                return HasPermission(Permissions);
            }
        }
        public bool ViewBank
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditBank, EnumPermission.AddBank, EnumPermission.ViewBank, EnumPermission.DeleteBank });
                return HasPermission(Permissions);
            }
        }

        public bool ViewPaymentMethod
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditPaymentMethod, EnumPermission.AddPaymentMethod, EnumPermission.ViewPaymentMethod, EnumPermission.DeletePaymentMethod });
                return HasPermission(Permissions);
            }
        }
        public bool ViewCurrecy
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditCurrency, EnumPermission.AddCurrency, EnumPermission.ViewCurrency, EnumPermission.DeleteCurrency });
                return HasPermission(Permissions);
            }
        }
        public bool ViewPlace
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditPlace, EnumPermission.AddPlace, EnumPermission.ViewPlace, EnumPermission.DeletePlace });
                return HasPermission(Permissions);
            }
        }

        public bool ViewExpense
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditExpenseType, EnumPermission.AddExpenseType, EnumPermission.ViewExpenseType, EnumPermission.DeleteExpenseType });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Despite the name, true when the user holds any of the four inventory permissions,
        /// including view, edit and delete.
        /// </summary>
        public bool AddInventory
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditInventory, EnumPermission.AddInventory, EnumPermission.ViewInventory, EnumPermission.DeleteInventory });
                return HasPermission(Permissions);
            }
        }
        public bool ViewLocker
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditLocker, EnumPermission.AddLocker, EnumPermission.ViewLocker, EnumPermission.DeleteLocker });
                return HasPermission(Permissions);
            }
        }
        public bool ViewOrigenNumber
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditOrigenNumber, EnumPermission.AddOrigenNumber, EnumPermission.ViewOrigenNumber, EnumPermission.DeleteOrigenNumber });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Opens the items menu group when the user holds any item-related permission.
        /// ViewShortcomingItem appears twice; a repeated entry only adds one more check.
        /// </summary>
        public bool HasItem
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.EditItem,
                    EnumPermission.AddItem,
                    EnumPermission.ViewItem,
                    EnumPermission.DeleteItem,
                    EnumPermission.ViewItemMovement,
                    EnumPermission.ViewItemDamage,
                    EnumPermission.AddItemDamage,
                    EnumPermission.ViewShortcomingItem,
                    EnumPermission.ViewExpireItem,
                    EnumPermission.ViewItemNearFinish,
                    EnumPermission.ViewPrepareOrder,
                    EnumPermission.AddInventoryMovement,
                    EnumPermission.ViewInventoryMovement,
                EnumPermission.ViewItemGroup,EnumPermission.ViewFastMenu,EnumPermission.ViewShortcomingItem});
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The list-based check ignores the Products capability, unlike the expression-bodied item
        /// properties that follow.
        /// </summary>
        public bool ViewItem
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditItem, EnumPermission.AddItem, EnumPermission.ViewItem, EnumPermission.DeleteItem });
                return HasPermission(Permissions);
            }
        }


        /// <summary>
        /// The item entries combine a direct permission check with an activity capability, so a
        /// permitted user still loses the entry in an activity without that capability.
        /// </summary>
        public bool AddItem => _currentUser.HasPermission(EnumPermission.AddItem)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool ViewItemMovement => _currentUser.HasPermission(EnumPermission.ViewItemMovement)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool ViewItemDamage => _currentUser.HasPermission(EnumPermission.ViewItemDamage)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool AddItemDamage => _currentUser.HasPermission(EnumPermission.AddItemDamage)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        /// <summary>
        /// Tied to the ExpiryDates capability rather than Products, so expiry lists depend on that
        /// separate activity switch.
        /// </summary>
        public bool ViewExpirationItem => _currentUser.HasPermission(EnumPermission.ViewExpireItem)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ExpiryDates);
        public bool ViewItemNearFinish => _currentUser.HasPermission(EnumPermission.ViewItemNearFinish)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool ViewPrepareOrder => _currentUser.HasPermission(EnumPermission.ViewPrepareOrder)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool AddInventoryMovement => _currentUser.HasPermission(EnumPermission.AddInventoryMovement);
        public bool ViewInventoryMovement => _currentUser.HasPermission(EnumPermission.ViewInventoryMovement)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool ViewItemGroup => _currentUser.HasPermission(EnumPermission.ViewItemGroup)
                    && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);

        /// <summary>
        /// Governed by the AppShortcuts capability together with the ViewFastMenu permission.
        /// </summary>
        public bool ViewFastMenu => _currentUser.HasPermission(EnumPermission.ViewFastMenu)
                    && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.AppShortcuts);

        public bool ViewShortcoming => _currentUser.HasPermission(EnumPermission.ViewShortcomingItem)
                    && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);


        /// <summary>
        /// Any of the four supplier permissions opens the supplier menu group.
        /// </summary>
        public bool HasSupplier
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.EditSupplier,
                    EnumPermission.AddSupplier,
                    EnumPermission.ViewSupplier,
                    EnumPermission.DeleteSupplier});
                return HasPermission(Permissions);
            }
        }
        public bool ViewSupplier
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditSupplier, EnumPermission.AddSupplier, EnumPermission.ViewSupplier, EnumPermission.DeleteSupplier });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The customer group also counts marketer and market permissions, so it can be visible
        /// even when the Commissions capability hides those two entries.
        /// </summary>
        public bool HasCustomer
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.ViewCustomer,
                    EnumPermission.AddCustomer,
                    EnumPermission.EditCustomer,
                    EnumPermission.DeleteCustomer,
                    EnumPermission.ViewMarketer ,
                    EnumPermission.AddMarketer,
                    EnumPermission.EditMarketer ,
                    EnumPermission.DeleteMarketer ,
                    EnumPermission.ViewMarket,
                    EnumPermission.AddMarket,
                    EnumPermission.EditMarket ,
                    EnumPermission.DeleteMarket});
                return HasPermission(Permissions);
            }
        }
        public bool ViewCustomer
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewCustomer, EnumPermission.AddCustomer, EnumPermission.EditCustomer, EnumPermission.DeleteCustomer });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Returns false before touching the list when the activity lacks the Commissions
        /// capability.
        /// </summary>
        public bool ViewMarketer
        {
            get
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Commissions))
                    return false;
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewMarketer, EnumPermission.AddMarketer, EnumPermission.EditMarketer, EnumPermission.DeleteMarketer });
                return HasPermission(Permissions);
            }
        }
        public bool ViewMarket
        {
            get
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Commissions))
                    return false;
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewMarket, EnumPermission.AddMarket, EnumPermission.EditMarket, EnumPermission.DeleteMarket });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The voucher group counts view voucher, add voucher and view account transfer;
        /// AddAccountTransfer alone does not make it visible.
        /// </summary>
        public bool HasVoucher
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.ViewVoucher,
                    EnumPermission.AddVoucher,
                    EnumPermission.ViewAccountTransfer});
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Direct checks that do not touch the shared list, so reading them never clears it.
        /// </summary>
        public bool ViewVoucher => _currentUser.HasPermission(EnumPermission.ViewVoucher);
        public bool AddVoucher => _currentUser.HasPermission(EnumPermission.AddVoucher);
        public bool ViewAccountTransfer => _currentUser.HasPermission(EnumPermission.ViewAccountTransfer);
        public bool AddAccountTransfer => _currentUser.HasPermission(EnumPermission.AddAccountTransfer);
        /// <summary>
        /// Shows the sales group for any of the sale or returned-sale add/view permissions,
        /// regardless of the manual-returns setting.
        /// </summary>
        public bool HasSalesInvoice
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.AddSalesInvoice,
                    EnumPermission.ViewSalesInvoice,
                    EnumPermission.AddRecoveredSales,
                    EnumPermission.ViewRecoveredSales});
                return HasPermission(Permissions);
            }
        }
        public bool AddSalesInvoice => _currentUser.HasPermission(EnumPermission.AddSalesInvoice);
        public bool ViewSalesInvoice => _currentUser.HasPermission(EnumPermission.ViewSalesInvoice);

        public bool AddInternalBranchSale => _currentUser.HasPermission(EnumPermission.AddInternalBranchSale);

        /// <summary>
        /// The regular and manual returned-sale entries are exclusive. Example: with the setting
        /// off, a user holding AddRecoveredSales sees AddRecoveredSales true and
        /// AddManualRecoveredSale false; with it on, the reverse.
        /// </summary>
        public bool AddRecoveredSales => _currentUser.HasPermission(EnumPermission.AddRecoveredSales) && !_manualRecoveredSaleEnabled;
        /// <summary>
        /// The view entry also requires the ManualRecoveredDocuments capability, which the add
        /// entry above does not.
        /// </summary>
        public bool ViewRecoveredSales => _currentUser.HasPermission(EnumPermission.ViewRecoveredSales) && !_manualRecoveredSaleEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);

        // Manual recovered sales are offered only when the ManualRecoveredSale.Enabled setting is on.
        public bool AddManualRecoveredSale => _currentUser.HasPermission(EnumPermission.AddRecoveredSales) && _manualRecoveredSaleEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);
        /// <summary>
        /// Uses the same ViewRecoveredSales permission as the regular list; only the setting and
        /// the capability choose which entry appears.
        /// </summary>
        public bool ViewManualRecoveredSale => _currentUser.HasPermission(EnumPermission.ViewRecoveredSales) && _manualRecoveredSaleEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);
        /// <summary>
        /// The purchase group counts purchase and returned-purchase add/view permissions,
        /// independent of the manual-returns setting.
        /// </summary>
        public bool HasPurchaseInvoice
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.AddPurchaseInvoice,
                    EnumPermission.ViewPurchaseInvoice,
                    EnumPermission.AddReturnPurchaseInvoice,
                    EnumPermission.ViewReturnPurchaseInvoice});
                return HasPermission(Permissions);
            }
        }
        public bool AddPurchaseInvoice => _currentUser.HasPermission(EnumPermission.AddPurchaseInvoice);
        public bool ViewPurchaseInvoice => _currentUser.HasPermission(EnumPermission.ViewPurchaseInvoice);

        /// <summary>
        /// Mirrors the sale logic using the return purchase permissions and the purchase setting
        /// flag.
        /// </summary>
        public bool AddRecoveredPurchase => _currentUser.HasPermission(EnumPermission.AddReturnPurchaseInvoice) && !_manualRecoveredPurchaseEnabled;
        public bool ViewRecoveredPurchase => _currentUser.HasPermission(EnumPermission.ViewReturnPurchaseInvoice) && !_manualRecoveredPurchaseEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);

        // Manual recovered purchases are offered only when the ManualRecoveredPurchase.Enabled setting is on.
        public bool AddManualRecoveredPurchase => _currentUser.HasPermission(EnumPermission.AddReturnPurchaseInvoice) && _manualRecoveredPurchaseEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);
        /// <summary>
        /// Shares the ViewReturnPurchaseInvoice permission with the regular returned-purchase list.
        /// </summary>
        public bool ViewManualRecoveredPurchase => _currentUser.HasPermission(EnumPermission.ViewReturnPurchaseInvoice) && _manualRecoveredPurchaseEnabled
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ManualRecoveredDocuments);

        /// <summary>
        /// Any of the four manufacturing permissions opens the manufacturing group.
        /// </summary>
        public bool HasManufacturing
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.AddManufacturing,
                    EnumPermission.ViewManufacturing,
                    EnumPermission.EditManufacturing,
                    EnumPermission.DeleteManufacturing});
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The accounts group spans account tree, accounts and customer commission permissions, so
        /// commission holders can see it even without account permissions.
        /// </summary>
        public bool HasAccountsTree
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> {
                    EnumPermission.EditAccountTreeAccount,
                    EnumPermission.AddAccountTreeAccount,
                    EnumPermission.ViewAccountTreeAccount,
                    EnumPermission.DeleteAccountTreeAccount,
                    EnumPermission.EditAccountsAccount,
                    EnumPermission.AddAccountsAccount,
                    EnumPermission.DeleteAccountsAccount,
                    EnumPermission.AddCustomerCommission,
                    EnumPermission.ViewCustomerCommission,
                    EnumPermission.AddPayCustomerCommission,
                    EnumPermission.ViewPayCustomerCommission});
                return HasPermission(Permissions);
            }
        }
        public bool ViewAccountTree
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditAccountTreeAccount, EnumPermission.AddAccountTreeAccount, EnumPermission.ViewAccountTreeAccount, EnumPermission.DeleteAccountTreeAccount });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Checks only edit, add and delete on accounts; no view permission is part of this list.
        /// </summary>
        public bool ViewAccount
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditAccountsAccount, EnumPermission.AddAccountsAccount, EnumPermission.DeleteAccountsAccount });
                return HasPermission(Permissions);
            }
        }

        public bool ViewClaimsMenu
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditClaimsMenu, EnumPermission.AddClaimsMenu, EnumPermission.ViewClaimsMenu, EnumPermission.DeleteClaimsMenu });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Any of the four general-setting permissions makes the settings group visible.
        /// </summary>
        public bool HasSetting
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditGeneralSetting, EnumPermission.ViewGeneralSetting, EnumPermission.AddGeneralSetting, EnumPermission.DeleteGeneralSetting });
                return HasPermission(Permissions);
            }
        }

        public bool ViewSetting => _currentUser.HasPermission(EnumPermission.ViewGeneralSetting);
        public bool EditSetting => _currentUser.HasPermission(EnumPermission.EditGeneralSetting);
        public bool ManageAutoReorder => _currentUser.HasPermission(EnumPermission.AutoReorderManage);


        /// <summary>
        /// A user who can only manage backups, auto reorder or auto messages still reaches the
        /// general settings screen, because any one of the six permissions is enough.
        /// </summary>
        public bool ViewGeneralSettings => _currentUser.HasPermission(EnumPermission.ViewGeneralSetting)
                 || _currentUser.HasPermission(EnumPermission.RestoreBackup)
                 || _currentUser.HasPermission(EnumPermission.ViewBackup)
                 || _currentUser.HasPermission(EnumPermission.CreateBackup)
                 || _currentUser.HasPermission(EnumPermission.AutoReorderManage)
                 || _currentUser.HasPermission(EnumPermission.ManageAutoMessage);
        /// <summary>
        /// Gated by the Commissions capability first, then by either the add or the view customer
        /// commission permission.
        /// </summary>
        public bool ViewCustomerCommission
        {
            get
            {
                if (!IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Commissions))
                    return false;
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.AddCustomerCommission, EnumPermission.ViewCustomerCommission });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The reports group mixes user log, inventory, profit, accountant file, session and daily
        /// sales permissions, so any one of them shows it.
        /// </summary>
        public bool HasUserLog
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewUserLog, EnumPermission.ViewInventory,EnumPermission.ViewProfitReport,EnumPermission.ViewAccountantFile ,EnumPermission.ViewSession,EnumPermission.ViewDailySalesReport});
                return HasPermission(Permissions);
            }
        }
        public bool ViewUserLog => _currentUser.HasPermission(EnumPermission.ViewUserLog);
        public bool ViewInventory => _currentUser.HasPermission(EnumPermission.ViewInventory)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool ViewProfitReport => _currentUser.HasPermission(EnumPermission.ViewProfitReport);
        public bool ViewAccountTreeReport => _currentUser.HasPermission(EnumPermission.ViewAccountantFile);
        /// <summary>
        /// Also requires the Products capability, like the other inventory-based entries.
        /// </summary>
        public bool ViewInventoryDetailAccountingHistoriesIndex => _currentUser.HasPermission(EnumPermission.ViewInventoryDetailAccountingHistoriesIndex) && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);

        /// <summary>
        /// Includes ViewGeneralSetting as well as the three backup permissions, so settings viewers
        /// see the backup group; ViewBackupAndRestore below does not include it.
        /// </summary>
        public bool HasBackupAndRestore
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewBackup, EnumPermission.CreateBackup, EnumPermission.RestoreBackup, EnumPermission.ViewGeneralSetting });
                return HasPermission(Permissions);
            }
        }
        public bool ViewBackupAndRestore
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewBackup, EnumPermission.CreateBackup, EnumPermission.RestoreBackup });
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// The annual actions group counts opening balance, first-stock purchase, inventory
        /// adjustment, manufacturing, inventory pricing, income statement, accounting report, trial
        /// balance, integrity and repair permissions.
        /// </summary>
        public bool HasannualAction
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.AddStartedBalance, EnumPermission.ViewPurchaseFirstProductos, EnumPermission.AddPurchaseFirstProductos, EnumPermission.AddInventoryAdjustment, EnumPermission.ViewInventoryAdjustment, EnumPermission.AddManufacturing, EnumPermission.ViewManufacturing, EnumPermission.EditManufacturing, EnumPermission.DeleteManufacturing, EnumPermission.ViewPriceCalculateInventories, EnumPermission.ViewCalculateInventoriesPrice, EnumPermission.ViewIncomeStatment, EnumPermission.ViewData, EnumPermission.ViewAccountingReports, EnumPermission.ViewTrialBalance, EnumPermission.ViewAccountantIntegrity, EnumPermission.RepairData });
                return HasPermission(Permissions);
            }
        }
        public bool AddStartedBalance => _currentUser.HasPermission(EnumPermission.AddStartedBalance);
        public bool AddPurchaseFirstProductos => _currentUser.HasPermission(EnumPermission.AddPurchaseFirstProductos);
        public bool ViewPurchaseFirstProductos => _currentUser.HasPermission(EnumPermission.ViewPurchaseFirstProductos);
        public bool AddInventoryAdjustment => _currentUser.HasPermission(EnumPermission.AddInventoryAdjustment);
        public bool ViewInventoryAdjustment => _currentUser.HasPermission(EnumPermission.ViewInventoryAdjustment)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool AddManufacturing => _currentUser.HasPermission(EnumPermission.AddManufacturing);
        public bool ViewManufacturing => _currentUser.HasPermission(EnumPermission.ViewManufacturing)
                            && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Products);
        public bool EditManufacturing => _currentUser.HasPermission(EnumPermission.EditManufacturing);
        public bool DeleteManufacturing => _currentUser.HasPermission(EnumPermission.DeleteManufacturing);
        /// <summary>
        /// True for either of the two inventory price calculation permissions.
        /// </summary>
        public bool ViewCalculateInventoriesPrice
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewPriceCalculateInventories, EnumPermission.ViewCalculateInventoriesPrice });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// True for the income statement permission or for ViewData.
        /// </summary>
        public bool ViewIncomeStatment
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewIncomeStatment, EnumPermission.ViewData });
                return HasPermission(Permissions);
            }
        }
        public bool ViewAccountingReport => _currentUser.HasPermission(EnumPermission.ViewAccountingReports);
        public bool ViewTrialBalance => _currentUser.HasPermission(EnumPermission.ViewTrialBalance);
        /// <summary>
        /// True for either the accountant integrity or the repair data permission.
        /// </summary>
        public bool ViewClosethefincialyear
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.ViewAccountantIntegrity, EnumPermission.RepairData });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Unlike the other group getters, this assigns a fresh list to the Permissions field
        /// instead of appending, so earlier contents are not checked and the field now refers to a
        /// new object.
        /// </summary>
        public bool HasSession
        {
            get
            {
                // Earlier references to the previous list, such as one held after SetPermissions,
                // no longer point at the field's list once this runs.
                Permissions = new List<EnumPermission> { EnumPermission.StartSession, EnumPermission.ViewSession };
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Checks only StartSession; the same permission governs both starting and closing a
        /// session.
        /// </summary>
        public bool StartOrCloseSession
        {
            get
            {
                Permissions = new List<EnumPermission> { EnumPermission.StartSession };
                return HasPermission(Permissions);
            }
        }
        public bool ViewSession
        {
            get
            {
                Permissions = new List<EnumPermission> { EnumPermission.ViewSession };
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// Replaces the list the same way as the session getters and checks the single daily sales
        /// permission.
        /// </summary>
        public bool ViewDailySalesReport
        {
            get
            {
                Permissions = new List<EnumPermission> { EnumPermission.ViewDailySalesReport };
                return HasPermission(Permissions);
            }
        }
        /// <summary>
        /// HasDepartment and ViewDepartment check the same four department permissions, so they
        /// always give the same answer.
        /// </summary>
        public bool HasDepartment
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditDepartment, EnumPermission.AddDepartment, EnumPermission.ViewDepartment, EnumPermission.DeleteDepartment });
                return HasPermission(Permissions);
            }
        }
        public bool ViewDepartment
        {
            get
            {
                Permissions.AddRange(new List<EnumPermission> { EnumPermission.EditDepartment, EnumPermission.AddDepartment, EnumPermission.ViewDepartment, EnumPermission.DeleteDepartment });
                return HasPermission(Permissions);
            }
        }

        /// <summary>
        /// Re-evaluates every binding when the active activity profile changes.
        /// </summary>
        private void OnActivityChanged()
        {
            // Application.Current can be null, for example outside a running WPF application, in
            // which case the notification is raised on the calling thread.
            Dispatcher? dispatcher = System.Windows.Application.Current?.Dispatcher;
            // CheckAccess is false on a worker thread; Invoke then blocks until the notification
            // has run on the UI thread.
            if (dispatcher is not null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => OnPropertyChanged(string.Empty));
                return;
            }

            // Already on the UI thread, or with no dispatcher, the notification is raised
            // directly.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Returns true as soon as the current user holds any listed permission, and false for an
        /// empty list or no match. Both paths clear the shared Permissions list, which every group
        /// getter passes in as the argument.
        /// </summary>
        public bool HasPermission(List<EnumPermission> enumPermissions)
        {
            // The argument is usually the Permissions list itself. Clear runs only after the loop
            // finishes or just before return, so the enumerator is never advanced over a list that
            // has been changed.
            foreach (var item in enumPermissions)
            {
                var enumFound = _currentUser.HasPermission(item);
                if (enumFound)
                {
                    // Clearing on success as well as failure leaves the buffer empty for the next
                    // getter.
                    Permissions.Clear();
                    return enumFound;
                }
            }
            // Reached when no permission matched or the list was empty; the list is emptied here
            // too.
            Permissions.Clear();
            return false;
        }

        /// <summary>
        /// Each expander property reads its entry from _expanded and, when set, routes through
        /// HandelExpanded, which first collapses whichever group was open, then raises this
        /// property's own change.
        /// </summary>
        public bool BasicDefinitionExpanded { get { return _expanded["BasicDefinitionExpanded"]; } set { HandelExpanded("BasicDefinitionExpanded", value); OnPropertyChanged(nameof(BasicDefinitionExpanded)); } }

        public bool ItemExpanded { get { return _expanded["ItemExpanded"]; } set { HandelExpanded("ItemExpanded", value); OnPropertyChanged(nameof(ItemExpanded)); } }

        public bool SupplierExpanded { get { return _expanded["SupplierExpanded"]; } set { HandelExpanded("SupplierExpanded", value); OnPropertyChanged(nameof(SupplierExpanded)); } }

        public bool CustomerExpanded { get { return _expanded["CustomerExpanded"]; } set { HandelExpanded("CustomerExpanded", value); OnPropertyChanged(nameof(CustomerExpanded)); } }

        public bool VoucherExpanded { get { return _expanded["VoucherExpanded"]; } set { HandelExpanded("VoucherExpanded", value); OnPropertyChanged(nameof(VoucherExpanded)); } }

        public bool SaleExpanded { get { return _expanded["SaleExpanded"]; } set { HandelExpanded("SaleExpanded", value); OnPropertyChanged(nameof(SaleExpanded)); } }

        public bool PurchaseExpanded { get { return _expanded["PurchaseExpanded"]; } set { HandelExpanded("PurchaseExpanded", value); OnPropertyChanged(nameof(PurchaseExpanded)); } }

        public bool AccountingExpanded { get { return _expanded["AccountingExpanded"]; } set { HandelExpanded("AccountingExpanded", value); OnPropertyChanged(nameof(AccountingExpanded)); } }

        public bool CommisionExpanded { get { return _expanded["CommisionExpanded"]; } set { HandelExpanded("CommisionExpanded", value); OnPropertyChanged(nameof(CommisionExpanded)); } }

        public bool ReportExpanded { get { return _expanded["ReportExpanded"]; } set { HandelExpanded("ReportExpanded", value); OnPropertyChanged(nameof(ReportExpanded)); } }

        public bool SettingExpanded { get { return _expanded["SettingExpanded"]; } set { HandelExpanded("SettingExpanded", value); OnPropertyChanged(nameof(SettingExpanded)); } }

        public bool HasannualActionExpanded { get { return _expanded["HasannualActionExpanded"]; } set { HandelExpanded("HasannualActionExpanded", value); OnPropertyChanged(nameof(HasannualActionExpanded)); } }

        public bool ShortCutExpanded { get { return _expanded["ShortCutExpanded"]; } set { HandelExpanded("ShortCutExpanded", value); OnPropertyChanged(nameof(ShortCutExpanded)); } }

        /// <summary>
        /// Keys match the expander property names exactly, because HandelExpanded raises the
        /// collapsed group's key as a property name.
        /// </summary>
        Dictionary<string, bool> _expanded = new Dictionary<string, bool>();

        /// <summary>
        /// Keeps the menu an accordion: the currently open group, if any, is closed before the
        /// requested one is set. Example: with ItemExpanded open, setting SaleExpanded true closes
        /// ItemExpanded, raises its change, and then SaleExpanded becomes true.
        /// </summary>
        private void HandelExpanded(string key, bool value)
        {
            // At most one value is true, because every set goes through this method, so
            // FirstOrDefault finds the single open group regardless of dictionary order.
            var currentMenu = _expanded.Where(e => e.Value == true)
                 .Select(e => e.Key)
                 .FirstOrDefault();

            // Setting the open group to false also passes through here; the group is closed and
            // then set to the requested false.
            if (currentMenu != null)
                _expanded[currentMenu] = false;
            _expanded[key] = value;
            // When no group was open, currentMenu is null and the notification is raised with a
            // null name.
            OnPropertyChanged(currentMenu);
        }
        /// <summary>
        /// Seeds all thirteen groups as collapsed. Dictionary.Add throws on a duplicate key, so a
        /// second call would fail; the constructor makes the only call.
        /// </summary>
        private void FillExpandedList()
        {
            _expanded.Add("BasicDefinitionExpanded", false);
            _expanded.Add("ItemExpanded", false);
            _expanded.Add("SupplierExpanded", false);
            _expanded.Add("CustomerExpanded", false);
            _expanded.Add("VoucherExpanded", false);
            _expanded.Add("SaleExpanded", false);
            _expanded.Add("PurchaseExpanded", false);
            _expanded.Add("AccountingExpanded", false);
            _expanded.Add("CommisionExpanded", false);
            _expanded.Add("ReportExpanded", false);
            _expanded.Add("SettingExpanded", false);
            _expanded.Add("HasannualActionExpanded", false);
            _expanded.Add("ShortCutExpanded", false);
        }
    }
}
