/*
 * Code-behind for a purchase-invoice entry screen that binds to a FirstFormViewModel and turns its
 * events into dialogs, focus moves and grid scrolling. The constructor creates the view model,
 * makes it the DataContext and subscribes to its events for added items, item and product key
 * lookups, finished invoices and the same-barcode and colour/size pickers, whose choices flow back
 * through SetSelectedItem. Enter in the code or name box looks the entry up through the view
 * model. When nothing is found, a maximized add-item window built by OpenViewHelper opens, and
 * focus then moves to the price box and the add button. F1, F2, F4 and F9 open the quantity and
 * price editors, save, or switch the search mode.
 */
using Microsoft.Win32;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Controls.DateInput;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.View.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.View.Supplier;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using DotNetKit.Windows.Controls;
using System.Windows.Controls.Primitives;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using System.Windows.Media;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using System.Collections.ObjectModel;
using ComboBox = System.Windows.Controls.ComboBox;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    public partial class FirstPurchaseInvoicesForm : UserControl, IWindow
    {
        /// <summary>
        /// Used in this class only to show the select-item message when no item row is chosen.
        /// </summary>
        private readonly ERPServices _services;
        private readonly ExportImportExecl _exportImportExecl;
        /// <summary>
        /// Passed to OpenViewHelper each time an add-item window is built from this screen.
        /// </summary>
        private readonly IndexViewModel _itemIndexViewModel;
        /// <summary>
        /// Created once in the constructor; the handlers below read and drive it.
        /// </summary>
        private readonly FirstFormViewModel _viewModel;
        bool flag = false;

        /// <summary>
        /// The view model is created before the event subscriptions and the first focus call,
        /// because all of them dereference it.
        /// </summary>
        public FirstPurchaseInvoicesForm()
        {
            InitializeComponent();
            _services = new ERPServices();
            _itemIndexViewModel = new IndexViewModel(this);
            _exportImportExecl = new ExportImportExecl();
            _viewModel = new FirstFormViewModel(this);
            DataContext = _viewModel;
           
            // The autocomplete callback copies the typed text into ItemSeacrchValue, which the
            // Enter handlers later test for blank or match against item rows.
            CmbProductName.Setting = new IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting(s =>
            {
                _viewModel.ItemSeacrchValue = s;
            });
            // LoadAsync runs on Loaded rather than in the constructor, so data loading starts only
            // once the control is placed in a visual tree.
            Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
            };
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnCmbItem_KeyDown += Item_KeyDown;
            _viewModel.OnCmbProduct_KeyDown += Product_KeyDown;
            // After an invoice is created, focus returns to the search box so the next entry can
            // be typed straight away.
            _viewModel.CreateInvoiceComplete += FoucsOnItemTxt;

            HandelOpenItemsSameBarcodeView();
            HandelOpenProductColorSizeView();
            // Picks the code box or the name box, whichever matches the current
            // SelectedProductSearch.
            FoucsOnItemTxt();
        }

        private void HandelOpenItemsSameBarcodeView()
        {
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;
        }

        private void HandelOpenProductColorSizeView()
        {
            _viewModel.OpenProductColorSizeView += _viewModel_OpenOpenProductColorSizeView;
        }

        /// <summary>
        /// Opens the colour/size/quantity picker modally for the given product; the pick comes back
        /// through Window_OnSelectItem, and any exception is shown as its message with the inner
        /// exception appended.
        /// </summary>
        private void _viewModel_OpenOpenProductColorSizeView(object? sender, Core.Models.ItemComponent.Products.ProductInfoModel productInfoModel)
        {
            var changeForm = new View.PurchaseInvoices.ChooseColorSizeQuantity(_viewModel, productInfoModel);
            try
            {
                changeForm.Title = TranslationSource.Instance["ChooseColorSizeQuantityTitle"];
                changeForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                changeForm.Background = Helpers.Background.BackgroundHelper.GetImageBrush();
                changeForm.OnSelectItem += Window_OnSelectItem;
                changeForm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Shows the items sharing one barcode so the user can choose one; the choice goes to the
        /// view model through Window_OnSelectItem.
        /// </summary>
        private void _viewModel_OpenItemsSameBarcodeView(object sender, ObservableCollection<KeyValuePair> e)
        {
            var itemsSameBarcodView = new ItemsSameBarcodView(e);
            itemsSameBarcodView.OnSelectItem += Window_OnSelectItem;
            itemsSameBarcodView.ShowDialog();
        }

        /// <summary>
        /// Shared by both picker dialogs; the chosen key/value pair is handed to the view model as
        /// the selected item.
        /// </summary>
        private void Window_OnSelectItem(object? sender, KeyValuePair e)
        {
            _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// When the view model reports an added item, the grid scrolls to the selected row and the
        /// search box gets focus again.
        /// </summary>
        private void _viewModel_OnItemAdded(object? sender, EventArgs e)
        {
            OnItemAddToGrid();
            FoucsOnItemTxt();

        }
        private void _viewModel_OnItemAdded1(object? sender, EventArgs e)
        {
            OnItemAddToGrid();
            FoucsOnItemTxt();
        }
        private void _viewModel_OnItemAdded2(object? sender, EventArgs e)
        {
            OnItemAddToGrid();
            FoucsOnItemTxt();
        }

        /// <summary>
        /// Does nothing when no row is selected, so a null selection never reaches ScrollIntoView.
        /// </summary>
        private void OnItemAddToGrid()
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                InvoiceItemGrid.ScrollIntoView(_viewModel.PurchaseInvoiceSelectedRow);
            }
        }
        /// <summary>
        /// Returns a new, empty list on every call.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>();

        }

        /// <summary>
        /// Runs in the tunnelling phase, so these keys are seen before any child control. Only F1
        /// marks the event handled; F2, F4 and F9 still reach the focused control. F1 and F2 do
        /// nothing when no invoice row is selected.
        /// </summary>
        protected async override void OnPreviewKeyDown(KeyEventArgs e)
        {

            if (e.Key == Key.F1 && _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                e.Handled = true;
                var changeForm = new View.PurchaseInvoices.QuantityInvoiceForm(_viewModel);
                changeForm.ShowDialog();
            }
            else if (e.Key == Key.F2 && _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var changeForm = new View.PurchaseInvoices.PriceInvoiceForm(_viewModel);
                changeForm.ShowDialog();
            }

            else if (e.Key == Key.F4)
            {
                // F4 saves the invoice through the view model's async save command.
                await _viewModel.SaveCommand.ExecuteAsync();
            }
            else if (e.Key == Key.F9)
            {
                // F9 toggles the search mode: ByCode becomes ByName, and any other value becomes
                // ByCode.
                if (_viewModel.SelectedProductSearch == ProductSearch.ByCode)
                {
                    _viewModel.SelectedProductSearch = ProductSearch.ByName;
                }
                else
                {
                    _viewModel.SelectedProductSearch = ProductSearch.ByCode;
                }
            }
            base.OnPreviewKeyDown(e);
        }
        /// <summary>
        /// Opens the quantity editor directly; unlike F1, it does not check for a selected invoice
        /// row.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var changeForm = new View.PurchaseInvoices.QuantityInvoiceForm(_viewModel);
            changeForm.ShowDialog();

        }

        /// <summary>
        /// Opens the price editor directly; unlike F2, it does not check for a selected invoice
        /// row.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var changeForm = new View.PurchaseInvoices.PriceInvoiceForm(_viewModel);
            changeForm.ShowDialog();

        }

        /// <summary>
        /// On Enter, selects the first item row whose barcode or item value equals the search text
        /// ignoring case, e.g. "ABC12" matches barcode "abc12"; with no match the selection becomes
        /// null.
        /// </summary>
        private async void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Barcodes.Any(nn => nn.ToLower() == _viewModel.ItemSeacrchValue.ToLower()) || i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower()).FirstOrDefault();

            }

        }

        /// <summary>
        /// In name mode the combo's editable text box is fetched from its template by the part
        /// name, so this relies on the template having been applied and holding a TextBox with that
        /// name.
        /// </summary>
        private void FoucsOnItemTxt()
        {
            if (_viewModel.SelectedProductSearch == ProductSearch.ByCode)
            {
                CmbProduct.Focus();
                CmbProduct.SelectAll();
            }
            else
            {
                TextBox txtBox = (TextBox)CmbProductName.Template.FindName("PART_EditableTextBox", CmbProductName);
                txtBox.Focus();
                txtBox.SelectAll();
            }
        }

        /// <summary>
        /// Raised by the view model with a flag. When GetItemByIdAsync returns false, an add-item
        /// window is shown first. Then, if the flag is true, AddItemToList runs whether or not the
        /// lookup succeeded.
        /// </summary>
        private async void Item_KeyDown(bool v)
        {
            bool check = await _viewModel.GetItemByIdAsync(v);
            if (!check)
            {
                try
                {
                    // Asks for the add-item view with an empty id; the helper's result supplies
                    // both the content and the header used below.
                    ActionTabItem actionTabItem = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                    Window window = new Window
                    {
                        Title = TranslationSource.Instance["AddItemTitle"],
                        Content = actionTabItem.Content,
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        WindowState = WindowState.Maximized,
                    };
                    // The header decides the cast: "ClothesBoxForm" gets its correspondence grid
                    // shown, and any other header is treated as a BoxForm with both the
                    // correspondence and expiry-date grids shown. Content of another type throws
                    // InvalidCastException, which the catch rethrows.
                    if (actionTabItem.Header == "ClothesBoxForm")
                    {
                        ((ClothesBoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((BoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                        ((BoxForm)window.Content).grdExpiryDate.Visibility = Visibility.Visible;
                    }

                    flag = true;
                    // ShowDialog blocks until the add-item window closes, so the focus moves below
                    // apply after the user returns.
                    window.ShowDialog();

                    // Focus goes to the price box and then keyboard focus to the add button, so
                    // the button holds keyboard focus afterwards.
                    txtPicePrice.Focus();
                    Keyboard.Focus(btnAddItem);
                }
                catch (Exception ex)
                {

                    // The exception is rethrown unchanged; in this async void method it is not
                    // returned to any caller.
                    throw;
                }


            }

            if (v)
            {

                await _viewModel.AddItemToList.ExecuteAsync();

            }
        }

        /// <summary>
        /// Same flow as Item_KeyDown, but the lookup uses GetProductByIdAsync and a true flag adds
        /// the entry through AddProductToList.
        /// </summary>
        private async void Product_KeyDown(bool v)
        {
            bool check = await _viewModel.GetProductByIdAsync(v);
            if (!check)
            {
                try
                {
                    ActionTabItem actionTabItem = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                    Window window = new Window
                    {
                        Title = TranslationSource.Instance["AddItemTitle"],
                        Content = actionTabItem.Content,
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        WindowState = WindowState.Maximized,
                    };
                    if (actionTabItem.Header == "ClothesBoxForm")
                    {
                        ((ClothesBoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((BoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                        ((BoxForm)window.Content).grdExpiryDate.Visibility = Visibility.Visible;
                    }

                    flag = true;
                    window.ShowDialog();

                    txtPicePrice.Focus();
                    Keyboard.Focus(btnAddItem);
                }
                catch (Exception ex)
                {

                    throw;
                }


            }

            if (v)
            {

                await _viewModel.AddProductToList();

            }
        }

        /// <summary>
        /// Acts only on Enter with non-blank search text. An existing item selection counts as
        /// found; otherwise AddNewItemAfterEnterAsync is tried. Only when both fail does the
        /// add-item window open, this time with false as the helper's last argument.
        /// </summary>
        private async void CmbProductName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(_viewModel.ItemSeacrchValue)) return;

            e.Handled = true;
            // Because of the short-circuit, AddNewItemAfterEnterAsync is never called while an
            // item row is already selected.
            bool check = _viewModel.ItemSelectedRow != null;
            if (!check)
                check = await _viewModel.AddNewItemAfterEnterAsync(true);
            if (!check)
            {
                try
                {
                    ActionTabItem actionTabItem = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, false);
                    Window window = new Window
                    {
                        Title = TranslationSource.Instance["AddItemTitle"],
                        Content = actionTabItem.Content,
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        WindowState = WindowState.Maximized,
                    };
                    if (actionTabItem.Header == "ClothesBoxForm")
                    {
                        ((ClothesBoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((BoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                        ((BoxForm)window.Content).grdExpiryDate.Visibility = Visibility.Visible;
                    }

                    flag = true;
                    window.ShowDialog();
                    await Task.CompletedTask;
                    txtPicePrice.Focus();
                    Keyboard.Focus(btnAddItem);
                }
                catch (Exception ex)
                {

                    throw;
                }


            }
            else
            {
                await Task.CompletedTask;
                if (e.Key == Key.Enter)
                {
                    // On success the cursor jumps to the quantity box so the user can type the
                    // amount next.
                    txtTwoMeasureUnitQuantityq.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Acts only on Enter with a non-blank barcode. A successful barcode lookup moves keyboard
        /// focus to the quantity box and returns; a failed one opens the add-item window with the
        /// same header-based setup as the other handlers.
        /// </summary>
        private async void CmbProduct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(_viewModel.ItemBarcode)) return;
            e.Handled = true;
            bool isSuccess = await _viewModel.GetProductByBarCodeAsync(false);
            if (isSuccess)
            {
                Keyboard.Focus(txtTwoMeasureUnitQuantityq);

                return;
            }

            try
            {
                ActionTabItem actionTabItem = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, _itemIndexViewModel, _viewModel, true);
                Window window = new Window
                {
                    Title = TranslationSource.Instance["AddItemTitle"],
                    Content = actionTabItem.Content,
                    Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    WindowState = WindowState.Maximized,
                };
                if (actionTabItem.Header == "ClothesBoxForm")
                {
                    ((ClothesBoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                }
                else
                {
                    ((BoxForm)window.Content).grdCorespondance.Visibility = Visibility.Visible;
                    ((BoxForm)window.Content).grdExpiryDate.Visibility = Visibility.Visible;
                }

                flag = true;
                window.ShowDialog();
                await Task.CompletedTask;
                txtPicePrice.Focus();
                Keyboard.Focus(btnAddItem);
            }
            catch (Exception ex)
            {

                throw;
            }

            await Task.CompletedTask;

        }

        /// <summary>
        /// Opens the default item view from the parameterless helper overload. Width 1100 only sets
        /// the restored size, since the window opens maximized, and no grids are made visible here.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            ActionTabItem actionTabItem = OpenViewHelper.GetAppropriateItemView();
            Window window = new Window
            {
                Title = TranslationSource.Instance["AddItemTitle"],
                Content = actionTabItem.Content,
                Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 1100,
                WindowState = WindowState.Maximized,
            };
            window.ShowDialog();

        }
        /// <summary>
        /// Loads the background image from the application's pack resources; any failure returns
        /// null, so callers assign a null Background instead of getting an exception.
        /// </summary>
        private static ImageBrush GetImageBrush()
        {
            try
            {
                var bgimage = new BitmapImage(new Uri("pack://application:,,,/Image/background.png"));

                ImageBrush brush = new ImageBrush(bgimage);
                brush.Opacity = 1;
                return brush;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region Buttons
        /// <summary>
        /// Opens the short supplier form modally. A created supplier is added and selected through
        /// ShortCreateSupplier_OnSuccessCreate, and focus returns to the search box after the form
        /// closes.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            View.Supplier.SupplierShortFormView _FormView = new SupplierShortFormView();
            _FormView.OnSuccessCreate += ShortCreateSupplier_OnSuccessCreate;
            _FormView.ShowDialog();
            FoucsOnItemTxt();
        }

        /// <summary>
        /// Adds the new supplier to the account list before selecting it, so the selected value is
        /// already one of the list's entries.
        /// </summary>
        private void ShortCreateSupplier_OnSuccessCreate(object? sender, KeyValuePair e)
        {
            _viewModel.AccountRows.Add(e);
            _viewModel.AcountSelectedRow = e;
        }
        #endregion
        /// <summary>
        /// Double-clicking an invoice row opens the change form for the selected row; with no
        /// selection nothing opens.
        /// </summary>
        private void InvoiceItemGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var changeForm = new View.PurchaseInvoices.ChangeInvoiceForm(_viewModel);
                changeForm.ShowDialog();
            }
        }
        /// <summary>
        /// Same behaviour as InvoiceItemGrid_MouseDoubleClick.
        /// </summary>
        private void InvoiceItemGrid1_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var changeForm = new View.PurchaseInvoices.ChangeInvoiceForm(_viewModel);
                changeForm.ShowDialog();
            }
        }
        /// <summary>
        /// Same behaviour as InvoiceItemGrid_MouseDoubleClick.
        /// </summary>
        private void InvoiceItemGrid12_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var changeForm = new View.PurchaseInvoices.ChangeInvoiceForm(_viewModel);
                changeForm.ShowDialog();
            }
        }



        /// <summary>
        /// The clicked button's DataContext is the grid row, so each row's button opens the barcode
        /// form for that row's item key; rows whose Item is null are skipped.
        /// </summary>
        private void Button_BarcodeClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = (sender as Button).DataContext as MeasureUnitWQuntityModelCostom;

            if (selectedItem.Item != null)
            {
                View.Customer.BarcodeFormView customerForm = new View.Customer.BarcodeFormView(selectedItem.Item.Key);
                customerForm.ShowDialog();
            }
        }
        /// <summary>
        /// Opens the barcode form for the item key of the selected invoice row.
        /// </summary>
        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            var _formView = new View.Customer.BarcodeFormView(_viewModel.PurchaseInvoiceSelectedRow.Item.Key);
            _formView.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Passes the whole selected item rather than its key; with no item row selected, a
        /// select-item message is shown instead.
        /// </summary>
        private void btnAddItemBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ItemSelectedRow != null)
            {
                View.Customer.BarcodeFormView customerForm = new View.Customer.BarcodeFormView(_viewModel.ItemSelectedRow.Item);
                customerForm.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectItem);
            }
        }

        /// <summary>
        /// Enter on a closed lookup combo moves focus to the next control, wrapping from the last
        /// control back to the first. While the drop-down is open, Enter is left to the combo
        /// itself.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = sender as ComboBox;

            if (e.Key == Key.Enter && combo != null && !combo.IsDropDownOpen)
            {
                e.Handled = true;
                combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
            }
        }
    }
}
