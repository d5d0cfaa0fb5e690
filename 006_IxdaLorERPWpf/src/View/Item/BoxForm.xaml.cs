/*
 * Code-behind for a WPF form that creates or edits an item, opened on its own, from an item index,
 * from a purchase invoice, first-products or sales form, or from a row of an import list. Each
 * constructor builds a BoxFormViewModel, makes it the DataContext, subscribes to the view model's
 * success and barcode events, and picks the Loaded handler that decides how the view model loads.
 * When the view model reports a saved item, the handlers copy quantity, expiry date, unit cost and
 * the new id into the calling form's view model, close the hosting tab and re-run the caller's
 * item or product key-down logic. Enter key handling fills empty barcode boxes with generated
 * barcodes and moves focus between inputs.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.FormViewModel;
using System.Windows.Controls;
using System.Windows.Input;


namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for BoxForm.xaml
    /// </summary>
    public partial class BoxForm : UserControl, IWindow
    {
        private readonly ERPServices _services;
        private readonly BoxFormViewModel _viewModel;
        private readonly IndexViewModel _indexView;
        private readonly FormViewModel _formViewModel;
        private readonly IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.FirstFormViewModel _formProductViewModel;
        private readonly IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SecondFormViewModel _salesFormViewModel;
        /// <summary>
        /// Guid.Empty means a new item: BoxForm_Loaded calls LoadAsync for it and EditLoadAsync for
        /// any other id.
        /// </summary>
        private Guid _id = Guid.Empty;
        private bool _isBarcodeNotName;
        private readonly bool _isOregienOrNot;

        /// <summary>
        /// Set only by the import constructor; BoxForm_LoadedFromImportRow and
        /// _viewModel_SuccessCreateItemList read it.
        /// </summary>
        private FormImportViewModel _importViewModel;
        #region Constructor
        /// <summary>
        /// Opens from an item index, either to create an item (empty id) or to edit the given one.
        /// </summary>
        public BoxForm(Guid Id, IndexViewModel indexView)
        {
            InitializeComponent();
            _indexView = indexView;
            _id = Id;
            _viewModel = new BoxFormViewModel(this, indexView);
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_Loaded;
        }

        public BoxForm(Guid Id)
        {
            InitializeComponent();
            _id = Id;
            // This view model is built from the id, with no index view passed in.
            _viewModel = new BoxFormViewModel(this, Id);
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_Loaded;
        }

        /// <summary>
        /// Opens from a purchase invoice form: the new item starts with the barcode and search text
        /// typed there. IsOppenedFromPurchase is set on the view model. Loaded goes to
        /// BoxForm_LoadedEmpty, so no edit load runs even when Id is not empty.
        /// </summary>
        public BoxForm(Guid Id, IndexViewModel indexView, FormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
        {
            InitializeComponent();
            _indexView = indexView;
            _formViewModel = formViewModel;
            _id = Id;
            _isBarcodeNotName = isBarcodeNotName;
            _viewModel = new BoxFormViewModel(this, indexView)
            {
                FarstBarcode = formViewModel.ItemBarcode,
                Name = formViewModel.ItemSeacrchValue,
                IsOppenedFromPurchase = true
            };
            // The expiry box starts at the current date and time, formatted with the current
            // culture.
            dtudExpiryDate.Text = DateTime.Now.ToString();
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_LoadedEmpty;

        }

        /// <summary>
        /// Same flow as the purchase invoice constructor, but the caller is a first-products form,
        /// which _viewModel_SuccessCreateProduct checks first.
        /// </summary>
        public BoxForm(Guid Id, IndexViewModel indexView, IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.FirstFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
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
                IsOppenedFromPurchase = true
            };
            dtudExpiryDate.Text = DateTime.Now.ToString();
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItem += _viewModel_SuccessCreateItem;
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _viewModel_SuccessCreateProduct;
            Loaded += BoxForm_LoadedEmpty;

        }
        /// <summary>
        /// Opens for one row of an import list with a fresh IndexViewModel. Only
        /// SuccessCreateItemInList is handled here, so this form neither moves focus after barcode
        /// generation nor writes back to a purchase form.
        /// </summary>
        public BoxForm(FormImportViewModel importViewModel)
        {
            InitializeComponent();
            _importViewModel = importViewModel;
            _viewModel = new BoxFormViewModel(this, new IndexViewModel())
            {
                IsOppenedFromImportPurchase = true
            };
            _services = new ERPServices();
            DataContext = _viewModel;
            _viewModel.SuccessCreateItemInList += _viewModel_SuccessCreateItemList;
            Loaded += BoxForm_LoadedFromImportRow;
        }

        /// <summary>
        /// Sales form variant: the barcode and the sales form's item search name seed the new item.
        /// </summary>
        public BoxForm(Guid Id, IndexViewModel indexView, IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SecondFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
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
                IsOppenedFromPurchase = true
            };
            dtudExpiryDate.Text = DateTime.Now.ToString();
            _services = new ERPServices();
            DataContext = _viewModel;
            // The sales form takes no item back from here: the saved item closes the tab.
            _viewModel.SuccessCreateItem += _ => Helpers.Tabs.TabHost.CloseHost(this);
            _viewModel.BarcodeGenerated += ViewModel_BarcodeGenerated;
            _viewModel.SuccessCreateProduct += _ => Helpers.Tabs.TabHost.CloseHost(this);
            Loaded += BoxForm_LoadedEmpty;

        }

        #endregion

        #region Events
        private async void BoxForm_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The big name box is cleared before loading, so text left from an earlier use of this
            // control is not shown.
            TxtNameBigSize.Text = string.Empty;
            SetTextNameFocus();
            if (_id == Guid.Empty)
                await _viewModel.LoadAsync();
            else
                await _viewModel.EditLoadAsync(_id);
        }

        private async void BoxForm_LoadedEmpty(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focus is set after the load finishes, so the name box takes focus once loaded data
            // is in place.
            await _viewModel.LoadAsync();
            SetTextNameFocus();

        }

        private async void BoxForm_LoadedFromImportRow(object sender, System.Windows.RoutedEventArgs e)
        {
            // The import list's selected row, read when the form loads, fills the view model.
            await _viewModel.LoadAsync(_importViewModel.ItemListSelectedRow);
            SetTextNameFocus();

        }

        /// <summary>
        /// Copies purchase quantity, expiry date and unit cost from this form into the purchase
        /// form with the new item id, closes this tab, then calls the purchase form's item key-down
        /// logic so the line is taken up there.
        /// </summary>
        private async void _viewModel_SuccessCreateItem(Guid itemId)
        {
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            Helpers.Tabs.TabHost.CloseHost(this);
            if (_isBarcodeNotName)
                _formViewModel.SetCmbItem_KeyDown(true);
            else
                _formViewModel.SetCmbItem_KeyDown(true);
        }
        /// <summary>
        /// When opened from a first-products form, the values go there and the method returns.
        /// Otherwise they go to the purchase invoice form, whose product key-down logic is called
        /// after the tab closes.
        /// </summary>
        private async void _viewModel_SuccessCreateProduct(Guid itemId)
        {
            if (_formProductViewModel != null)
            {
                _formProductViewModel.Quantity = _viewModel.BuyQuantity;
                _formProductViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
                _formProductViewModel.Price = _viewModel.UnitCost;
                _formProductViewModel.ItemId = itemId;

                Helpers.Tabs.TabHost.CloseHost(this);
                _formProductViewModel.SetCmbProduct_KeyDown(true);
                return;
            }
            _formViewModel.Quantity = _viewModel.BuyQuantity;
            _formViewModel.ExpiryDate = _viewModel.dtudExpiryDate;
            _formViewModel.Price = _viewModel.UnitCost;
            _formViewModel.ItemId = itemId;

            Helpers.Tabs.TabHost.CloseHost(this);
            if (_isBarcodeNotName)
                _formViewModel.SetCmbProduct_KeyDown(true);
            else
                _formViewModel.SetCmbProduct_KeyDown(true);
        }


        private async void _viewModel_SuccessCreateItemList(IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel outputModel)
        {
            // The imported row is removed from the import list once its item is added, and only
            // then does the tab close.
            await _importViewModel.RemoveAfterAdd(outputModel);
            Helpers.Tabs.TabHost.CloseHost(this);
        }


        /// <summary>
        /// Enter in an empty barcode box generates a barcode instead of moving on. In either
        /// first-barcode box the size type is 1; in the second box it is 2. Example: Enter in
        /// TxtSecondBarcode with ScondBarcode blank runs GenerateBarcodeCommand with 2. If the box
        /// already holds a value or the command cannot run, the key goes to base handling.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                int sizeType = 0;
                if ((Equals(e.OriginalSource, TxtFirstBarcode) || Equals(e.OriginalSource, TxtFirstBarcode3)) &&
                    string.IsNullOrWhiteSpace(_viewModel.FarstBarcode))
                {
                    sizeType = 1;
                }
                else if (Equals(e.OriginalSource, TxtSecondBarcode) &&
                    string.IsNullOrWhiteSpace(_viewModel.ScondBarcode))
                {
                    sizeType = 2;
                }

                if (sizeType != 0 && _viewModel.GenerateBarcodeCommand.CanExecute(sizeType))
                {
                    // Marking the event handled keeps Enter from reaching the text box after the
                    // barcode is generated.
                    e.Handled = true;
                    _viewModel.GenerateBarcodeCommand.Execute(sizeType);
                    return;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is not (Key.Enter or Key.Return)) return;
            // The focus move is queued at Background priority, so it runs after the auto-completer
            // has finished handling the same Enter key. Wrapped lets focus go back to the first
            // control after the last.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.AutoCompleter.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void AutoCompleter11_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is not (Key.Enter or Key.Return)) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.AutoCompleter11.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        #endregion

        /// <summary>
        /// Puts focus back in the box that received the generated barcode. Size 2 goes to the
        /// second box if visible. Any other size goes to the first visible of TxtFirstBarcode and
        /// TxtFirstBarcode3.
        /// </summary>
        private void ViewModel_BarcodeGenerated(int sizeType)
        {
            if (sizeType == 2)
            {
                if (TxtSecondBarcode.IsVisible)
                {
                    TxtSecondBarcode.Focus();
                }

                return;
            }

            if (TxtFirstBarcode.IsVisible)
            {
                TxtFirstBarcode.Focus();
                return;
            }

            if (TxtFirstBarcode3.IsVisible)
            {
                TxtFirstBarcode3.Focus();
            }
        }

        /// <summary>
        /// Returns these eleven input controls in a fixed order.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>()
            {
                TxtName,
                TxtBoxesBalaita,
                TxtBoxescontainer20,
                TxtBoxescontainer40,
                TxtItemNumber,
                TxtMinimumQuantity,
                TxtWeightbox,
                TxtFirstPrise,
                TxtSecondPrice,
                TxtSecondQuntity,
                TxtNumberAlarmDays
            };
        }
        /// <summary>
        /// TxtName is focused first, then TxtNameBigSize, so the big box wins when it can take
        /// focus. If it cannot, TxtName keeps focus.
        /// </summary>
        private void SetTextNameFocus()
        {
            TxtName.Focus();
            TxtNameBigSize.Focus();
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter moves to the next control only while the combo's drop-down is closed; with it
        /// open, Enter is left to the combo to pick an entry.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var combo = sender as ComboBox;
            if (e.Key == Key.Enter && combo != null && !combo.IsDropDownOpen)
            {
                e.Handled = true;
                combo.MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
            }
        }
    }
}
