/*
 * Hosts the box-item editor as a tab, sets a BoxFormViewModel as DataContext, and each constructor
 * decides how the form loads and what happens after a save. When opened from the item index, it
 * creates a new item or edits one by Id. When opened from a purchase invoice, a first-products
 * form or a sales invoice, it pre-fills barcode and name from that caller and loads empty. When
 * opened from an import, it loads the selected import row. After a successful save, the matching
 * handler passes the new item back to the caller where needed and closes the tab through TabHost.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.FormViewModel;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ClothesItemForm.xaml
    /// </summary>
    public partial class ClothesBoxForm : UserControl, IWindow
    {
        ERPServices _services;
        BoxFormViewModel _viewModel;
        IndexViewModel _indexView;
        private FormImportViewModel _importViewModel;
        Guid _id;
        /// <summary>
        /// Each caller constructor sets at most one of these three caller models, and the others
        /// stay null.
        /// </summary>
        private readonly FormViewModel _formViewModel;
        private readonly FirstFormViewModel _formProductViewModel;
        private readonly SecondFormViewModel _salesFormViewModel;
        /// <summary>
        /// Kept by the caller constructors and read by the save handlers.
        /// </summary>
        private bool _isBarcodeNotName;
        public ClothesBoxForm(Guid Id, IndexViewModel indexView)
        {
            InitializeComponent();
            _indexView = indexView;
            _id = Id;

            // Used by the item index: with Guid.Empty the form creates an item, and with any other
            // Id BoxForm_Loaded loads that item for editing.
            _viewModel = new BoxFormViewModel(this, indexView);
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_Loaded;
        }
        public ClothesBoxForm(Guid Id)
        {
            InitializeComponent();
            _id = Id;

            // Built from the Id alone, with no index model; loading still goes through
            // BoxForm_Loaded, so Guid.Empty means create and any other Id means edit.
            _viewModel = new BoxFormViewModel(this, Id);
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_Loaded;
        }
        public ClothesBoxForm(Guid Id, IndexViewModel indexView, FormViewModel formViewModel, bool isBarcodeNotName)
        {
            InitializeComponent();

            _indexView = indexView;
            _formViewModel = formViewModel;

            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;

            // Pre-fills barcode and name from what the purchase form was searching for and marks
            // the purchase origin. _id is stored, but BoxForm_LoadedEmpty never reads it, so this
            // path only creates.
            _viewModel = new BoxFormViewModel(this, indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.ItemSeacrchValue,
                IsOppenedFromPurchase = true,
            };
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_LoadedEmpty;
        }
        public ClothesBoxForm(Guid Id, IndexViewModel indexView, FirstFormViewModel formViewModel, bool isBarcodeNotName)
        {
            InitializeComponent();

            _indexView = indexView;
            _formProductViewModel = formViewModel;

            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;

            _viewModel = new BoxFormViewModel(this, indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.ItemSeacrchValue,
                IsOppenedFromPurchase = true,
            };
            _services = new ERPServices();
            DataContext = _viewModel;
            // Uses the first-products handler, so the result goes to _formProductViewModel rather
            // than _formViewModel.
            _viewModel.SuccessCreateProduct += _viewModel_SuccessPurchaseFirstCreateProduct;
            Loaded += BoxForm_LoadedEmpty;
        }
        public ClothesBoxForm(FormImportViewModel importViewModel)
        {
            InitializeComponent();
            _importViewModel = importViewModel;

            // No index model is supplied here, so a fresh IndexViewModel is created. The import
            // path listens to SuccessCreateItemInList, not SuccessCreateProduct.
            _viewModel = new BoxFormViewModel(this, new IndexViewModel())
            {
                IsOppenedFromImportPurchase = true,
            };

            _services = new ERPServices();
            DataContext = _viewModel;

            _viewModel.SuccessCreateItemInList += _viewModel_SuccessCreateItemList;
            Loaded += BoxForm_LoadedFromImportRow;
        }

        public ClothesBoxForm(Guid Id, IndexViewModel indexView, SecondFormViewModel formViewModel, bool isBarcodeNotName)
        {
            InitializeComponent();

            _indexView = indexView;
            _salesFormViewModel = formViewModel;

            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;

            _viewModel = new BoxFormViewModel(this, indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.SearchItemName,
                IsOppenedFromPurchase = true,
            };
            _services = new ERPServices();
            DataContext = _viewModel;
            // The sales form takes no item back from here: the saved item closes the tab.
            _viewModel.SuccessCreateProduct += _ => TabHost.CloseHost(this);
            Loaded += BoxForm_LoadedEmpty;
        }

        private async void BoxForm_LoadedEmpty(object sender, RoutedEventArgs e)
        {

            // Focus is set only after loading has finished.
            await _viewModel.LoadAsync();
            SetTextNameFocus();
        }

        private async void BoxForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Here focus is set before the await, so the name box is already focused while the
            // item is still loading.
            SetTextNameFocus();
            if (_id == Guid.Empty)
            {
                await _viewModel.LoadAsync();
            }
            else
            {
                await _viewModel.EditLoadAsync(_id);
            }
        }
        private async void BoxForm_LoadedFromImportRow(object sender, RoutedEventArgs e)
        {
            // Loads from the import list's selected row. _importViewModel is set only by the
            // import constructor, which is also the only one that subscribes this handler.
            await _viewModel.LoadAsync(_importViewModel.ItemListSelectedRow);
            SetTextNameFocus();
        }
        private async void _viewModel_SuccessCreateItem(Guid itemId)
        {
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            TabHost.CloseHost(this);
            if (_isBarcodeNotName)
                _formViewModel.SetCmbItem_KeyDown(true);
            else
                _formViewModel.SetCmbItem_KeyDown(true);

        }

        /// <summary>
        /// Copies buy quantity, expiry date, unit cost and the new item's Id into the purchase
        /// invoice model, closes the tab, then calls SetCmbProduct_KeyDown(true) on that model. The
        /// values are assigned first so they are already in place when that call runs.
        /// </summary>
        private async void _viewModel_SuccessCreateProduct(Guid itemId)
        {
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            TabHost.CloseHost(this);
            if (_isBarcodeNotName)
                _formViewModel.SetCmbProduct_KeyDown(true);
            else
                _formViewModel.SetCmbProduct_KeyDown(true);

        }
        /// <summary>
        /// Runs the same sequence as the purchase handler, but targets the first-products form
        /// model.
        /// </summary>
        private async void _viewModel_SuccessPurchaseFirstCreateProduct(Guid itemId)
        {
            _formProductViewModel.Quantity = _viewModel.BuyQuantity;
            _formProductViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formProductViewModel.Price = _viewModel.UnitCost;
            _formProductViewModel.ItemId = itemId;

            TabHost.CloseHost(this);
            if (_isBarcodeNotName)
                _formProductViewModel.SetCmbProduct_KeyDown(true);
            else
                _formProductViewModel.SetCmbProduct_KeyDown(true);

        }
        /// <summary>
        /// Waits for the import model to remove the saved row before closing the tab.
        /// </summary>
        private async void _viewModel_SuccessCreateItemList(IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel outputModel)
        {
            await _importViewModel.RemoveAfterAdd(outputModel);
            TabHost.CloseHost(this);
        }

        /// <summary>
        /// Satisfies IWindow with an empty list; this form exposes no controls through it.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>() { };
        }
        private void SetTextNameFocus()
        {
            TxtName.Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void TxtName3_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Enter on a combo whose drop-down is closed
        /// moves focus to the next element.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When the drop-down is open, Enter is left to the combo so it can commit its
            // highlighted entry. Other keys, and senders that are not a ComboBox, pass through
            // unchanged.
            if (e.Key != Key.Enter
                || !(sender is ComboBox cb) || cb.IsDropDownOpen)
            {
                return;
            }
            // Marked handled so the Enter press goes no further once focus has moved.
            e.Handled = true;
            // Wrapped lets focus return to the first element when the combo is last in the tab
            // order.
            cb.MoveFocus(new TraversalRequest(
                FocusNavigationDirection.Next)
            { Wrapped = true });
        }
    }
}
