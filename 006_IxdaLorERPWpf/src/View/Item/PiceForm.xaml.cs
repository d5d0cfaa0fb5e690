/*
 * Hosts the item entry form in a tab and connects its PiceFormViewModel to whichever screen opened
 * it: the item index, a purchase invoice, the FirstFormViewModel or SecondFormViewModel forms, or
 * an import list. Each constructor binds the view model as DataContext, seeds it from the opener
 * where there is one, and picks a Loaded handler that loads a blank, edit or import-row form. When
 * the view model raises a success event, the handlers copy quantity, expiry date, unit cost and
 * the new id back to the opener, or remove the import row, and then close the tab. Keyboard
 * handlers make Enter generate barcodes in empty barcode boxes and move focus through lookups.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
    public partial class PiceForm : UserControl, IWindow
    {
        private readonly ERPServices _services;
        private readonly PiceFormViewModel _viewModel;
        /// <summary>
        /// Set only by the constructors that take an IndexViewModel, so it stays null for the
        /// id-only and import constructors.
        /// </summary>
        private readonly IndexViewModel? _indexView;
        /// <summary>
        /// Only one of these opener view models is set by any constructor; the success handlers
        /// write results back to it.
        /// </summary>
        private readonly FormViewModel? _formViewModel;
        private readonly FirstFormViewModel? _formProductViewModel;
        private readonly SecondFormViewModel? _salesFormViewModel;
        /// <summary>
        /// Guid.Empty makes PiceForm_Loaded start a new item; any other value loads that item for
        /// editing.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// Stored from the opener by the purchase and sales constructors.
        /// </summary>
        private bool _isBarcodeNotName;
        private readonly bool _isOregienOrNot;
        /// <summary>
        /// Set only by the import constructor; PiceForm_LoadedFromImportRow reads its selected row.
        /// </summary>
        private FormImportViewModel? _importViewModel;

        #region *** Ctor ***
        /// <summary>
        /// Opened from the item index; PiceForm_Loaded later picks create or edit from the id.
        /// </summary>
        public PiceForm(Guid Id, IndexViewModel indexView)
        {
            InitializeComponent();
            _indexView = indexView;

            _id = Id;
             
            _viewModel = new PiceFormViewModel(this , indexView);

            _services = new ERPServices();

            DataContext = _viewModel;

            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += PiceForm_Loaded;
        }
        /// <summary>
        /// The view model receives the id directly instead of an index view model.
        /// </summary>
        public PiceForm(Guid Id)
        {
            InitializeComponent();

            _id = Id;

            _viewModel = new PiceFormViewModel(this , Id);

            _services = new ERPServices();

            DataContext = _viewModel;

            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += PiceForm_Loaded;
        }
        /// <summary>
        /// Opened from a purchase invoice; the barcode and search text already typed there become
        /// the new item's first barcode and name.
        /// </summary>
        public PiceForm(Guid Id , IndexViewModel indexView, FormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
        {
            InitializeComponent();
            _indexView = indexView;
            _formViewModel = formViewModel;
            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;
            _viewModel = new PiceFormViewModel(this , indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.ItemSeacrchValue,
                IsOppenedFromPurchase = true
            };

            // The expiry box starts at the current local date and time, formatted by
            // DateTime.ToString for the current culture.
            dtudExpiryDate.Text = DateTime.Now.ToString();

            _services = new ERPServices();

            DataContext = _viewModel;

            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += PiceForm_LoadedEmpty;
        }
        /// <summary>
        /// Same flow as the purchase constructor, but the results go back to a FirstFormViewModel
        /// through _viewModel_SuccessCreateProduct.
        /// </summary>
        public PiceForm(Guid Id , IndexViewModel indexView, FirstFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
        {
            InitializeComponent();
            _indexView = indexView;
            _formProductViewModel = formViewModel;
            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;
            _viewModel = new PiceFormViewModel(this , indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.ItemSeacrchValue,
                IsOppenedFromPurchase = true

            };

            dtudExpiryDate.Text = DateTime.Now.ToString();

            _services = new ERPServices();

            DataContext = _viewModel;

            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += PiceForm_LoadedEmpty;
        }
        /// <summary>
        /// Opened from an import list with no id; a fresh IndexViewModel stands in for the index.
        /// BarcodeGenerated is not subscribed here, so generating a barcode does not move focus.
        /// </summary>
        public PiceForm(FormImportViewModel importViewModel)
        {
            InitializeComponent();
            _importViewModel = importViewModel;
            _viewModel = new PiceFormViewModel(this , new IndexViewModel() )
            {
                IsOppenedFromImportPurchase = true
            };
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItemInList += _viewModel_SuccessCreateItemList;
            Loaded += PiceForm_LoadedFromImportRow;
        }
        /// <summary>
        /// The sales form seeds the name from its SearchItemName rather than ItemSeacrchValue.
        /// </summary>
        public PiceForm(Guid Id, IndexViewModel indexView, SecondFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
        {
            InitializeComponent();
            _indexView = indexView;
            _salesFormViewModel = formViewModel;
            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;
            _viewModel = new PiceFormViewModel(this, indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.SearchItemName,
                IsOppenedFromPurchase = true

            };

            dtudExpiryDate.Text = DateTime.Now.ToString();

            _services = new ERPServices();

            DataContext = _viewModel;

            // The sales form takes no item back from here: the saved item closes the tab.
            _viewModel.SuccessCreateItem += _ => TabHost.CloseHost(this);
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _ => TabHost.CloseHost(this);
            Loaded += PiceForm_LoadedEmpty;
        }
        #endregion
        #region *** Event handlers  ***

        /// <summary>
        /// Clears the name box and focuses it before the load awaits, so typing can start right
        /// away.
        /// </summary>
        private async void PiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            TxtName3.Text = string.Empty;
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
        /// <summary>
        /// Always loads a blank form; the barcode and name set in the constructor's initializer
        /// come from the opener.
        /// </summary>
        private async void PiceForm_LoadedEmpty(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            SetTextNameFocus();
        }
        private async void PiceForm_LoadedFromImportRow(object sender, RoutedEventArgs e)
        {
            // Fills the form from the import row selected when the load runs.
            await _viewModel.LoadAsync(_importViewModel.ItemListSelectedRow);
            SetTextNameFocus();
        }
        /// <summary>
        /// Copies the entered quantity, expiry date and unit cost with the new item id into the
        /// purchase form. The tab is closed before SetCmbItem_KeyDown(true) runs on the invoice
        /// form.
        /// </summary>
        private async void _viewModel_SuccessCreateItem(Guid itemId)
        {
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            TabHost.CloseHost(this);
            
            if(_isBarcodeNotName)
            {
                 _formViewModel.SetCmbItem_KeyDown(true);
            }
            else
            {
                 _formViewModel.SetCmbItem_KeyDown(true);
            }
        }
        /// <summary>
        /// A FirstFormViewModel opener takes priority and returns early; otherwise the purchase
        /// invoice form receives the values.
        /// </summary>
        private async void _viewModel_SuccessCreateProduct(Guid itemId)
        {
            if (_formProductViewModel != null)
            {
                _formProductViewModel.Quantity = _viewModel.BuyQuantity;
                _formProductViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
                _formProductViewModel.Price = _viewModel.UnitCost;
                _formProductViewModel.ItemId = itemId;

                TabHost.CloseHost(this);
                _formProductViewModel.SetCmbProduct_KeyDown(true);
                return;
            }
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            TabHost.CloseHost(this);

            if (_isBarcodeNotName)
            {
                _formViewModel.SetCmbProduct_KeyDown(true);
            }
            else
            {
                _formViewModel.SetCmbProduct_KeyDown(true);
            }
        }


        private async void _viewModel_SuccessCreateItemList(Core.Models.ItemComponent.Item.OutputModel outputModel)
        {
            // The created row is removed from the import list before the tab closes.
            await _importViewModel.RemoveAfterAdd(outputModel);
            TabHost.CloseHost(this);
        }
         
        /// <summary>
        /// Enter inside an empty barcode box generates a barcode instead of moving on. For example,
        /// Enter in TxtSecondBarcode while ScondBarcode is blank sets sizeType to 2; if the command
        /// can run, the key is marked handled and generation starts. Every other key, and Enter
        /// elsewhere, goes to the base handler.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                int sizeType = 0;

                if (Equals(e.OriginalSource, TxtFirstBarcode3) && string.IsNullOrWhiteSpace(_viewModel.FarstBarcode))
                {
                    sizeType = 1;
                }
                else if (Equals(e.OriginalSource, TxtSecondBarcode) && string.IsNullOrWhiteSpace(_viewModel.ScondBarcode))
                {
                    sizeType = 2;
                }

                if (sizeType != 0 && _viewModel.GenerateBarcodeCommand.CanExecute(sizeType))
                {
                    e.Handled = true;
                    _viewModel.GenerateBarcodeCommand.Execute(sizeType);
                    return;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void ThirdCategoryAutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return) return;
            // Queued at Background priority so the autocompleter finishes its own Enter handling
            // first; focus then moves to the next control, wrapping past the last one.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                tRequest.Wrapped = true;
                ThirdCategoryAutoCompleter.MoveFocus(tRequest);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void AutoCompleter11_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                tRequest.Wrapped = true;
                AutoCompleter11.MoveFocus(tRequest);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Returns focus to the box that received the generated barcode: 2 means the second
        /// barcode, any other value the first. Hidden boxes are skipped.
        /// </summary>
        private void ViewModel_BarcodeGenerated(int sizeType)
        {
            if (sizeType == 2)
            {
                if (TxtSecondBarcode.IsVisible)
                    TxtSecondBarcode.Focus();
            }
            else
            {
                if (TxtFirstBarcode3.IsVisible)
                    TxtFirstBarcode3.Focus();
            }
        }
        #endregion
     
        #region *** Common Methods  ***
        /// <summary>
        /// Returns these eight input controls to the IWindow caller.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>()
            {
                TxtBoxesBalaita ,TxtBoxescontainer20 , TxtBoxescontainer40 , TxtItemNumber ,
                TxtMinimumQuantity, TxtWeightbox ,TxtSecondQuntity ,TxtNumberAlarmDays ,
            };
        }

        private void SetTextNameFocus()
        {
            TxtName3.Focus();
        } 
        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void TxtName3_KeyUp(object sender, KeyEventArgs e)
        {
         
        }
         
        /// <summary>
        /// Enter with a closed dropdown moves focus to the next control, wrapping at the end; with
        /// the dropdown open, Enter is left to the combo box.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cmb = sender as System.Windows.Controls.ComboBox;

            // Enter فقط + مش والقائمة مفتوحة
            if (e.Key != Key.Enter || cmb == null || cmb.IsDropDownOpen)
                return;

            e.Handled = true;

            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            tRequest.Wrapped = true;
            cmb.MoveFocus(tRequest);
        }

    }
}
