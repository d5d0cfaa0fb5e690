/*
 * Keeps keyboard focus on the barcode box so scans can be entered one after another. Focus is set
 * on load and again each time the view model reports a completed item search.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.ViewModel.BarcodeReader;

namespace IxdaLor.ERP.Wpf.View.BarcodeReader;

public partial class BarcodeReaderIndex : UserControl
{
    private readonly IndexViewModel _viewModel;

    public BarcodeReaderIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel();
        DataContext = _viewModel;
        _viewModel.SearchItemCompleted += _viewModel_SearchItemCompleted;
        Loaded += (s, e) =>
        {
            SetTxtBarcodeFocus();
        };
    }

    private void _viewModel_SearchItemCompleted(object? sender, EventArgs e)
    {
        SetTxtBarcodeFocus();
    }

    private void SetTxtBarcodeFocus()
    {
        TxtBarcode.Focus();
    }

    private async void TxtBarcode_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Marking Enter as handled stops it from reaching other handlers before the search
            // runs.
            e.Handled = true;
            await _viewModel.SearchAsync();
        }
    }
}
