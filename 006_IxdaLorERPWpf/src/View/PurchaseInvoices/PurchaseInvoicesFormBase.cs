/*
 * Hosts the shared behaviour of the purchase-invoice editing screens, with subclasses supplying
 * the concrete controls through the abstract properties. A subclass calls one of the three
 * Initialize methods, which builds a FormViewModel, makes it the DataContext, subscribes to its
 * events and starts loading when the control's Loaded event fires. Keyboard handlers look up an
 * item by barcode, name or id; when nothing matches they open an item-creation tab and restore
 * focus when it closes. Quantity, price, expense, split, supplier and barcode dialogs open modally
 * against the same `_viewModel`. The view model's CloseFrom event is turned into CloseRequested so
 * the hosting container can close the form.
 */
using MahApps.Metro.Controls;
using System;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using System.Windows.Input;
using System.Windows.Media;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using System.Data;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.View.Item;
using IxdaLor.ERP.Wpf.View.PurchaseExpenses;
using IxdaLor.ERP.Wpf.View.Supplier;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
using System.Collections.Generic;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Abstract because the XAML-backed subclasses own the named controls; this class reaches them
    /// only through the five abstract properties.
    /// </summary>
    public abstract class PurchaseInvoicesFormBase : UserControl, IWindow
    {
        /// <summary>
        /// Replaced on every Initialize call; only used here to show the "select an item" message.
        /// </summary>
        protected ERPServices _services;
        protected ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Item list view model passed to OpenViewHelper when an item-creation tab is opened; set
        /// by the new-invoice and edit initializers.
        /// </summary>
        protected ViewModel.ItemComponent.Item.IndexViewModel _itemIndexViewModel;
        /// <summary>
        /// Created by CreateViewModel in each Initialize method; every handler below assumes it is
        /// already set.
        /// </summary>
        protected ViewModel.PurchaseInvoices.FormViewModel _viewModel;

        /// <summary>
        /// Product search combo that FoucsOnItemTxt returns focus to; a null value makes
        /// FoucsOnItemTxt do nothing.
        /// </summary>
        protected abstract Control CmbProductNameControl { get; }
        /// <summary>
        /// Grid scrolled by OnItemAddToGrid so a newly added row is visible.
        /// </summary>
        protected abstract DataGrid InvoiceItemGridControl { get; }
        /// <summary>
        /// Quantity input that receives focus once a search finds an item.
        /// </summary>
        protected abstract Control TxtTwoMeasureUnitQuantityControl { get; }
        /// <summary>
        /// Price input and add button, focused in that order when the item-creation tab closes, so
        /// keyboard focus ends on the add button.
        /// </summary>
        protected abstract FrameworkElement TxtPicePriceControl { get; }
        protected abstract Button BtnAddItemControl { get; }

        /// <summary>
        /// Raised by FramePopulatedHander, which is subscribed only by the edit path and the
        /// near-finish path.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// PrepareSplit returning false cancels the split. The form is disabled while the modal
        /// dialog is open and re-enabled after ShowDialog returns, whether or not the split was
        /// applied.
        /// </summary>
        protected void BtnSplitDetail_Click(object sender, RoutedEventArgs e)
        {
            if (!_viewModel.PrepareSplit())
            {
                return;
            }
            var splitDetailWindow = new SplitDetailWindow(_viewModel);
            this.IsEnabled = false;

            splitDetailWindow.ShowDialog();

            this.IsEnabled = true;
        }

        /// <summary>
        /// Extension point called once by each Initialize method before DataContext is assigned; an
        /// override can return a derived view model.
        /// </summary>
        protected virtual ViewModel.PurchaseInvoices.FormViewModel CreateViewModel(ViewModel.PurchaseInvoices.IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash)
        {
            return new ViewModel.PurchaseInvoices.FormViewModel(this, indexViewModel, fromIndex, isFromNearFinash);
        }

        /// <summary>
        /// Sets up an empty invoice with fromIndex false and the last flag true.
        /// </summary>
        protected void InitializeNewInvoice()
        {
            _services = new ERPServices();
            _itemIndexViewModel = new ViewModel.ItemComponent.Item.IndexViewModel(this, Helpers.ServiceProviderHelper.ServiceProvider.GetRequiredService<Helpers.ImportJalnolix.Connect>());
            _exportImportExecl = new ExportImportExecl();

            _viewModel = CreateViewModel(new ViewModel.PurchaseInvoices.IndexViewModel(this), false, true);
            DataContext = _viewModel;

            // LoadAsync is started without being awaited, so the Loaded handler returns at once
            // while data keeps loading.
            this.Loaded += async (s, e) =>
            {
                _ = _viewModel.LoadAsync().GetAwaiter();

            };

            // These subscriptions must come after _viewModel is created, because each Initialize
            // method replaces the view model instance.
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnCmbItem_KeyDown += Item_KeyDown;
            _viewModel.OnCmbProduct_KeyDown += Product_KeyDown;
            _viewModel.CreateInvoiceComplete += FoucsOnItemTxt;
            HandelOpenItemsSameBarcodeView();
            // Tries to place the caret in the product box straight away; the Loaded handler does
            // not repeat this.
            FoucsOnItemTxt();
        }
        /// <summary>
        /// Opens an existing purchase by id with fromIndex true. isCreate picks between
        /// GetExtendPurchaseWithDetailsById and GetEditExtendPurchaseWithDetailsById. Only the
        /// non-create branch forwards CloseFrom, so only that mode can ask the host to close.
        /// </summary>
        protected void InitializeEdit(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
        {
            _services = new ERPServices();

            _exportImportExecl = new ExportImportExecl();
            _itemIndexViewModel = new ViewModel.ItemComponent.Item.IndexViewModel(this, Helpers.ServiceProviderHelper.ServiceProvider.GetRequiredService<Helpers.ImportJalnolix.Connect>());
            // Initialize fresh view model
            _viewModel = CreateViewModel(indexViewModel, true, true);
            // Set up data context
            DataContext = _viewModel;

            _viewModel.OnItemAdded += _viewModel_OnItemAdded1;
            _viewModel.OnCmbProduct_KeyDown += Product_KeyDown;
            _viewModel.OnCmbItem_KeyDown += Item_KeyDown;
            _viewModel.CreateInvoiceComplete += FoucsOnItemTxt;
            if (isCreate)
            {

                this.Loaded += async (s, e) =>
                {
                    _ = _viewModel.GetExtendPurchaseWithDetailsById(id).GetAwaiter();
                };
            }
            else
            {
                _viewModel.CloseFrom += FramePopulatedHander;
                this.Loaded += async (s, e) =>
                {

                    _ = _viewModel.GetEditExtendPurchaseWithDetailsById(id).GetAwaiter();
                };
            }
            HandelOpenItemsSameBarcodeView();

            _services = new ERPServices();
            FoucsOnItemTxt();
        }

        /// <summary>
        /// Starts a new invoice prefilled from near-finish stock rows, with both flags false. Item
        /// and product key-down events are not subscribed on this path.
        /// </summary>
        protected void InitializeFromNearFinish(List<ItemNearFinishGridRow> itemNearFinishGridRows)
        {
            _services = new ERPServices();

            _viewModel = CreateViewModel(new ViewModel.PurchaseInvoices.IndexViewModel(this), false, false);

            DataContext = _viewModel;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded2;
            this.Loaded += async (s, e) =>
            {
                // The rows are added in the completion callback, so they are only appended after
                // LoadAsync has finished loading the view model.
                var task = _viewModel.LoadAsync().GetAwaiter();
                task.OnCompleted(() =>
                {
                    _ = _viewModel.AddItemToListFromItemNearFinishGridAsync(itemNearFinishGridRows).GetAwaiter();

                });
            };

            _viewModel.CloseFrom += FramePopulatedHander;
            _viewModel.CreateInvoiceComplete += FoucsOnItemTxt;
            HandelOpenItemsSameBarcodeView();
            FoucsOnItemTxt();
        }
        /// <summary>
        /// Shared by all three initializers, so the same-barcode picker works in every mode.
        /// </summary>
        private void HandelOpenItemsSameBarcodeView()
        {
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;
        }

        /// <summary>
        /// When several items share a scanned barcode, the view model passes the candidates here;
        /// the chosen one is returned through Window_OnSelectItem.
        /// </summary>
        private void _viewModel_OpenItemsSameBarcodeView(object sender, ObservableCollection<Core.Shared.KeyValuePair> e)
        {
            var itemSameBarcodWindow = new ItemsSameBarcodView(e);
            itemSameBarcodWindow.OnSelectItem += Window_OnSelectItem;
            itemSameBarcodWindow.ShowDialog();
        }



        private void Window_OnSelectItem(object sender, Core.Shared.KeyValuePair e)
        {
            _viewModel.SetSelectedItem(e);

        }

        /// <summary>
        /// The three OnItemAdded handlers are identical, one per initializer; each scrolls to the
        /// new row and puts focus back in the product box for the next entry.
        /// </summary>
        private void _viewModel_OnItemAdded(object sender, EventArgs e)
        {
            OnItemAddToGrid();
            FoucsOnItemTxt();
        }
        private void _viewModel_OnItemAdded1(object sender, EventArgs e)
        {

            OnItemAddToGrid();
            FoucsOnItemTxt();
        }
        private void _viewModel_OnItemAdded2(object sender, EventArgs e)
        {
            OnItemAddToGrid();
            FoucsOnItemTxt();
        }
        /// <summary>
        /// Skipped when no row is selected, because ScrollIntoView needs a target item.
        /// </summary>
        private void OnItemAddToGrid()
        {

            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                InvoiceItemGridControl.ScrollIntoView(_viewModel.PurchaseInvoiceSelectedRow);
            }
        }
        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public List<object> GetControles()
        {

            return new List<object>();
        }
        /// <summary>
        /// F1 opens the quantity dialog and F2 opens the price dialog, both only when an invoice
        /// row is selected; F4 saves. Only F1 marks the key as handled. Because the method is async
        /// void, for F4 the base call runs only after the save completes.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {

            if (e.Key == Key.F1 && _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                e.Handled = true;

                var window = new QuantityInvoiceForm(_viewModel);
                window.ShowDialog();
            }
            else if (e.Key == Key.F2 && _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new PriceInvoiceForm(_viewModel);
                window.ShowDialog();
            }
            else if (e.Key == Key.F4)
            {
                await _viewModel.SaveCommand.ExecuteAsync();
            }
            base.OnPreviewKeyDown(e);
        }

        protected void Button_Click(object sender, RoutedEventArgs e)
        {
            var window = new QuantityInvoiceForm(_viewModel);
            window.ShowDialog();
        }
        protected void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var window = new PriceInvoiceForm(_viewModel);
            window.ShowDialog();
        }

        /// <summary>
        /// On Enter, selects the first item whose barcode or name equals the search text ignoring
        /// case, for example "ABC" matches the barcode "abc". If nothing matches, the selection
        /// becomes null.
        /// </summary>
        protected async void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(
                    i => i.Barcodes.Any(nn => nn.ToLower() == _viewModel.ItemSeacrchValue.ToLower())
                         || i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower()
                ).FirstOrDefault();
            }
        }

        protected void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var window = new PurchaseExpenseIndex(_viewModel);
            window.ShowDialog();
        }

        /// <summary>
        /// The focus change is queued at Background priority so that it runs after the combo has
        /// finished handling the current key.
        /// </summary>
        protected void CmbAccount_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key != Key.Return && e.Key != Key.Enter) return;

            this.Dispatcher.BeginInvoke(new System.Action(FoucsOnItemTxt),
                System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Focuses the editable text part of the product combo and selects its text, so the next
        /// scan or typed text replaces it. If that part is not found, focus moves to the next
        /// element instead. Any exception falls back to focusing the combo itself, and a second
        /// failure is ignored.
        /// </summary>
        protected void FoucsOnItemTxt()
        {
            if (CmbProductNameControl == null) return;

            try
            {
                var inner = (CmbProductNameControl.Template?.FindName("PART_EditableTextBox", CmbProductNameControl) as TextBox);
                if (inner != null)
                {
                    inner.Focus();
                    inner.SelectAll();
                }
                else
                {
                    var req = new TraversalRequest(FocusNavigationDirection.Next);
                    req.Wrapped = true;
                    CmbProductNameControl.MoveFocus(req);
                }
            }
            catch
            {
                try { CmbProductNameControl.Focus(); } catch { }
            }
        }

        /// <summary>
        /// Raised by the view model with a flag v. If GetItemByIdAsync finds nothing, an
        /// item-creation tab opens, and if v is true the item is added to the invoice after the tab
        /// closes. If the item is found and v is true, it is added at once.
        /// </summary>
        protected async void Item_KeyDown(bool v)
        {

            if (!await _viewModel.GetItemByIdAsync(v))
            {
                try
                {

                    var itemTab = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                    var uc = itemTab.Content;
                    // The tab header names the item form type, and each form has its
                    // correspondence grid (and, for box and piece forms, its expiry-date grid)
                    // shown here. An unrecognised header leaves the form as it is.
                    if (itemTab.Header == "ClothesBoxForm")
                    {
                        (uc as ClothesBoxForm).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "BoxForm")
                    {
                        (uc as BoxForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as BoxForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "PiceForm")
                    {
                        (uc as PiceForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as PiceForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }

                    // Makes CmbProductName_KeyDown ignore Enter.
                    isProductEnterBlocked = true;
                    // replace: true lets this reuse the "ItemForm" tab key if it is already open.
                    TabHost.OpenThen(
                                               "ItemForm",
                                               uc,
                                               TranslationSource.Instance["AddItemTabTitle"],
                                               onClosed: async () =>
                                               {

                                                   TxtPicePriceControl.Focus();
                                                   Keyboard.Focus(BtnAddItemControl);
                                                   if (v)
                                                   {
                                                       await _viewModel.AddItemToList.ExecuteAsync();
                                                   }
                                               },
                                               replace: true
                    );
                }
                catch (Exception)
                {

                    throw;
                }

            }
            else
            {
                if (v)
                {
                    await _viewModel.AddItemToList.ExecuteAsync();
                }

            }
        }
        /// <summary>
        /// Same flow as Item_KeyDown, but it uses GetProductByIdAsync for the lookup and
        /// AddProductToList to add the result.
        /// </summary>
        protected async void Product_KeyDown(bool v)
        {

            if (!await _viewModel.GetProductByIdAsync(v))
            {
                try
                {

                    var itemTab = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                    var uc = itemTab.Content;
                    if (itemTab.Header == "ClothesBoxForm")
                    {
                        (uc as ClothesBoxForm).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "BoxForm")
                    {
                        (uc as BoxForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as BoxForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "PiceForm")
                    {
                        (uc as PiceForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as PiceForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }

                    isProductEnterBlocked = true;
                    TabHost.OpenThen(
                                                         "ItemForm",
                                                         uc,
                                                         TranslationSource.Instance["AddItemTabTitle"],
                                                         onClosed: async () =>
                                                         {
                                                             TxtPicePriceControl.Focus();
                                                             Keyboard.Focus(BtnAddItemControl);
                                                             if (v)
                                                             {
                                                                 await _viewModel.AddProductToList();
                                                             }
                                                         },
                                                         replace: true
                              );
                }
                catch (Exception)
                {

                    throw;
                }

            }
            else
            {
                if (v)
                {
                    await _viewModel.AddProductToList();
                }

            }
        }
        /// <summary>
        /// Re-entry guard for CmbProductName_KeyDown. Four handlers set it to true; it is cleared
        /// only by that method's tab-close callback and its catch block.
        /// </summary>
        protected bool isProductEnterBlocked = false;
        /// <summary>
        /// Handles Enter in the product combo. It first tries the trimmed search text as a barcode
        /// (" 123 " becomes "123"), then as an item name. If neither matches, it opens an
        /// item-creation tab so the item can be created.
        /// </summary>
        protected async void CmbProductName_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(_viewModel.ItemSeacrchValue))
                return;
            if (isProductEnterBlocked)
                return;
            // CanSearch stays true during the lookups and is set back to false when an item is
            // found or when the creation tab closes.
            _viewModel.CanSearch = true;
            e.Handled = true;

            var found = false;


            _viewModel.ItemBarcode = _viewModel.ItemSeacrchValue.Trim();
            found = await _viewModel.GetItemByBarCodeAsync(true);
            if (found)
            {
                // A barcode match goes straight to quantity entry without trying the name lookup.
                Keyboard.Focus(TxtTwoMeasureUnitQuantityControl);
                _viewModel.CanSearch = false;

                return;
            }
            if (!found)
            {
                found = await _viewModel.GetItemByNameAsync(true);
            }


            if (!found)
            {
                try
                {
                    isProductEnterBlocked = true;
                    // Keeps only the field that the text probably belongs to. All-digit text such
                    // as "6291" is treated as a barcode, so the search text is cleared and
                    // ItemBarcode keeps it. Text such as "milk" keeps the search text and clears
                    // ItemBarcode.
                    if (!string.IsNullOrWhiteSpace(_viewModel.ItemSeacrchValue) && _viewModel.ItemSeacrchValue.Trim().All(char.IsDigit))
                    {
                        _viewModel.ItemSeacrchValue = string.Empty;
                    }
                    else
                    {
                        _viewModel.ItemBarcode = string.Empty;
                    }

                    // Unlike the key-down paths above, this passes false as the last argument.
                    var itemTab = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, false);
                    var uc = itemTab.Content;
                    if (itemTab.Header == "ClothesBoxForm")
                    {
                        (uc as ClothesBoxForm).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "BoxForm")
                    {
                        (uc as BoxForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as BoxForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }
                    else if (itemTab.Header == "PiceForm")
                    {
                        (uc as PiceForm).grdCorespondance.Visibility = Visibility.Visible;
                        (uc as PiceForm).grdExpiryDate.Visibility = Visibility.Visible;
                    }
                    TabHost.OpenThen(
                        "ItemForm",
                        uc,
                        TranslationSource.Instance["AddItemTabTitle"],
                        onClosed: () =>
                        {
                            // Lowering the guard when the tab closes lets the next Enter start a
                            // new search.
                            isProductEnterBlocked = false;
                            TxtPicePriceControl.Focus();
                            Keyboard.Focus(BtnAddItemControl);
                            _viewModel.CanSearch = false;
                        },
                        replace: true
                    );

                }
                catch (Exception)
                {
                    // The guard is lowered before rethrowing, so a failure while opening the tab
                    // does not leave Enter ignored.
                    this.isProductEnterBlocked = false;
                    throw;
                }
            }
            else
            {
                await Task.CompletedTask;

                // Reached only after a name match; focus moves to quantity entry, as it does after
                // a barcode match.
                if (e.Key == Key.Enter)
                {
                    TxtTwoMeasureUnitQuantityControl.Focus();
                    _viewModel.CanSearch = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Barcode-only variant: it uses ItemBarcode as typed, calls GetItemByBarCodeAsync(false),
        /// and has no name fallback. A miss opens the item-creation tab.
        /// </summary>
        protected async void CmbProduct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
                return;
            e.Handled = true;
            bool found = await _viewModel.GetItemByBarCodeAsync(false);
            if (found)
            {
                Keyboard.Focus(TxtTwoMeasureUnitQuantityControl);

            }

            else
            {
                var itemTab = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                var uc = itemTab.Content;
                if (itemTab.Header == "ClothesBoxForm")
                {
                    (uc as ClothesBoxForm).grdCorespondance.Visibility = Visibility.Visible;
                }
                else if (itemTab.Header == "BoxForm")
                {
                    (uc as BoxForm).grdCorespondance.Visibility = Visibility.Visible;
                    (uc as BoxForm).grdExpiryDate.Visibility = Visibility.Visible;
                }
                else if (itemTab.Header == "PiceForm")
                {
                    (uc as PiceForm).grdCorespondance.Visibility = Visibility.Visible;
                    (uc as PiceForm).grdExpiryDate.Visibility = Visibility.Visible;
                }
                this.isProductEnterBlocked = true;
                TabHost.OpenThen(
                    "ItemForm",
                    uc,
                    TranslationSource.Instance["AddItemTabTitle"],
                    onClosed: () =>
                    {

                        TxtPicePriceControl.Focus();
                        Keyboard.Focus(BtnAddItemControl);
                    },
                    replace: true
                );
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Opens a blank item form under the same "ItemForm" key that the search handlers use.
        /// </summary>
        protected void Button_Click_1(object sender, RoutedEventArgs e)
        {

            var item = OpenViewHelper.GetAppropriateItemView();
            TabHost.Open("ItemForm", item.Content, TranslationSource.Instance["AddItemTabTitle"], true);

        }
        protected void Button_RecoveredPurchase(object sender, RoutedEventArgs e)
        {

            OpenViewHelper.OpenAppropriateRecoveredPurchaseView();

        }
        /// <summary>
        /// replace: true keeps a single purchase-invoice list tab open.
        /// </summary>
        protected void Button_PurchaseInvoicesIndex(object sender, RoutedEventArgs e)
        {
            var uc = new PurchaseInvoicesIndex();
            TabHost.Open(
               "PurchaseInvoicesIndex",
               uc,
               TranslationSource.Instance["PurchaseInvoicesListTabTitle"],
               replace: true
            );


        }

        /// <summary>
        /// Loads the background image from the application's pack resources. Any exception while
        /// building the brush returns null, so callers have to handle a missing brush.
        /// </summary>
        protected static ImageBrush GetImageBrush()
        {

            try
            {
                var sweepGradient = new ImageBrush
                {
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(
                     new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)),
                    Opacity = 1,
                };
                return sweepGradient;
            }
            catch (Exception)
            {
                return null;
            }


        }
        /// <summary>
        /// Opens the quick supplier form. A supplier created there is appended to the account list
        /// and selected, and focus returns to the product box after the dialog closes.
        /// </summary>
        protected void Button_Click_4(object sender, RoutedEventArgs e)
        {
            var window = new SupplierShortFormView();
            window.OnSuccessCreate += ShortCreateSupplier_OnSuccessCreate;
            window.ShowDialog();
            FoucsOnItemTxt();
        }

        private void ShortCreateSupplier_OnSuccessCreate(object sender, IxdaLor.ERP.Core.Shared.KeyValuePair e)
        {
            _viewModel.AccountRows.Add(e);
            _viewModel.AcountSelectedRow = e;
        }
        /// <summary>
        /// Passes the view model's close signal on as CloseRequested, with this control as the
        /// sender.
        /// </summary>
        protected void FramePopulatedHander(object sender, EventArgs e)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the row-editing dialog for the selected invoice row. The five handlers that follow
        /// do the same and exist so that different grids in the XAML can bind to them.
        /// </summary>
        protected void InvoiceItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }

        protected void InvoiceItemGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }

        protected void InvoiceItemGrid12_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }


        /// <summary>
        /// Each grid row's button carries its row as DataContext; the item key is taken from that
        /// row.
        /// </summary>
        protected void Button_BarcodeClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var obj = button.DataContext as MeasureUnitWQuntityModelCostom;

            if (obj.Item != null)
            {
                var window = new Customer.BarcodeFormView(obj.Item.Key);
                window.ShowDialog();
            }

        }
        /// <summary>
        /// Shows barcodes for the item on the currently selected invoice row.
        /// </summary>
        protected void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            var window = new Customer.BarcodeFormView(_viewModel.PurchaseInvoiceSelectedRow.Item.Key);
            window.ShowDialog();
        }

        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Passes the whole selected item value rather than its key; if no item is selected, a
        /// message asks the user to pick one.
        /// </summary>
        protected void btnAddItemBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ItemSelectedRow != null)
            {
                var window = new Customer.BarcodeFormView(_viewModel.ItemSelectedRow.Item);
                window.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Messages.SelectItem);
            }
        }
        protected void InvoiceItemGrid_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }

        protected void InvoiceItemGrid1_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }

        protected void InvoiceItemGrid12_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var window = new ChangeInvoiceForm(_viewModel);
                window.ShowDialog();
            }
        }
        /// <summary>
        /// Enter on a closed lookup combo moves focus to the next control, wrapping at the end.
        /// While the drop-down is open, Enter is left to the combo so it can commit the highlighted
        /// entry.
        /// </summary>
        protected void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cb = sender as ComboBox;


            if (e.Key != Key.Enter || cb == null || cb.IsDropDownOpen)
                return;

            e.Handled = true;
            var req = new TraversalRequest(FocusNavigationDirection.Next);
            req.Wrapped = true;
            cb.MoveFocus(req);
        }
    }

}
