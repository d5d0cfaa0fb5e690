/*
 * Hosts the purchase-invoice import screen as a UserControl bound to a FormImportViewModel, and
 * turns that view model's events into UI actions: scrolling the invoice grid, opening dialogs, and
 * closing the host. Barcode and name entry run the same way. Enter in a combo asks the view model
 * to look the item up. If nothing matches, an item form opens in a tab, and RefocusBarcode is
 * handed over as the follow-up action. F1, F2, double-click and the buttons open modal dialogs
 * that share this same view model, so their edits land directly in the invoice being imported.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Reports;
using IxdaLor.ERP.Wpf.View.PurchaseExpenses;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using Xceed.Wpf.Toolkit;
using EventSetter = System.Windows.EventSetter;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

/// <summary>
/// Interaction logic for PurchaseInvoicesImportForm.xaml
/// </summary>

public partial class PurchaseInvoicesImportForm : UserControl, IWindow
{
    private readonly ERPServices _services;
    private readonly IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel _itemIndexViewModel;
    private readonly FormImportViewModel _viewModel;

    public event EventHandler? CloseRequested;
    public PurchaseInvoicesImportForm()
    {
        InitializeComponent();
        _services = new ERPServices();
        // Passed to the item-view helper when a scanned or typed item cannot be found.
        _itemIndexViewModel = new IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel(this);
        _viewModel = new FormImportViewModel(this, new IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.IndexViewModel(this), false, true);
        DataContext = _viewModel;
        // Loaded can fire each time the control enters the visual tree, so LoadAsync runs on every
        // such entry and not only once.
        Loaded += (s, e) => _viewModel.LoadAsync();
        _viewModel.OnItemAdded += _viewModel_OnItemAdded;
        // Barcode and product key-downs raised by the view model both go through the same lookup
        // path as pressing Enter in CmbProduct.
        _viewModel.OnCmbItem_KeyDown += Product_KeyDown;
        _viewModel.OnCmbProduct_KeyDown += Product_KeyDown;
        _viewModel.CloseFrom += FramePopulatedHander;
        _viewModel.OpenItemListFrom += OpenItemListFromHander;
        // Runs the AfterSaveReplacePurchaseForm dialog whenever the view model raises
        // SaveReplaceItemInList.
        _viewModel.SaveReplaceItemInList += OnSaveReplaceItemInListHander;
    }

    private void _viewModel_OnItemAdded(object? sender, EventArgs e)
    {
        OnItemAddToGrid();
    }

    private void _viewModel_OnItemAdded1(object? sender, EventArgs e)
    {
        OnItemAddToGrid();
    }

    private void _viewModel_OnItemAdded2(object? sender, EventArgs e)
    {
        OnItemAddToGrid();
    }

    /// <summary>
    /// Scrolls to whatever row is selected when an addition is reported; with no selection the grid
    /// does not move.
    /// </summary>
    private void OnItemAddToGrid()
    {
        if (_viewModel.PurchaseInvoiceSelectedRow != null)
            InvoiceItemGrid.ScrollIntoView(_viewModel.PurchaseInvoiceSelectedRow);
    }
    public List<object> GetControles()
    {
        return new List<object> { };
    }
    /// <summary>
    /// Handled at preview level so F1 and F2 work whichever child has focus; both need a selected
    /// invoice row, otherwise the keys pass through unchanged.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.F1 && _viewModel.PurchaseInvoiceSelectedRow != null)
        {
            // Marking F1 handled keeps child controls from also reacting to it.
            e.Handled = true;
            QuantityInvoiceForm quantityInvoiceForm = new QuantityInvoiceForm(_viewModel);
            quantityInvoiceForm.ShowDialog();
        }
        else if (e.Key == Key.F2 && _viewModel.PurchaseInvoiceSelectedRow != null)
        {
            PriceInvoiceForm priceInvoiceForm = new PriceInvoiceForm(_viewModel);
            priceInvoiceForm.ShowDialog();
        }

        // Runs for every key, including the intercepted ones, so base handling still takes place.
        base.OnPreviewKeyDown(e);
    }



    private void Button_Click(object sender, RoutedEventArgs e)
    {
        QuantityInvoiceForm quantityInvoiceForm = new QuantityInvoiceForm(_viewModel);
        quantityInvoiceForm.ShowDialog();
    }
    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        PriceInvoiceForm priceInvoiceForm = new PriceInvoiceForm(_viewModel);
        priceInvoiceForm.ShowDialog();
    }

    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
        PurchaseExpenseIndex purchaseExpenseIndex = new PurchaseExpenseIndex(_viewModel);
        purchaseExpenseIndex.ShowDialog();
    }

    /// <summary>
    /// Async void because it is used as an event target. When the barcode lookup fails, an item
    /// view is built in barcode mode and opened in a tab. When the lookup succeeds, focus returns
    /// at once.
    /// </summary>
    private async void Product_KeyDown(bool focesCreate)
    {
        if (!await _viewModel.GetItemByBarCodeAsync(false))
        {
            var itemView = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, isBarcodeNotName: true);
            TabHost.OpenThen("ItemForm", itemView.Content, TranslationSource.Instance["AddItemTitle"], RefocusBarcode);
        }
        else
        {
            RefocusBarcode();
        }
    }

    /// <summary>
    /// A blank barcode leaves focus where it is. SelectAll before Focus means the next scan
    /// overwrites the old text instead of appending to it.
    /// </summary>
    private void RefocusBarcode()
    {
        if (string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
            return;

        if (_viewModel.CmbBarcodeVisibility)
        {
            CmbProduct.SelectAll();
            CmbProduct.Focus();
        }
    }

    private void OpenItemListFromHander(object sender, EventArgs e)
    {
        ItemListInPurchaseForm itemListInPurchaseForm = new ItemListInPurchaseForm(_viewModel);
        itemListInPurchaseForm.ShowDialog();
    }

    /// <summary>
    /// Enter with a blank barcode falls through unhandled. Otherwise it is consumed so the combo
    /// does no default Enter handling.
    /// </summary>
    private void CmbProduct_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
        {
            e.Handled = true;
            Product_KeyDown(false);
        }
    }


    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        var itemView = OpenViewHelper.GetAppropriateItemView();
        TabHost.Open("ItemForm", itemView.Content, TranslationSource.Instance["AddItemTitle"]);
    }
    /// <summary>
    /// Builds a brush from the application's pack resource; any exception while building it yields
    /// null, which means no background image.
    /// </summary>
    private static ImageBrush? GetImageBrush()
    {
        try
        {
            // Load image from WPF application resources folder
            var brush = new ImageBrush
            {
                ImageSource = new BitmapImage(
                    new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)),
                Opacity = 1.0
            };

            return brush;
        }
        catch (Exception ex)
        {
            // Return null = no image background
            return null;
        }
    }

    private void Button_Click_4(object sender, RoutedEventArgs e)
    {
        TabHost.Open("SupplierIndex", new View.Supplier.SupplierIndex(), TranslationSource.Instance["AddSupplierTitle"], false);
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }

    private void Button_Click_5(object sender, RoutedEventArgs e)
    {


    }

    /// <summary>
    /// Relays the view model's close request to CloseRequested, which a hosting window can
    /// subscribe to in order to close itself.
    /// </summary>
    private void FramePopulatedHander(object sender, EventArgs e)
    {
        CloseRequested?.Invoke(this, System.EventArgs.Empty);
    }

    private void OnSaveReplaceItemInListHander()
    {
        AfterSaveReplacePurchaseForm afterSaveReplacePurchaseForm = new AfterSaveReplacePurchaseForm(_viewModel);
        afterSaveReplacePurchaseForm.ShowDialog();
    }

    /// <summary>
    /// The name-search counterpart of CmbProduct_KeyDown; it only acts when the search text is
    /// non-blank.
    /// </summary>
    private async void CmbProductName_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.ItemSeacrchValue))
        {
            e.Handled = true;
            await Product_NameKeyDown(); // Await the asynchronous method
        }
    }

    /// <summary>
    /// With a row already selected, the filter is skipped and focus goes straight back. A failed
    /// filter opens the item form in name mode and returns early, so refocusing happens only
    /// through the tab's follow-up action.
    /// </summary>
    private async Task Product_NameKeyDown()
    {
        if (_viewModel.ItemSelectedRow == null)
        {
            if (!await _viewModel.FilterItemAsync())
            {
                var itemView = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, isBarcodeNotName: false);
                TabHost.OpenThen("ItemForm", itemView.Content, TranslationSource.Instance["AddItemTitle"], RefocusBarcode);
                return;
            }
        }
        RefocusBarcode();
    }

    /// <summary>
    /// The change dialog edits the selected line through the shared view model; a double-click with
    /// no selection does nothing.
    /// </summary>
    private void InvoiceItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_viewModel.PurchaseInvoiceSelectedRow != null)
        {
            ChangeInvoiceImportForm changeInvoiceForm = new ChangeInvoiceImportForm(_viewModel);
            changeInvoiceForm.ShowDialog();
        }
    }
}
