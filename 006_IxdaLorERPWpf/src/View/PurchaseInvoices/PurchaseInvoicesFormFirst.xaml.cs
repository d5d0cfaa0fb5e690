/*
 * Purchase invoice form whose three constructors each load the XAML, then hand setup to a base
 * class routine: a blank invoice, an existing one by id, or one filled from near-finish item rows.
 * The overriding properties give the base class this form's named XAML controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using DotNetKit.Windows.Controls;
using MediatR;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class PurchaseInvoicesFormFirst : PurchaseInvoicesFormBase
{
    public PurchaseInvoicesFormFirst()
    {
        // WPF assigns the named control fields inside InitializeComponent, so it must run before
        // any setup that reads them through the overriding properties below, or those properties
        // would return null.
        InitializeComponent();
        InitializeNewInvoice();
    }

    public PurchaseInvoicesFormFirst(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
    {
        InitializeComponent();
        InitializeEdit(id, isCreate, indexViewModel);
    }

    public PurchaseInvoicesFormFirst(List<ItemNearFinishGridRow> itemNearFinishGridRows)
    {
        InitializeComponent();
        InitializeFromNearFinish(itemNearFinishGridRows);
    }

    /// <summary>
    /// Each override returns the element of the same purpose from this form's XAML, so base class
    /// logic can work with the product picker, item grid, quantity and price inputs and add button
    /// without knowing this form's markup.
    /// </summary>
    protected override Control CmbProductNameControl => CmbProductName;
    protected override DataGrid InvoiceItemGridControl => InvoiceItemGrid;
    protected override Control TxtTwoMeasureUnitQuantityControl => txtTwoMeasureUnitQuantityq;
    protected override FrameworkElement TxtPicePriceControl => txtPicePrice;
    protected override Button BtnAddItemControl => btnAddItem;

}
