using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;

namespace IxdaLor.ERP.Wpf.View.Account;

public partial class AccountDropdownIndex : UserControl, IWindow
{
    private readonly DropdownIndexViewModel _viewModel;

    public AccountDropdownIndex()
    {
        InitializeComponent();
        _viewModel = new DropdownIndexViewModel(this);
        // Subscribed before the first load so no dedicated-screen request is missed.
        _viewModel.DedicatedScreenRequested += OpenDedicatedScreen;
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync();
    }

    public List<Object> GetControles() => [];

    /// <summary>
    /// Opens the dedicated screen in a new tab when inside a tabbed environment,
    /// otherwise falls back to showing it as a standalone maximized window.
    /// </summary>
    private void OpenDedicatedScreen(string screenKey, string bandName)
    {
        var tabVm = FindTabPanelViewModel();
        // CanExecute is checked first; a tab host that refuses the key falls back to a window
        // rather than doing nothing.
        if (tabVm?.OpennewTab != null && tabVm.OpennewTab.CanExecute(screenKey))
        {
            tabVm.OpennewTab.Execute(screenKey);
        }
        else
        {
            // Fallback: open as a standalone maximized window
            OpenAsWindow(screenKey, bandName);
        }
    }

    /// <summary>
    /// Walks up the visual tree to find the TabPanelViewModel set as the nearest DataContext.
    /// </summary>
    private ViewModel.TabPanelViewModel FindTabPanelViewModel()
    {
        DependencyObject current = this;
        // Stops at the visual root, where GetParent returns null; without an ancestor holding the
        // tab view model the result is null.
        while (current != null)
        {
            if (current is FrameworkElement fe && fe.DataContext is ViewModel.TabPanelViewModel tabVm)
                return tabVm;
            // Only the visual tree is walked, so a control hosted outside it, such as in a popup,
            // finds no tab host.
            current = System.Windows.Media.VisualTreeHelper.GetParent(current);
        }
        return null;
    }

    /// <summary>
    /// Fallback: opens the screen as a standalone maximized window.
    /// </summary>
    private void OpenAsWindow(string screenKey, string bandName)
    {
        // Keys not in ResolveScreen give null and nothing opens, even though the tab host could
        // not handle them.
        UserControl control = ResolveScreen(screenKey);
        if (control == null)
            return;

        var win = new Window
        {
            Title = bandName,
            Content = control,
            Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
            Background = BackgroundHelper.GetImageBrush(),
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            WindowState = WindowState.Maximized
        };
        // Modal, so this screen blocks until the dedicated screen is closed.
        win.ShowDialog();
    }

    /// <summary>
    /// Resolves the view for the given screen key by delegating to the dedicated index views.
    /// </summary>
    private static UserControl ResolveScreen(string screenKey) => screenKey switch
    {
        "TreasuryIndex" => new Treasury.TreasuryIndex(),
        "PaymentMethodIndex" => new PaymentMethod.PaymentMethodIndex(),
        _ => null
    };
}
