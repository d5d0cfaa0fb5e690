/*
 * A modal dialog that edits the quantity of the selected detail line of a recovered purchase,
 * using the caller's FormViewModel as its data context. The constructor copies the selected
 * detail's quantity into EditQuantity, and once loaded the text box has its text selected and
 * keyboard focus. Enter and the button both await ChangeItemQuantity and then close the window
 * only if EditQuantity is at least 1; otherwise the dialog stays open for another try.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.RecoveredPurchases
{
    /// <summary>
    /// Interaction logic for QuantityInvoiceForm.xaml
    /// </summary>
    public partial class QuantityInvoiceForm : Window, IWindow
    {
        private FormViewModel _viewModel;

        public QuantityInvoiceForm(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;

            DataContext = _viewModel;

            // Throws if no detail is selected; RecoveredPurchaseForm opens this dialog only when
            // RecoveredInvoicedetailSelected is not null.
            _viewModel.EditQuantity = _viewModel.RecoveredInvoicedetailSelected.Quantity;
            this.Loaded += QuantityInvoiceForm_Loaded;
        }

        private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting before focusing means the first keystroke replaces the old quantity
            // instead of appending to it.
            TxtQuantity.SelectAll();
            TxtQuantity.Focus();
        }

        public List<object> GetControles()
        {
            return new List<object>()
                    {
                        TxtQuantity
                    };
        }

        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The quantity change is awaited here, so the check below reads
                // EditQuantity after the change has finished.
                await _viewModel.ChangeItemQuantity();

                // close after change quantity
                if (_viewModel.EditQuantity >= 1)
                {
                    Close();
                }
            }
            // For Enter this call runs only after the awaited change and any Close; other keys
            // reach it at once.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Same change-then-close rule as the Enter key, for mouse users.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.ChangeItemQuantity();

            // close after change quantity
            if (_viewModel.EditQuantity >= 1)
            {
                Close();
            }
            
        }
    }
}
