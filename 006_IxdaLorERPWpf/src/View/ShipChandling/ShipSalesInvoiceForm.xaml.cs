/*
 * Drives a WPF screen for entering a new ship sales invoice or reopening a saved one. Most state
 * and logic sit in ShipSalesFormViewModel, which is the DataContext and is handed to every dialog
 * opened here. The control itself handles focus and keyboard flow and trims grid columns. Entry
 * runs from the item-name search box, to quantity, to an optional price stop, then insertion, and
 * focus comes back to the search box after most actions. Function keys and buttons open modal
 * editors for the selected invoice row, and the control is disabled while each one is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Shortcomings;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;
using IxdaLor.ERP.Wpf.View.ShipChandling;
using IxdaLor.ERP.Wpf.ViewModel.ShipChandling;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
namespace IxdaLor.ERP.Wpf.View.ShipChandling
{
    /// <summary>
    /// Interaction logic for ShipSalesInvoiceForm.xaml
    /// </summary>
    public partial class ShipSalesInvoiceForm : UserControl, IWindow
    {
        #region Fields
        /// <summary>
        /// Shared with every dialog and editor window opened from this control, so their changes
        /// show up directly in the bound grids and totals.
        /// </summary>
        private readonly ShipSalesFormViewModel _viewModel;
        private readonly ERPServices _services;
        /// <summary>
        /// Set to false by each text change in the item box. The next key-down only sets it back to
        /// true (and selects the text on Enter), so barcode lookup and item confirmation run on the
        /// Enter after that.
        /// </summary>
        private bool _IsEnter;
        /// <summary>
        /// False from construction and reset when the invoice index or recovered-sale view is
        /// opened. Window_Activated focuses the item box once and then sets it true, so later
        /// activations leave focus alone.
        /// </summary>
        bool flage;
        /// <summary>
        /// Permission-gated columns that carry expense/cost indicators (matched by column name).
        /// </summary>
        private static readonly string[] CostColumnNames = new[]
        {
            "itemdgrdAvgBoxPrice",
            "itemdgrdAvgPicePrice",
            "itemdgrdLastPurchasePrice",
            "itemdgrdLastPurchasePriceBoxSize",
            "itemdgrdMaxPurchasePrice",
            "itemdgrdMaxPurchasePriceBoxSize"
        };

        /// <summary>
        /// Columns hidden when the Packaging capability is off.
        /// </summary>
        private static readonly string[] PackagingColumnNames = new[]
        {
            "itemdgrdBoxQuantity",
            "itemdgrdBoxPrice",
            "itemdgrdAvgBoxPrice",
            "itemdgrdMaxPurchasePriceBoxSize",
            "itemdgrdLastPurchasePriceBoxSize"
        };

        /// <summary>
        /// Columns hidden when the Inventory capability is off.
        /// </summary>
        private static readonly string[] InventoryColumnNames = new[]
        {
            "itemdgrdCapacity",
            "itemdgrdLocker",
            "itemdgrdClassification"
        };

        /// <summary>
        /// Hides the cost-indicator columns for users without the permission.
        /// </summary>
        private void ApplyCostColumnsPermission()
        {
            // Users who hold the permission keep every cost column, so nothing is removed.
            if (Service.WpfCurrentUser.Shared.HasPermission(EnumPermission.SalesInvoice_SubTotalPurchasePriceColumn))
                return;

            // The ToList snapshot is needed because removing from Columns while enumerating it
            // would throw for a modified collection. Columns are matched by the name DataGridUtil
            // reports, not by header text.
            foreach (var column in ItemGrid.Columns.Where(c => CostColumnNames.Contains(Tools.DataGridUtil.GetName(c))).ToList())
                ItemGrid.Columns.Remove(column);
        }

        /// <summary>
        /// Hides Item Master columns that are irrelevant for the active activity.
        /// </summary>
        private void ApplyActivityColumns()
        {
            // Both capability lists can add to this. Some packaging names also appear in
            // CostColumnNames, but those columns may already be gone, and the Where below only
            // matches columns still present, so nothing is removed twice.
            var hidden = new List<string>();
            if (!Activity.Allows(Capability.PackagingUnits)) hidden.AddRange(PackagingColumnNames);
            if (!Activity.Allows(Capability.Inventory)) hidden.AddRange(InventoryColumnNames);
            // With both capabilities allowed, the grid is left as it is.
            if (hidden.Count == 0)
                return;

            foreach (var column in ItemGrid.Columns.Where(c => hidden.Contains(Tools.DataGridUtil.GetName(c))).ToList())
                ItemGrid.Columns.Remove(column);
        }

        /// <summary>
        /// Subscribed only by the edit constructor and left empty.
        /// </summary>
        private void _viewModel_OnEditeInvoiceSucceded(object sender, EventArgs e)
        {
        }

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Used for a new invoice. The optional rows pre-fill the invoice, and data is loaded later
        /// through LoadAsync when the control loads.
        /// </summary>
        public ShipSalesInvoiceForm(List<InputDetailGridRow> items)
        {
            // Must run first so named controls such as ItemGrid, AutoCompleter and TxtItemName
            // exist before they are used below.
            InitializeComponent();
            
            _services = new ERPServices();
            _viewModel = new ShipSalesFormViewModel(this);
            DataContext = _viewModel;
            flage= false;
            // Each typed search text is pushed into the view model, which uses it to filter the
            // target accounts.
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);
            Loaded += ShipSalesInvoiceForm_Loaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.SelectedItemChange += ViewModel_SelectedItemChange;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;

            // A null list starts an empty invoice. Otherwise the rows and totals are seeded before
            // the first load.
            if (items != null)
            {
                InitialSalesItems(items);
            }
            // Columns are trimmed after InitializeComponent, because the XAML declares the full
            // set.
            ApplyCostColumnsPermission();
            ApplyActivityColumns();

            // Search behaviour is copied from application settings into the view model once per
            // form.
            _viewModel.IncludeSpace = ERPSettingProperty.SalesSearchIncludeSpace;
            _viewModel.IncludeZeroQuantities = ERPSettingProperty.SalesSearchIncludeZeroQuantity;
            _viewModel.AnyWord = ERPSettingProperty.SalesSearchAnyWord;
        }
        /// <summary>
        /// Used to open a saved invoice by id. Unlike the other constructor, it loads through
        /// GetSalesInvoiceAsync and subscribes to CloseFrom.
        /// </summary>
        public ShipSalesInvoiceForm(Guid salesInvoiceId, bool isEditProcess = false)
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new ShipSalesFormViewModel(salesInvoiceId, this)
            {
                IsEditProcess = isEditProcess
            };
            DataContext = _viewModel;
            flage= false;
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);
            Loaded += ShipSalesInvoiceForm_OpenSalesInvoiceLoaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.SelectedItemChange += ViewModel_SelectedItemChange;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            _viewModel.OnEditeInvoiceSucceded += _viewModel_OnEditeInvoiceSucceded;
            // When the view model raises CloseFrom, the tab that hosts this control is closed.
            _viewModel.CloseFrom += FramePopulatedHander;
            ApplyCostColumnsPermission();
            ApplyActivityColumns();

            _viewModel.IncludeSpace = ERPSettingProperty.SalesSearchIncludeSpace;
            _viewModel.IncludeZeroQuantities = ERPSettingProperty.SalesSearchIncludeZeroQuantity;
            _viewModel.AnyWord = ERPSettingProperty.SalesSearchAnyWord;
        }

        private void FramePopulatedHander(object sender, EventArgs e)
        {
            Helpers.Tabs.TabHost.CloseHost(this);
        }

        private async void ShipSalesInvoiceForm_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {

            // The invoice is awaited first, so focus moves to the item box only after its data is
            // bound.
            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
        }

        #endregion Constructors

        #region EventHandling
        /// <summary>
        /// Shown when one barcode matches several items. The item the user picks goes to
        /// SetSelectedItem, just as a normal selection would.
        /// </summary>
        private void ViewModel_OpenItemsSameBarcodeView(object sender, ObservableCollection<KeyValuePair> e)
        {
            ItemsSameBarcod.ItemsSameBarcodView view = new ItemsSameBarcod.ItemsSameBarcodView(e);
            view.OnSelectItem += Window_OnSelectItem;
            view.ShowDialog();
        }
        private async void Window_OnSelectItem(object sender, KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// Keeps the row just added visible in the invoice grid.
        /// </summary>
        private void _viewModel_OnItemAdded(object sender, EventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);
            }
        }
        /// <summary>
        /// Keeps the highlighted search result visible while the selection is moved with the arrow
        /// keys.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object sender, EventArgs e)
        {
            if (_viewModel.SelectedItem != null)
            {
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
            }
        }

        /// <summary>
        /// Without direct insertion, the user types a quantity next. With it, the row is inserted
        /// at once using the current insert values.
        /// </summary>
        private async void ViewModel_SelectedItemChange()
        {
            if (_viewModel.Directinsertion == false)
            {
                TxtInsertQuantity.Focus();
                TxtInsertQuantity.SelectAll();
            }
            else { await _viewModel.InsertSalesDetailRowAsync(); }
           
        }

        private void ViewModel_SelectAndFoucsItemCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        private void ViewModel_CreateInvoiceComplete()
        {
            FocusCmb();
        }

        private void ViewModel_RemoveSalesDetailRowComplete()
        {
            FocusCmb();
        }

        private async void ShipSalesInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            FocusCmb();
        }

        /// <summary>
        /// The usual way back to the item search box. Selecting all lets the next keystrokes
        /// replace the old search text.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
 

        }

        /// <summary>
        /// Deferred at Background priority so it runs after the input and binding work already
        /// queued, and SelectedTargetAccount holds the committed choice when it is read.
        /// </summary>
        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is Key.Enter or Key.Return)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // With no account chosen, focus stays in the account box.
                    if (_viewModel.SelectedTargetAccount == null)
                        return;

                    // The marketer box comes next only when it is visible. Otherwise entry moves
                    // straight to items.
                    if (_viewModel.IsMarketerVisible)
                    {
                        MarketerAutoCompleter.Focus();
                    }
                    else
                    {
                        FocusCmb();
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        private void MarketerAutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key is Key.Enter or Key.Return)
            {
                // The same deferral applies, so the marketer selection commits before focus
                // leaves.
                Dispatcher.BeginInvoke(new Action(FocusCmb), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        #endregion EventHandling

        #region PublicMethodes
        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>();
        }

        #endregion PublicMethodes

        #region Button_Click_
        /// <summary>
        /// The payment dialog edits the same view model, so payment data lands on this invoice.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PaymentMethodWindow wnd = new PaymentMethodWindow(_viewModel);
             wnd.ShowDialog();
           
        }

        #endregion

        #region Buttom_PreviewKeyDown

        /// <summary>
        /// Keys: F1 quantity, F2 price, F3 split, F4 cash, F5 discount, F9 measure unit, Delete
        /// removes a row. Only the first matching branch runs, so the order of the F9 conditions
        /// decides which case wins.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.F1 && _viewModel.SelectedSalesDetail != null)
            {
                // Marking the key handled keeps F1 from reaching other handlers.
                e.Handled = true;
                ChangeDetailsQuantity changeDetailsQuantity = new ChangeDetailsQuantity(_viewModel);
                // Disabling the control while the modal dialog is open blocks input to the grids
                // behind it. It is re-enabled once the dialog closes.
                IsEnabled = false;
                changeDetailsQuantity.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F3 && _viewModel.SelectedSalesDetail != null)
            {
                e.Handled = true;
                OpenSplitDialog();
            }
            else if (e.Key == Key.F2 && _viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsPrice changeDetailsPrice = new ChangeDetailsPrice(_viewModel);
                IsEnabled = false;
                changeDetailsPrice.ShowDialog();

                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F9 && _viewModel.LastItem != null)//آخرین ردیف انتخاب شده برای تغییر واحد
            {
                // The first unit whose Id differs from the current one is chosen. With units
                // [piece, box], F9 on piece gives box, and F9 again gives piece. With a single
                // unit the Count check leaves it unchanged.
                if (_viewModel.SelectedItemUnit != null)
                {
                    if (_viewModel.ItemMeasureUnits.Count > 1)
                        _viewModel.SelectedItemUnit = _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();

                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
                // Returning here skips the second base.OnPreviewKeyDown call at the end.
                return;
            }
            else if (e.Key == Key.F9 && ItemGrid.SelectedItem != null)
            {
                // An item with one unit or none has nothing to switch to.
                if (_viewModel.ItemMeasureUnits.Count() <= 1)
                    return;
                //ردیفی از گرید اصسلی برای تغییر واحد انتخاب شده
                if (_viewModel.SelectedItemUnit != null)
                {
                    _viewModel.SelectedItemUnit = _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();

                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
            }
            else if (e.Key == Key.F9 && _viewModel.SelectedSalesDetail != null)//ردیفی از فاکتور برای تغییر واحد انتخاب شده
            {
                // An invoice row is selected here, so the view model changes that row's unit
                // instead of the pending item's.
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();
            }
            else if (e.Key == Key.F9 &&
                     _viewModel.SelectedSalesDetail == null &&
                     _viewModel.LastItem != null)
            {

                if (_viewModel.SelectedItemUnit != null)
                {
                    _viewModel.SelectedItemUnit = _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();
                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }

                FocusCmb();
            }
            else if (e.Key == Key.F5 && _viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsDiscount changeDetailsDiscount = new ChangeDetailsDiscount(_viewModel);
                IsEnabled = false;
                changeDetailsDiscount.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F4)
            {
                // Cash runs on F4 whether or not any row is selected.
                await _viewModel.CashCommand.ExecuteAsync();
            }
            else if (e.Key == Key.Delete && _viewModel.SelectedSalesDetail != null && !TxtInsertQuantity.IsFocused)
            {
                // With an item unit in progress, Delete only returns to the item box. The row is
                // removed only when no unit is selected.
                if (_viewModel.SelectedItemUnit != null)
                {
                    FocusCmb();
                }
                else
                {
                    await _viewModel.RemoveSalesDetailRowAsync();
                }
            }

            base.OnPreviewKeyDown(e);
        }
        #endregion Buttom_PreviewKeyDown

        #region OpenForm
        /// <summary>
        /// Button version of F1.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsQuantity changeDetailsQuantity = new ChangeDetailsQuantity(_viewModel);
                IsEnabled = false;
                changeDetailsQuantity.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }

        }
        /// <summary>بازکردن پنجره تقسیم ردیف(تغییر برحسب واحد یا بسته)</summary>
        private void BtnSplitDetail_Click(object sender, RoutedEventArgs e)
        {
            OpenSplitDialog();
        }

        /// <summary>
        /// Shared by F3 and the split button. When PrepareSplit returns false, no window opens.
        /// </summary>
        private void OpenSplitDialog()
        {
            if (!_viewModel.PrepareSplit())
                return;
            var win = new SplitDetailWindow(_viewModel);
            IsEnabled = false;
            win.ShowDialog();
            IsEnabled = true;
            FocusCmb();
        }

        /// <summary>
        /// Button version of F2.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsPrice changeDetailsPrice = new ChangeDetailsPrice(_viewModel);
                IsEnabled = false;
                changeDetailsPrice.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Button version of F9 for an invoice row.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {

            if (_viewModel.SelectedSalesDetail != null)
            {
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();
            }

        }

        /// <summary>
        /// Button version of F5.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsDiscount changeDetailsDiscount = new ChangeDetailsDiscount(_viewModel);
                IsEnabled = false;
                changeDetailsDiscount.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }

        }
        #endregion
        #region PreviewKeyDown

        /// <summary>
        /// Arrow keys move through the search results while those are displayed, and through the
        /// invoice rows otherwise. Enter with no result selected asks the view model to resolve a
        /// selection.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (_viewModel.CanDisplayItems)
            {
                if (_viewModel.ItemRows.Count != 0)
                {
                    if (e.Key == Key.Up)
                    {
                        _viewModel.ChangeSelectedItem(true);
                    }
                    else if (e.Key == Key.Down)
                    {
                        _viewModel.ChangeSelectedItem(false);
                    }
                    else if (e.Key == Key.Enter)
                    {
                        if (_viewModel.SelectedItem == null)
                        {
                            await _viewModel.OnSelectedItemChange();
                        }
                    }
                }

            }
            else
            {
                if (_viewModel.SalesDetailRows.Count != 0)
                {
                    if (e.Key == Key.Up)
                    {
                        _viewModel.ChangeSelectedSalesItem(true);
                    }
                    else if (e.Key == Key.Down)
                    {
                        _viewModel.ChangeSelectedSalesItem(false);
                    }

                    // Leaves the caret at the end of the text with nothing selected after moving
                    // through the invoice rows.
                    TxtItemName.Select(TxtItemName.Text.Length, 0);
                }
            }
        }
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (_IsEnter)
            {
                if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.SearchItemName))
                {
                    var itemscode = _viewModel.SearchItemName;
                    // Text made only of digits, for example "12345", is treated as a code or
                    // barcode. "12a" falls through to the ordinary Enter handling below.
                    if (itemscode.All(char.IsDigit))
                    {
                        e.Handled = true;
                        // Waits for the search started by typing to finish, so ItemRows reflects
                        // the text just entered.
                        await _viewModel.WaitForCurrentSearchAsync();

                        // Exactly one match is taken as the item with no further lookup.
                        if (_viewModel.ItemRows.Count == 1)
                        {
                            _viewModel.SelectedItem = _viewModel.ItemRows.First();
                            await _viewModel.OnSelectedItemChange();
                        }
                        else
                        {
                            // A false result means no item matched the barcode. The results are
                            // cleared and the user is told the item was not found or is not in
                            // inventory.
                            var result = await _viewModel.GetItemByBarCodeAsync();
                            if (result == false)
                            {
                                _viewModel.ItemRows.Clear();
                                _viewModel.ItemsCount = 0;
                                _services.DisplayMessage(Core.Resources.Messages.ItemNotFoundOrNotExistInInventory);

                                if (_viewModel.CmbBarcodeVisibility)
                                {
                                    TxtItemName.SelectAll();
                                    TxtItemName.Focus();
                                }
                            }
                            else if (_viewModel.Directinsertion)
                            {
                                await _viewModel.InsertSalesDetailRowAsync();
                                if (_viewModel.InsertQuantity > 0) TxtItemName.Focus();
                                _viewModel.ItemRows.Clear();
                                _viewModel.ItemsCount = 0;
                            }
                        }
                        // The digit path ends here, so the generic Enter handling below does not
                        // run a second time.
                        return;
                    }
                }

                // Ordinary Enter confirms the highlighted search result.
                if (e.Key == Key.Enter && _viewModel.SelectedItem != null)
                {
                    await _viewModel.OnSelectedItemChange();

                }
                e.Handled = false;
            }
            else
            {
                // This key-down after an edit only sets the flag, so a lone Enter here just
                // selects the text.
                _IsEnter = true;
                if (e.Key == Key.Enter)
                {
                    TxtItemName.SelectAll();
                    TxtItemName.Focus();
                }
            }
        }

        /// <summary>
        /// Enter on quantity either stops at the price box or inserts the row.
        /// </summary>
        private async void TxtInsertQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // When a price stop is required and the price box is enabled, Enter moves to price
                // and insertion waits for NewPrice_KeyDown.
                if (_viewModel.RequireSalesPriceStop && TxtNewPrice.IsEnabled)
                {
                    TxtNewPrice.Focus();
                    TxtNewPrice.SelectAll();
                    return;
                }

                await _viewModel.InsertSalesDetailRowAsync();

                // When the view model leaves InsertQuantity above zero, entry returns to the item
                // box. Otherwise the quantity text is selected so it can be typed again.
                if (_viewModel.InsertQuantity > 0)
                    TxtItemName.Focus();
                else
                    TxtInsertQuantity.SelectAll();
            }
        }
        #endregion

        #region Loaded
        /// <summary>
        /// Loaded a list of  SalesDetail
        /// </summary>
        /// <param name="items"></param>
        private void InitialSalesItems(List<InputDetailGridRow> items)
        {
            // Replaces the view model's row collection with the given rows.
            _viewModel.SalesDetailRows = new ObservableCollection<InputDetailGridRow>(items);

            // Both totals start as the sum of row net values. Rows with 100 and 250 give NetValue
            // 350 and TotalValue 350.
            _viewModel.NetValue = _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue = _viewModel.NetValue;
        }
        #endregion

        #region MouseDoubleClickEvent
        /// <summary>
        /// Whatever the branch does, the view model is told about the current selection afterwards.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (((DataGrid) sender).SelectedItem is DataRowView dataRow)
                {
                    int SelectedItemId = Convert.ToInt32(dataRow["Id"].ToString());
                }
            }

           await _viewModel.OnSelectedItemChange();
        }
        #endregion

        #region ShortcutsClick

        /// <summary>
        /// Opens a short customer form. A successful create adds the customer to the account list
        /// and selects it.
        /// </summary>
        private void BtnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new CustomerShortFormView();
            wnd.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            wnd.ShowDialog();
            FocusCmb();
        }


        private void BtnItemView_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            // Opens the item's edit view by the item key. With no selected result, nothing
            // happens.
            Helpers.OpenViews.OpenViewHelper.OpenAppropriateEditItemView(_viewModel.SelectedItem.Item.Key);
        }
        void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            // Opens the barcode form for the selected item, then returns focus to the item box.
            BarcodeFormView formView = new BarcodeFormView(_viewModel.SelectedItem.Item.Key);
            formView.ShowDialog();
            FocusCmb();
        }
        private void ShortCreateCustomer_OnSuccessCreate(object sender, SuccessCreateEventArgs e)
        {
            // Added before it is selected, so the selected account is one of the listed accounts.
            _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }
        #endregion

        #region DataGridRow_PreviewKeyDown

        
        /// <summary>
        /// Enter is marked handled so the grid does not move to the next row, and then the
        /// highlighted item is confirmed.
        /// </summary>
        private async void ItemGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement originalSource = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter && null != originalSource)
            {
                e.Handled = true;
                await _viewModel.OnSelectedItemChange();
            }
        }

        #endregion

        #region PrintReports

        private void Button_PrintSalesInvoice(object sender, RoutedEventArgs e)
        {
            // The report is built from the view model together with its ShipDocument.
            SalesInvoiceReport solrp = new SalesInvoiceReport(_viewModel,_viewModel.ShipDocument);
        }

        private void Button_SalesInvoicesIndex(object sender, RoutedEventArgs e)
        {
            // Resetting the flag lets the next activation put focus back in the item box.
            flage = false;
            // The fixed key lets TabHost manage a single invoice-index tab.
            Helpers.Tabs.TabHost.Open("ShipInvoiceWorkspace",
                                 new ShipInvoicesIndex(),
                                 TranslationSource.Instance["ShipInvoiceWorkspace"],
                                 true);
        }
        private void Button_ItemNearFinishIndex(object sender, RoutedEventArgs e)
        {
            // The shortcoming form gets its own index view model, which is handed this control.
            var wnd = new ShortcomingForm(new IxdaLor.ERP.Wpf.ViewModel.Shortcomings.IndexViewModel(this));
            wnd.ShowDialog();
        }
        #endregion


        private void TxtInsertQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Enter on price performs the insertion that quantity Enter deferred. Tab goes to the
        /// insert button.
        /// </summary>
        private async void NewPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await _viewModel.InsertSalesDetailRowAsync();

                // Same rule as after quantity: a positive quantity returns to the item box, and
                // otherwise the price text is selected.
                if (_viewModel.InsertQuantity > 0)
                    TxtItemName.Focus();
                else
                    TxtNewPrice.SelectAll();
            }
            else if (e.Key == Key.Tab)
            {
                btnInsert.Focus();
            }
        }

        private void Button_recovarySalesInvoice(object sender, RoutedEventArgs e)
        {
            // The flag is reset here too, so focus returns to the item box on the next activation.
            flage = false;
            Helpers.OpenViews.OpenViewHelper.OpenAppropriateRecoveredSaleView();
        }
        private void TxtItemName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each edit resets the flag, so the next key-down is handled by the else branch of
            // TxtItemName_KeyDown.
            _IsEnter= false;
        }

        #region بک گراند
        /// <summary>
        /// Loads the background image from the application's resources and returns null if that
        /// fails.
        /// </summary>
        static ImageBrush GetImageBrush()
        {
            try
            {
                var imageUri = new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute);
                ImageBrush imageBrush = new ImageBrush(new BitmapImage(imageUri))
                {
                    Opacity = 1
                };

                return imageBrush;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
        private void Window_Activated(object sender, EventArgs e)
        {
            // Runs once per reset of the flag, not on every activation.
            if (flage == false)
            {
                FocusCmb();
                flage = true;
            }
        }

        private void ItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Double-clicking an invoice row opens the combined change form for it.
        /// </summary>
        private void InvoiceItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeInvoiceForm frm = new ChangeInvoiceForm(_viewModel);
                IsEnabled = false;
                frm.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Right-clicking opens the same form as a double-click.
        /// </summary>
        private void InvoiceItemGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeInvoiceForm frm = new ChangeInvoiceForm(_viewModel);
                IsEnabled = false;
                frm.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            
            // Account details need a selected account. Otherwise the user is asked to pick one.
            if (_viewModel.SelectedTargetAccount != null)
            {
                DisplayAccounts.DisplayAccountDetailsView view = new(new Core.Shared.KeyValuePair() { Key = _viewModel.SelectedTargetAccount.AccountId, Value = _viewModel.SelectedTargetAccount.Name })
                {
                    Background = Helpers.Background.BackgroundHelper.GetImageBrush()
                };
                view.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectAccount);
            }
        }

        /// <summary>
        /// Opens the full counterparty report for the selected invoice account, reusing the shared tab
        /// when it is already open for that account.
        /// </summary>
        private void Button_Click_111(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;

            if (_viewModel.SelectedTargetAccount != null)
            {
                // One tab key per account, so account 42 gives "CounterpartyReport:42" and each
                // account gets at most one report tab.
                var reportTabKey = $"CounterpartyReport:{_viewModel.SelectedTargetAccount.AccountId}";
                var tabPanelViewModel = ViewModel.TabPanelViewModel.Current;
                var existingReportTab = tabPanelViewModel?.WorkspaceTabs.FirstOrDefault(t => t.Key == reportTabKey);
                // An existing tab for this account is brought forward instead of being opened
                // again. The ! is valid because a tab was found through tabPanelViewModel.
                if (existingReportTab != null)
                {
                    tabPanelViewModel!.SelectedWorkspaceTab = existingReportTab;
                    return;
                }

                View.Supplier.SupplierReport.SupplierReportIndex view = new(new Core.Shared.KeyValuePair() { Key = _viewModel.SelectedTargetAccount.AccountId, Value = _viewModel.SelectedTargetAccount.Name })
                {
                    Background = Helpers.Background.BackgroundHelper.GetImageBrush()
                };
                // The final true argument is passed to TabHost.Open here as it is for the invoice
                // index.
                Helpers.Tabs.TabHost.Open(reportTabKey, view,
                    Wpf.Localization.TranslationSource.Instance["CounterpartyReportTabTitle"], true);
            }
            else
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectAccount);
            }
        }
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as ComboBox;
            // An open dropdown keeps Enter so the combo box can commit the highlighted entry.
            if (e.Key != Key.Enter || box == null || box.IsDropDownOpen)
            {
                return;
            }
            e.Handled = true;
            // Enter on a closed combo moves focus to the next control. Wrapped lets it continue
            // from the last control to the first.
            box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
        }
    }
}
