/*
 * Market edit form. It builds a FormViewModel over this view and the list's IndexViewModel, then
 * on each Loaded either loads a blank form or loads the market with the given id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Markets;

namespace IxdaLor.ERP.Wpf.View.Marketers;

/// <summary>
/// Interaction logic for MarketForm.xaml: Guid.Empty adds a market, any other id edits it.
/// </summary>
public partial class MarketForm : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;

    public MarketForm(Guid id, IndexViewModel indexViewModel)
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this, indexViewModel);
        DataContext = _viewModel;
        Loaded += async (s, e) =>
        {
            // Loaded fires again whenever the control re-enters the visual tree, and each time the
            // form is reloaded.
            if (id == Guid.Empty) await _viewModel.LoadAsync();
            else await _viewModel.EditLoadAsync(id);
        };
    }

    public List<object> GetControles() => [TxtName, TxtOwnerName, TxtPhoneNumber, TxtEmail];
}
