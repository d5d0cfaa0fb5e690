/*
 * Modal batch selection window that closes when its view model asks, returning the view model's
 * Confirmed flag as the dialog result.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;

namespace IxdaLor.ERP.Wpf.View.BatchSelection;

public partial class BatchSelectionForm : Window
{
    private readonly BatchSelectionViewModel _viewModel;

    public BatchSelectionForm(BatchSelectionViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        DataContext = viewModel;
        _viewModel.RequestClose += OnRequestClose;
    }

    private void OnRequestClose()
    {
        DialogResult = _viewModel.Confirmed;
        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Detaching here stops the caller-owned view model from keeping this closed window alive
        // or calling Close on it again.
        _viewModel.RequestClose -= OnRequestClose;
        base.OnClosed(e);
    }
}
