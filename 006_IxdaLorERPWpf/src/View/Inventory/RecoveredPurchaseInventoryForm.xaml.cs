/*
 * Runs a window over an inventory view model supplied by the caller. It binds to that model and
 * starts preloading recovered-purchase data on Loaded. It closes itself when the view model raises
 * CloseFrom.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Inventory
{
    /// <summary>
    /// Interaction logic for RecoveredPurchaseInventoryForm.xaml
    /// </summary>
    public partial class RecoveredPurchaseInventoryForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;
        /// <summary>
        /// The view model is not created here but shared with the caller, so changes made in this
        /// window show up in the caller's model.
        /// </summary>
        public RecoveredPurchaseInventoryForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            _service = new ERPServices();
            _viewModel = viewModel;
            DataContext = _viewModel;
            Loaded += (s, e) => _ = _viewModel.PrelodRecoveredPurchaseAsync();
            // This subscription is how the view model closes the window, by raising CloseFrom.
            viewModel.CloseFrom += CloseFrom;
        }

        private void CloseFrom(object? sender, System.EventArgs e)
        {
            Close();
        }

        public List<object> GetControles()
        {
            return new List<object> { };
        }

    }
}
