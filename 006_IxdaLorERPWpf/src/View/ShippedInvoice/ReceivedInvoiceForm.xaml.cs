using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.ShippedInvoice
{
    /// <summary>
    /// Dialog of the pending purchase list that receives the selected invoice: store, payment, receipt expenses.
    /// </summary>
    public partial class ReceivedInvoiceForm : Window
    {
        private readonly InitialPurchaseViewModel _viewModel;

        public ReceivedInvoiceForm(InitialPurchaseViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            // The view model raises CloseFrom after a valid change; the handler is dropped when the
            // window closes because the view model outlives it.
            _viewModel.CloseFrom += ViewModel_CloseFrom;
            Closed += (s, e) => _viewModel.CloseFrom -= ViewModel_CloseFrom;
            Loaded += async (s, e) => await _viewModel.ExpenseLoadAsync();
        }

        private void ViewModel_CloseFrom(object? sender, System.EventArgs e)
        {
            Close();
        }
    }
}
