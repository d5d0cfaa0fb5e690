/*
 * Code-behind for one purchase invoice window layout. Each constructor loads the XAML, then hands
 * off to a shared setup routine in PurchaseInvoicesFormBase for a blank invoice, an existing
 * invoice, or rows picked from near-finish items. The overrides let that base code reach this
 * layout's own named controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    public partial class PurchaseInvoicesFormFourd : PurchaseInvoicesFormBase
    {
        public PurchaseInvoicesFormFourd()
        {
            // InitializeComponent assigns the named control fields that the overrides below
            // return, so it must run before any base setup that reads them.
            InitializeComponent();
            InitializeNewInvoice();
        }

        public PurchaseInvoicesFormFourd(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
        {
            InitializeComponent();
            InitializeEdit(id, isCreate, indexViewModel);
        }

        public PurchaseInvoicesFormFourd(List<ItemNearFinishGridRow> itemNearFinishGridRows)
        {
            InitializeComponent();
            InitializeFromNearFinish(itemNearFinishGridRows);
        }
        protected override Control CmbProductNameControl => CmbProductName;
        protected override DataGrid InvoiceItemGridControl => InvoiceItemGrid;
        protected override Control TxtTwoMeasureUnitQuantityControl => this.txtTwoMeasureUnitQuantityq;
        protected override FrameworkElement TxtPicePriceControl => this.txtPicePrice;
        protected override Button BtnAddItemControl => this.btnAddItem;

    }
}
