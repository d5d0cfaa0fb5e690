using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using DotNetKit.Windows.Controls;
using MediatR;
using IxdaLor.ERP.Application.Commands.PurchaseInvoices;
using IxdaLor.ERP.Application.Queries.BalanceReceiveAndPays;
using IxdaLor.ERP.Application.Queries.BarcodeSettings;
using IxdaLor.ERP.Application.Queries.ItemNearFinishs;
using IxdaLor.ERP.Application.Queries.ItemPackingUnitTypes;
using IxdaLor.ERP.Application.Queries.ItemPricingRequests;
using IxdaLor.ERP.Application.Queries.Items;
using IxdaLor.ERP.Application.Queries.Items.dto;
using IxdaLor.ERP.Application.Queries.ItemUnitTypes;
using IxdaLor.ERP.Application.Queries.OnlineUsers;
using IxdaLor.ERP.Application.Queries.PurchaseInvoices;
using IxdaLor.ERP.Application.Queries.PurchaseInvoices.dto;
using IxdaLor.ERP.Application.Queries.PurchaseInvoices.Exceptions;
using IxdaLor.ERP.Application.Queries.PurchaseInvoiceStatuss;
using IxdaLor.ERP.Application.Queries.Users;
using IxdaLor.ERP.Application.Queries.Users.dto;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Domain;
using IxdaLor.ERP.Domain.Enums;
using IxdaLor.ERP.Wpf.UserControls;
using IxdaLor.ERP.Wpf.Utilities;
using IxdaLor.ERP.Wpf.View.PackingTypes;
using IxdaLor.ERP.Wpf.View.ProductTypes;
using IxdaLor.ERP.Wpf.ViewModel.BaseDbSpecialQueryTypess;
using IxdaLor.ERP.Wpf.ViewModel.Items;
using IxdaLor.ERP.Wpf.ViewModel.Items.Item;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using IxdaLor.ERP.Wpf.ViewModel.ItemPricingRequests;
using IxdaLor.ERP.Wpf.ViewModel.ItemPricingRequests.Item;
using IxdaLor.ERP.Wpf.ViewModel.ItemUnitTypes;
using IxdaLor.ERP.Wpf.ViewModel.ItemUnitTypes.ItemUnitType;
using IxdaLor.ERP.Wpf.ViewModel.ProductNames;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.PurchaseInvoice;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.PurchaseInvoiceItem;
using IxdaLor.ERP.Wpf.ViewModel.Users;
using IxdaLor.ERP.Wpf.ViewModel.Users.User;
using Zen.Barcode;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class PurchaseInvoicesFormFivet : PurchaseInvoicesFormBase
{
    /// <summary>
    /// Blank screen for a new invoice. InitializeComponent must run first so the named controls
    /// exist before the base initializer reads them.
    /// </summary>
    public PurchaseInvoicesFormFivet()
    {
        InitializeComponent();
        InitializeNewInvoice();
    }

    /// <summary>
    /// Opens an invoice by id; the base decides from isCreate how to treat it and keeps
    /// indexViewModel as the list behind this screen.
    /// </summary>
    public PurchaseInvoicesFormFivet(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
    {
        InitializeComponent();
        InitializeEdit(id, isCreate, indexViewModel);
    }

    /// <summary>
    /// Starts an invoice from near-finish rows, so items can be reordered from that list.
    /// </summary>
    public PurchaseInvoicesFormFivet(List<ItemNearFinishGridRow> itemNearFinishGridRows)
    {
        InitializeComponent();
        InitializeFromNearFinish(itemNearFinishGridRows);
    }

    /// <summary>
    /// Same control mapping as the other purchase screen. Both XAML files declare identical names,
    /// so the base logic runs unchanged on either.
    /// </summary>
    protected override Control CmbProductNameControl => CmbProductName;
    protected override DataGrid InvoiceItemGridControl => InvoiceItemGrid;
    /// <summary>
    /// The control name ends in "q" in the XAML, and this line must match it exactly.
    /// </summary>
    protected override Control TxtTwoMeasureUnitQuantityControl => txtTwoMeasureUnitQuantityq;
    /// <summary>
    /// The price display is a TextBlock, so the override type is FrameworkElement, not Control.
    /// </summary>
    protected override FrameworkElement TxtPicePriceControl => txtPicePrice;
    protected override Button BtnAddItemControl => btnAddItem;

}
