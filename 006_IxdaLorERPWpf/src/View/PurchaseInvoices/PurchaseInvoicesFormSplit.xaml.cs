/*
 * Purchase-invoice form variant that supplies a XAML layout and hands its controls to
 * PurchaseInvoicesFormBase through overridden properties. Each constructor builds the visual tree,
 * then asks the base to start a new invoice, edit an existing one or prefill from near-finish
 * rows. It also swaps in SplitPurchaseFormViewModel and adds a button that opens a modal window
 * for splitting a detail line.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Wpf.Commands;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    public partial class PurchaseInvoicesFormSplit : PurchaseInvoicesFormBase
    {
        public PurchaseInvoicesFormSplit() : base()
        {
            // InitializeComponent runs first because the control properties below return fields
            // that it assigns, and until then they are null.
            InitializeComponent();
            InitializeNewInvoice();
        }
        public PurchaseInvoicesFormSplit(Guid id, bool isCreate, IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.IndexViewModel indexViewModel) : base()
        {
            InitializeComponent();
            InitializeEdit(id, isCreate, indexViewModel);
        }

        public PurchaseInvoicesFormSplit(List<ItemNearFinishGridRow> itemNearFinishGridRows) : base()
        {
            InitializeComponent();
            InitializeFromNearFinish(itemNearFinishGridRows);
        }
        protected override IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.FormViewModel CreateViewModel(IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash)
        {
            // Both flags pass through unchanged, and this override is what gives the form the
            // split-capable view model.
            return new SplitPurchaseFormViewModel(this, indexViewModel, fromIndex, isFromNearFinash);
        }

        private void BtnSplitDetail_Click(object sender, RoutedEventArgs e)
        {
            // PrepareSplit acts as a guard, so when it returns false no window opens.
            if (!_viewModel.PrepareSplit())
            {
                return;
            }

            SplitDetailWindow splitDetailWindow = new View.SalesInvoices.SplitDetailWindow(_viewModel);
            // The form stays disabled while the modal SplitDetailWindow, which shares this view
            // model, is open, and is enabled again once ShowDialog returns.
            IsEnabled = false;
            splitDetailWindow.ShowDialog();
            IsEnabled = true;
        }

        protected override System.Windows.Controls.Control CmbProductNameControl
        {
            get { return CmbProductName; }
        }

        protected override System.Windows.Controls.DataGrid InvoiceItemGridControl
        {
            get { return InvoiceItemGrid; }
        }

        protected override System.Windows.Controls.Control TxtTwoMeasureUnitQuantityControl
        {
            get { return txtTwoMeasureUnitQuantityq; }
        }

        protected override FrameworkElement TxtPicePriceControl
        {
            get { return txtPicePrice; }
        }

        protected override System.Windows.Controls.Button BtnAddItemControl
        {
            get { return btnAddItem; }
        }
    }
}
