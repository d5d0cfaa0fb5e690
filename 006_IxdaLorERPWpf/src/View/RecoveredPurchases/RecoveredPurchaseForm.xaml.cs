/*
 * Hosts the recovered purchase form and creates its own FormViewModel as the data context. The
 * parameterless constructor serves a new invoice and the Guid constructor an existing one. On
 * load, the edit path awaits LoadAsync and then LoadEditAsync, while the new path starts LoadAsync
 * without waiting. When a detail row is selected, F8 opens the quantity dialog on the same view
 * model and F9 changes the row's measure unit.
 */
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.RecoveredPurchases
{
    /// <summary>
    /// Interaction logic for RecoveredPurchaseForm.xaml
    /// </summary>
    public partial class RecoveredPurchaseForm : UserControl , IWindow
    {
        private readonly FormViewModel _viewModel;


        public RecoveredPurchaseForm()
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;

            Loaded += (s, e) =>
            {
                // LoadAsync is started but not awaited, so the handler returns while loading
                // continues.
                _viewModel.LoadAsync().GetAwaiter();

            };

        }
        public RecoveredPurchaseForm(Guid id)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, id);
            DataContext = _viewModel;

            Loaded += async (s, e) =>
            {
                // LoadAsync finishes before LoadEditAsync starts, so the invoice is loaded after
                // the general data.
                await _viewModel.LoadAsync();
                await _viewModel.LoadEditAsync();

            };

        }

        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F8 && _viewModel.RecoveredInvoicedetailSelected != null)
            {
                // Marking F8 handled stops the key from reaching other handlers.
                e.Handled = true;
                var m_QuantityInvoicceWindow = new QuantityInvoiceForm(_viewModel);
                // ShowDialog blocks until the dialog closes, and the dialog writes straight into
                // this form's view model.
                m_QuantityInvoicceWindow.ShowDialog();
            }
            else if (e.Key == Key.F9 && _viewModel.RecoveredInvoicedetailSelected != null)
            {
               await _viewModel.ChangeMeasureUnit();
            }
            base.OnPreviewKeyDown(e);
        }


        public List<object> GetControles()
        {
            return new List<object>();
        }
    }
}
