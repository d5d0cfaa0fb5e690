/*
 * A market list control that loads its IndexViewModel, without awaiting it, once the control is
 * loaded. The add button opens a MarketForm tab with Guid.Empty. The edit button opens a tab keyed
 * by the selected market's id, or selects that tab if it is already open. Both forms get this
 * list's view model, so the list and the forms share the same instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Markets;

namespace IxdaLor.ERP.Wpf.View.Marketers;

/// <summary>
/// Interaction logic for MarketIndex.xaml
/// </summary>
public partial class MarketIndex : UserControl
{
    private readonly IndexViewModel _viewModel;
    public MarketIndex()
    {
        InitializeComponent();

        _viewModel = new IndexViewModel();
        DataContext = _viewModel;

        Loaded += (s, e) => _ = _viewModel.LoadAsync();
    }

    /// <summary>
    /// If loading the packaged background image throws, this method returns null instead of a
    /// brush.
    /// </summary>
    private static ImageBrush? GetImageBrush()
    {
        try
        {
            var brush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png")))
            {
                Opacity = 1
            };
            return brush;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Guid.Empty marks a new market. Passing _viewModel gives the form the same list view
        // model that this control displays.
        TabHost.Open("MarketForm", new MarketForm(Guid.Empty, _viewModel), TranslationSource.Instance["AddMarketTitle"]);
    }
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        // With no market selected, no tab is opened.
        if (_viewModel.SelectedMarket == null) return;
        // The key includes the market id, so each market maps to at most one edit tab.
        var key = $"MarketForm:{_viewModel.SelectedMarket!.Id}";
        var vm = TabPanelViewModel.Current;
        var existing = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
        // An open tab for the same market is brought forward, and no second MarketForm is created.
        if (existing != null) { vm!.SelectedWorkspaceTab = existing; return; }
        TabHost.Open(key, new MarketForm(_viewModel.SelectedMarket!.Id, _viewModel), TranslationSource.Instance["EditMarketTitle"]);

    }
}
