/*
 * Wires a second XAML design for purchase invoices into PurchaseInvoicesFormBase. Three
 * constructors choose new, edit or near-finish setup in the base class. Five overrides map the
 * base class's control slots onto this design's elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    public partial class PurchaseInvoicesFormSecond : PurchaseInvoicesFormBase
    {
        public PurchaseInvoicesFormSecond()
        {
            InitializeComponent();
            InitializeNewInvoice();
        }

        public PurchaseInvoicesFormSecond(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
        {
            // The id, isCreate and indexViewModel pass straight to the base class, with no
            // handling here.
            InitializeComponent();
            InitializeEdit(id, isCreate, indexViewModel);
        }

        public PurchaseInvoicesFormSecond(List<ItemNearFinishGridRow> itemNearFinishGridRows)
        {
            InitializeComponent();
            InitializeFromNearFinish(itemNearFinishGridRows);
        }
        /// <summary>
        /// Each override returns an element named in this form's XAML, so renaming one there means
        /// changing it here too.
        /// </summary>
        protected override Control CmbProductNameControl => CmbProductName;
        protected override DataGrid InvoiceItemGridControl => InvoiceItemGrid;
        protected override Control TxtTwoMeasureUnitQuantityControl => this.txtTwoMeasureUnitQuantityq;
        protected override FrameworkElement TxtPicePriceControl => this.txtPicePrice;
        protected override Button BtnAddItemControl => this.btnAddItem;
    }
}
