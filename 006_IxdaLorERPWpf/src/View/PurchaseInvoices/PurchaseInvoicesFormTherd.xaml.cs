/*
 * Purchase-invoice form variant that supplies only a XAML layout and exposes its controls to
 * PurchaseInvoicesFormBase through overridden properties. Its three constructors follow the base's
 * start-up paths: a blank invoice, editing an existing invoice by id, or prefilling from
 * near-finish rows. It does not override CreateViewModel, so the view model comes from the base.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Wpf.Commands;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    public partial class PurchaseInvoicesFormTherd :PurchaseInvoicesFormBase
    {
        public PurchaseInvoicesFormTherd() : base()
        {
            // InitializeComponent assigns the fields that the overriding properties return, so it
            // runs before the base initializer.
            InitializeComponent();
            InitializeNewInvoice();
        }
        public PurchaseInvoicesFormTherd(Guid id, bool isCreate, IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.IndexViewModel indexViewModel) : base()
        {
            InitializeComponent();
            InitializeEdit(id, isCreate, indexViewModel);
        }

        public PurchaseInvoicesFormTherd(List<ItemNearFinishGridRow> itemNearFinishGridRows) : base()
        {
            InitializeComponent();
            InitializeFromNearFinish(itemNearFinishGridRows);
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
