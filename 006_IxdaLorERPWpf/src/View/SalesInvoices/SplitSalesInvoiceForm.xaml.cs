/*
 * Drives a sales invoice entry screen: the view model holds the invoice data and does the
 * searching and inserting, while this control moves keyboard focus, maps keys to actions and opens
 * modal dialogs. One constructor starts a new invoice, optionally seeded with rows, and the other
 * loads an existing invoice by id. Both wire the same view-model events, remove item-grid columns
 * the user or activity may not see, then apply saved search settings. A typical entry goes item
 * name box, then search result, then quantity box (and the price box if required), then row
 * insert, then back to the item name box. Each detail dialog gets the same view model, the form is
 * disabled while a dialog is open, and focus returns to the item name box afterwards.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Tools;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Shortcomings;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;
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
using System.Windows.Threading;
using ToggleSwitch;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for SplitSalesInvoiceForm.xaml
    /// </summary>
    public partial class SplitSalesInvoiceForm : UserControl, IWindow
    {
        /// <summary>
        /// Created once per control and set as DataContext; every dialog opened here receives this
        /// same instance, so their edits apply to the invoice shown on this form.
        /// </summary>
        private readonly SplitSalesFormViewModel _viewModel;
        /// <summary>
        /// Used only to show messages to the user, such as item-not-found or select-an-account.
        /// </summary>
        private readonly ERPServices _services;

        /// <summary>
        /// Cleared by every text change in TxtItemName and set again by the next KeyDown there, so
        /// an Enter acts on the search only if it arrives while this flag is set.
        /// </summary>
        private bool _IsEnter;
        /// <summary>
        /// False at construction and after navigating to the index or recovery views;
        /// Window_Activated focuses the item name box once and then sets it, so later activations
        /// leave focus alone.
        /// </summary>
        bool flage;

        /// <summary>
        /// Starts a new invoice; items may be null, and any rows given are loaded before the form
        /// is shown.
        /// </summary>
        public SplitSalesInvoiceForm(List<InputDetailGridRow> items)
        {
            InitializeComponent();

            _services = new ERPServices(); ;
            // The view model receives this control, and it raises the events subscribed below to
            // ask for focus changes, scrolling and dialogs.
            _viewModel = new SplitSalesFormViewModel(this);
            DataContext = _viewModel;

            flage = false;

            // Text typed into the customer auto-completer is pushed to SearchTargetAccount, which
            // the view model uses to filter TargetAccounts.
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);

            MarketerAutoCompleter.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);

            // LoadAsync runs on Loaded, after the preloaded rows below are already in place, and
            // the item name box gets focus only once that load finishes.
            Loaded += SplitSalesInvoiceForm_Loaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.SelectedItemChange += ViewModel_SelectedItemChange;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;

            // InitialSalesItems replaces SalesDetailRows and sets the totals, so it runs only when
            // the caller actually passed rows.
            if (items is not null)
            {
                InitialSalesItems(items);
            }

            // Both column filters remove columns that InitializeComponent built from the XAML, so
            // they must run after it; cost columns go first, and activity filtering then skips any
            // name that is already gone.
            ApplyCostColumnsPermission();
            ApplyActivityColumns();

            // Apply persisted search settings
            _viewModel.IncludeSpace = ERPSettingProperty.SalesSearchIncludeSpace;
            _viewModel.IncludeZeroQuantities = ERPSettingProperty.SalesSearchIncludeZeroQuantity;
            _viewModel.AnyWord = ERPSettingProperty.SalesSearchAnyWord;
        }

        /// <summary>
        /// Opens an existing invoice by id; isEditProcess is passed to the view model as
        /// IsEditProcess. Unlike the other constructor, it also listens for CloseFrom so the view
        /// model can close this tab.
        /// </summary>
        public SplitSalesInvoiceForm(Guid salesInvoiceId, bool isEditProcess = false)
        {
            InitializeComponent();

            _services = new ERPServices(); ;
            _viewModel = new SplitSalesFormViewModel(salesInvoiceId, this) { IsEditProcess = isEditProcess };
            DataContext = _viewModel;

            flage = false;

            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);

            MarketerAutoCompleter.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);

            // This Loaded handler fetches the stored invoice instead of running LoadAsync.
            Loaded += SplitSalesInvoiceForm_OpenSalesInvoiceLoaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.SelectedItemChange += ViewModel_SelectedItemChange;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            _viewModel.OnEditeInvoiceSucceded += _viewModel_OnEditeInvoiceSucceded;
            _viewModel.CloseFrom += FramePopulatedHander;

            ApplyCostColumnsPermission();
            ApplyActivityColumns();

            // Apply persisted search settings
            _viewModel.IncludeSpace = ERPSettingProperty.SalesSearchIncludeSpace;
            _viewModel.IncludeZeroQuantities = ERPSettingProperty.SalesSearchIncludeZeroQuantity;
            _viewModel.AnyWord = ERPSettingProperty.SalesSearchAnyWord;
        }

        /// <summary>
        /// Purchase-cost columns that ApplyCostColumnsPermission removes for users without the
        /// ViewBuyPrices permission.
        /// </summary>
        private static readonly string[] CostColumnNames = new[]
        {
            "itemdgrdAvgBoxPrice",
            "itemdgrdAvgPicePrice",
            "itemdgrdLastPurchasePrice",
            "itemdgrdLastPurchasePriceBoxSize",
            "itemdgrdMaxPurchasePrice",
            "itemdgrdMaxPurchasePriceBoxSize",
        };

        /// <summary>
        /// Does nothing for users who hold ViewBuyPrices. For other users, columns are matched by
        /// the name DataGridUtil.GetName reports for each column.
        /// </summary>
        private void ApplyCostColumnsPermission()
        {
            if (WpfCurrentUser.Shared.HasPermission(IxdaLor.ERP.Core.EnumPermission.ViewBuyPrices))
            {
                return;
            }

            // ToList takes a snapshot first, because removing from ItemGrid.Columns while
            // enumerating it would throw an InvalidOperationException.
            foreach (var column in ItemGrid.Columns.Where(c => CostColumnNames.Contains(DataGridUtil.GetName(c))).ToList())
            {
                ItemGrid.Columns.Remove(column);
            }
        }

        // Per-activity column policy: packaging columns only matter when the activity
        // does packaging; capacity/locker/classification only when it tracks inventory.
        private static readonly string[] PackagingColumnNames = new[]
        {
            "itemdgrdBoxQuantity",
            "itemdgrdBoxPrice",
            "itemdgrdAvgBoxPrice",
            "itemdgrdMaxPurchasePriceBoxSize",
            "itemdgrdLastPurchasePriceBoxSize",
        };
        /// <summary>
        /// Inventory columns hidden when the activity does not allow InventoryTracking.
        /// </summary>
        private static readonly string[] InventoryColumnNames = new[]
        {
            "itemdgrdCapacity",
            "itemdgrdLocker",
            "itemdgrdClassification",
        };

        /// <summary>
        /// Collects the names to hide from both capability checks, then removes the matching
        /// columns. For example, an activity with packaging but no inventory tracking hides only
        /// the three inventory columns, and one with neither capability hides all eight names.
        /// </summary>
        private void ApplyActivityColumns()
        {
            var hidden = new List<string>();
            if (!Activity.Allows(IxdaLor.ERP.Core.Models.Activity.Capability.PackagingUnits))
                hidden.AddRange(PackagingColumnNames);
            if (!Activity.Allows(IxdaLor.ERP.Core.Models.Activity.Capability.InventoryTracking))
                hidden.AddRange(InventoryColumnNames);
            // When both capabilities are allowed there is nothing to hide, so the grid is not
            // scanned.
            if (hidden.Count == 0) return;
            foreach (var column in ItemGrid.Columns.Where(c => hidden.Contains(DataGridUtil.GetName(c))).ToList())
                ItemGrid.Columns.Remove(column);
        }


        private void _viewModel_OnEditeInvoiceSucceded(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised by the view model through CloseFrom; closes the tab that hosts this control.
        /// </summary>
        private void FramePopulatedHander(object? sender, EventArgs e)
        {
            TabHost.CloseHost(this);
        }

        /// <summary>
        /// Loaded handler for an existing invoice; it awaits the fetch before focusing, so focus
        /// lands only after the invoice rows are in place.
        /// </summary>
        private async void SplitSalesInvoiceForm_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
        }

        /// <summary>
        /// Raised when a barcode matches several items; the modal chooser lists the key/value pairs
        /// and reports the choice through OnSelectItem.
        /// </summary>
        private void ViewModel_OpenItemsSameBarcodeView(object? sender, ObservableCollection<IxdaLor.ERP.Core.Shared.KeyValuePair> e)
        {
            var itemsSameBarcodView = new ItemsSameBarcodView(e);
            itemsSameBarcodView.OnSelectItem += Window_OnSelectItem;
            itemsSameBarcodView.ShowDialog();
        }

        /// <summary>
        /// Hands the chosen item to the view model, which makes it the current selection.
        /// </summary>
        private async void Window_OnSelectItem(object? sender, IxdaLor.ERP.Core.Shared.KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// Keeps the selected invoice row visible in the invoice grid after a new row is added.
        /// </summary>
        private void _viewModel_OnItemAdded(object? sender, EventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);
            }
        }

        /// <summary>
        /// Scrolls the search results grid so the item selected with the arrow keys stays visible.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object? sender, EventArgs e)
        {
            if (_viewModel.SelectedItem is not null)
            {
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
            }
        }
        /// <summary>
        /// Runs after an item is chosen. With Directinsertion off, focus goes to the quantity box
        /// with its text selected so typing replaces it; with Directinsertion on, the row is
        /// inserted at once without stopping at the quantity box.
        /// </summary>
        private async void ViewModel_SelectedItemChange()
        {
            if (!_viewModel.Directinsertion)
            {

                TxtInsertQuantity.Focus();
                TxtInsertQuantity.SelectAll();
            }
            else if (_viewModel.Directinsertion)
            {
                await _viewModel.InsertSalesDetailRowAsync();
            }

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

        private async void SplitSalesInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            FocusCmb();
        }

        /// <summary>
        /// Selecting all the text means the next search typed replaces the previous one instead of
        /// being appended to it.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        /// <summary>
        /// Enter in the customer box moves on to the marketer box when it is visible, and to the
        /// item name box otherwise.
        /// </summary>
        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            // Queued at Background priority so it runs after the key press has been processed,
            // which lets SelectedTargetAccount reflect a choice the same Enter just committed; if
            // no account is selected, focus stays put.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_viewModel.SelectedTargetAccount == null)
                    return;

                if (_viewModel.IsMarketerVisible)
                    MarketerAutoCompleter.Focus();
                else
                    FocusCmb();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Enter in the marketer box moves focus to the item name box, deferred in the same way as
        /// for the customer box.
        /// </summary>
        private void MarketerAutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            Dispatcher.BeginInvoke(new Action(FocusCmb), DispatcherPriority.Background);
        }
        public List<object> GetControles()
        {
            return new();
        }

        /// <summary>
        /// Opens the payment method dialog on the shared view model.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PaymentMethodWindow window = new PaymentMethodWindow(_viewModel);
            window.ShowDialog();

        }
        /// <summary>
        /// Form-wide shortcuts, with the branches tested in order so the first match wins: F1
        /// quantity, F2 price, F3 split, F5 discount (each needs a selected invoice row), F4 cash,
        /// F9 measure unit and Delete row.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.F1 && _viewModel.SelectedSalesDetail is not null)
            {
                // Marks the key handled so F1 does not also reach the focused control.
                e.Handled = true;
                ChangeDetailsQuantity changeDetailssQuantity = new ChangeDetailsQuantity(_viewModel);
                // The form stays disabled while the modal dialog is open and is re-enabled after
                // ShowDialog returns, before focus goes back to the item name box.
                this.IsEnabled = false;
                changeDetailssQuantity.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F3 && _viewModel.SelectedSalesDetail is not null)
            {
                e.Handled = true;
                OpenSplitDialog();
            }
            else if (e.Key == Key.F2 && _viewModel.SelectedSalesDetail is not null)
            {
                ChangeDetailsPrice changeDetailsPrice = new ChangeDetailsPrice(_viewModel);
                this.IsEnabled = false;
                changeDetailsPrice.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F9 && _viewModel.LastItem is not null)
            {
                // F9 on an item still being entered picks the first unit whose Id differs from the
                // current one. With units A and B it toggles between them; with A, B and C it goes
                // A to B and then B back to A.
                if (_viewModel.SelectedItemUnit is not null)
                {
                    if (_viewModel.ItemMeasureUnits.Count > 1)
                    {
                        _viewModel.SelectedItemUnit =
                            _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();
                    }
                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
                return;
            }
            else if (e.Key == Key.F9 && ItemGrid.SelectedItem is not null)
            {
                // With one unit or none there is nothing to switch to, so F9 is ignored.
                if (_viewModel.ItemMeasureUnits.Count() <= 1) return;
                if (_viewModel.SelectedItemUnit is not null)
                {
                    _viewModel.SelectedItemUnit =
                        _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();
                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
            }
            else if (e.Key == Key.F9 && _viewModel.SelectedSalesDetail is not null)
            {
                // Otherwise, with an invoice row selected, F9 switches the measure unit of that
                // row.
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();

                FocusCmb();
            }
            else if (e.Key == Key.F9 && _viewModel.SelectedSalesDetail is null && _viewModel.LastItem is not null)
            {
                if (_viewModel.SelectedItemUnit is not null)
                {
                    _viewModel.SelectedItemUnit =
                        _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();

                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
                FocusCmb();
            }
            else if (e.Key == Key.F5 && _viewModel.SelectedSalesDetail is not null)
            {
                ChangeDetailsDiscount changeDetailsDiscount = new ChangeDetailsDiscount(_viewModel);
                this.IsEnabled = false;
                changeDetailsDiscount.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F4)
            {
                // F4 runs the cash command whether or not a row is selected, and waits for it to
                // finish.
                await _viewModel.CashCommand.ExecuteAsync();
            }
            else if (e.Key == Key.Delete && _viewModel.SelectedSalesDetail is not null && !TxtInsertQuantity.IsFocused)
            {
                // While an item unit is selected, an item entry is in progress, so Delete only
                // returns focus to the item name box; otherwise the selected invoice row is
                // removed.
                if (_viewModel.SelectedItemUnit is not null)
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
        /// <summary>
        /// Button counterpart of F1: opens the quantity dialog for the selected invoice row.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                ChangeDetailsQuantity changeDetailssQuantity = new ChangeDetailsQuantity(_viewModel);
                this.IsEnabled = false;
                changeDetailssQuantity.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
        }

        private void BtnSplitDetail_Click(object sender, RoutedEventArgs e)
        {
            OpenSplitDialog();
        }

        /// <summary>
        /// Shared by F3 and the split button. PrepareSplit decides whether a split can start; when
        /// it returns false, no dialog opens and focus does not move.
        /// </summary>
        private void OpenSplitDialog()
        {
            if (!_viewModel.PrepareSplit())
            {
                return;
            }

            SplitDetailWindow splitDetailWindow = new SplitDetailWindow(_viewModel);
            this.IsEnabled = false;
            splitDetailWindow.ShowDialog();
            this.IsEnabled = true;
            FocusCmb();
        }

        /// <summary>
        /// Button counterpart of F2: opens the price dialog for the selected invoice row.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                ChangeDetailsPrice changeDetailssQuantity = new ChangeDetailsPrice(_viewModel);
                this.IsEnabled = false;
                changeDetailssQuantity.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Button counterpart of the F9 branch that changes the unit of the selected invoice row.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();
            }
        }

        /// <summary>
        /// Button counterpart of F5: opens the discount dialog for the selected invoice row.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                ChangeDetailsDiscount changeDetailssQuantity = new ChangeDetailsDiscount(_viewModel);
                this.IsEnabled = false;
                changeDetailssQuantity.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Arrow keys in the item name box move through the search results while CanDisplayItems is
        /// true, and through the invoice rows otherwise. Enter with results but no selected item
        /// still asks the view model to act on the selection.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.CanDisplayItems)
            {
                if (_viewModel.ItemRows.Count > 0)
                {
                    if (e.Key == Key.Up)
                    {
                        _viewModel.ChangeSelectedItem(true);
                    }
                    else if (e.Key == Key.Down)
                    {
                        _viewModel.ChangeSelectedItem(false);
                    }
                    else if (e.Key == Key.Enter && _viewModel.SelectedItem is null)
                    {
                        await _viewModel.OnSelectedItemChange();
                    }
                }
            }
            else
            {
                if (_viewModel.SalesDetailRows.Count > 0)
                {
                    if (e.Key == Key.Up)
                    {
                        _viewModel.ChangeSelectedSalesItem(true);
                    }
                    else if (e.Key == Key.Down)
                    {
                        _viewModel.ChangeSelectedSalesItem(false);
                    }
                    // Runs for any key while invoice rows exist; it puts the caret at the end of
                    // the text with nothing selected.
                    TxtItemName.Select(TxtItemName.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Enter while _IsEnter is set acts on the search; other keys and the first Enter after an
        /// edit only set the flag, and that first Enter also reselects the text.
        /// </summary>
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (_IsEnter)
            {
                if (e.Key == Key.Enter)
                {
                    if (!string.IsNullOrWhiteSpace(_viewModel.SearchItemName))
                    {
                        // Text made only of digits is treated as a barcode. For example, "1234"
                        // takes this path, while "ab12" falls through to the SelectedItem check
                        // below.
                        if (_viewModel.SearchItemName.All(char.IsDigit))
                        {
                            e.Handled = true;

                            // Waits for any search already running, so ItemRows matches the digits
                            // typed before its count is checked.
                            await _viewModel.WaitForCurrentSearchAsync();

                            // Exactly one hit is chosen directly. Zero or several hits fall back
                            // to a barcode lookup.
                            if (_viewModel.ItemRows.Count == 1)
                            {
                                _viewModel.SelectedItem = _viewModel.ItemRows.First();
                                await _viewModel.OnSelectedItemChange();
                            }
                            else
                            {
                                if (await _viewModel.GetItemByBarCodeAsync())
                                {
                                    if (_viewModel.Directinsertion)
                                    {
                                        await _viewModel.InsertSalesDetailRowAsync();

                                        // Focus returns to the item name box only when a positive
                                        // quantity is pending after the insert.
                                        if (_viewModel.InsertQuantity > 0)
                                            TxtItemName.Focus();

                                        // Clears the search results after a direct insert so the
                                        // list is empty for the next scan.
                                        _viewModel.ItemRows.Clear();
                                        _viewModel.ItemsCount = 0;
                                    }
                                }
                                else
                                {
                                    _viewModel.ItemRows.Clear();
                                    _viewModel.ItemsCount = 0;
                                    _services.DisplayMessage(Messages.ItemNotFoundOrNotExistInInventory);

                                    // The text is reselected for the next scan only when the
                                    // barcode field is visible.
                                    if (_viewModel.CmbBarcodeVisibility)
                                    {
                                        TxtItemName.SelectAll();
                                        TxtItemName.Focus();
                                    }
                                }
                            }
                            return;
                        }
                    }

                    if (_viewModel.SelectedItem is not null)
                    {
                        await _viewModel.OnSelectedItemChange();
                    }
                }
                e.Handled = false;
            }
            else
            {
                _IsEnter = true;
                if (e.Key == Key.Enter)
                {
                    TxtItemName.SelectAll();
                    TxtItemName.Focus();
                }
            }
        }

        /// <summary>
        /// Enter in the quantity box: if a price stop is required and the price box is enabled,
        /// focus moves to the price box first, and NewPrice_KeyDown then does the insert. Otherwise
        /// the row is inserted here.
        /// </summary>
        private async void TxtInsertQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (_viewModel.RequireSalesPriceStop && TxtNewPrice.IsEnabled)
                {
                    TxtNewPrice.Focus();
                    TxtNewPrice.SelectAll();
                    return;
                }

                await _viewModel.InsertSalesDetailRowAsync();

                // After a positive quantity, focus moves on to the next item; otherwise the
                // quantity text is selected so it can be corrected.
                if (_viewModel.InsertQuantity > 0)
                {
                    TxtItemName.Focus();
                }
                else
                {
                    TxtInsertQuantity.SelectAll();
                }
            }
        }
        /// <summary>
        /// Copies the given rows into a new collection and sets both NetValue and TotalValue to the
        /// sum of the rows' NetValue. For example, rows of 10 and 15.5 give 25.5, and an empty list
        /// gives 0.
        /// </summary>
        private void InitialSalesItems(List<InputDetailGridRow> items)
        {
            _viewModel.SalesDetailRows =
                        new ObservableCollection<InputDetailGridRow>(items);

            _viewModel.NetValue =
                        _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue = _viewModel.NetValue;
        }

        /// <summary>
        /// A row double-click in the search grid acts on the view model's current item selection
        /// through OnSelectedItemChange, the same call that Enter makes.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    if (((DataGrid)sender).SelectedItem is DataRowView row)
                    {
                        var id = Convert.ToInt32(row["Id"].ToString());
                    }

                }
            }

            await _viewModel.OnSelectedItemChange();
        }
        /// <summary>
        /// Quick customer creation; a customer created in the dialog is added to the list and
        /// selected through ShortCreateCustomer_OnSuccessCreate before focus returns to the item
        /// name box.
        /// </summary>
        private void BtnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            var shortCreateCustomer = new CustomerShortFormView();
            shortCreateCustomer.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            shortCreateCustomer.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// Opens the edit view that OpenViewHelper picks for the selected search result's item key;
        /// it does nothing if no item is selected.
        /// </summary>
        private void BtnItemView_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            var itemId = _viewModel.SelectedItem.Item.Key;
            OpenViewHelper.OpenAppropriateEditItemView(itemId);
        }

        /// <summary>
        /// Opens the barcode form for the selected item as a modal dialog, then refocuses the item
        /// name box.
        /// </summary>
        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            var itemId = _viewModel.SelectedItem.Item.Key;
            var detailsItemCard = new BarcodeFormView(itemId);
            detailsItemCard.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// Adds the new customer to TargetAccounts before selecting it, so the selection refers to
        /// an entry in the list.
        /// </summary>
        private void ShortCreateCustomer_OnSuccessCreate(object? sender, SuccessCreateEventArgs e)
        {
            _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }

        /// <summary>
        /// Enter inside the search grid is consumed and chooses the selected item.
        /// </summary>
        private async void ItemGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGridCell = e.OriginalSource as UIElement;

            if (e.Key == Key.Enter && dataGridCell != null)
            {
                e.Handled = true;
                await _viewModel.OnSelectedItemChange();
            }
        }

        /// <summary>
        /// Builds the sales invoice report from the current view model as an Invoice document.
        /// </summary>
        private void Button_PrintSalesInvoice(object sender, RoutedEventArgs e)
        {
            new SalesInvoiceReport(_viewModel, IxdaLor.ERP.Wpf.Helpers.Reports.ShipDocumentKind.Invoice);
        }

        /// <summary>
        /// Resets flage so the item name box gets focus again the next time this form is activated;
        /// the index opens in a tab keyed "SalesInvoicesIndex", replacing any existing tab with
        /// that key.
        /// </summary>
        private void Button_SalesInvoicesIndex(object sender, RoutedEventArgs e)
        {
            this.flage = false;
            TabHost.Open("SalesInvoicesIndex", new SalesInvoicesIndex(), Localization.TranslationSource.Instance["SalesWindowTitle"], replace: true);
        }

        /// <summary>
        /// Opens the shortcomings form modally, with a view model given this control.
        /// </summary>
        private void Button_ItemNearFinishIndex(object sender, RoutedEventArgs e)
        {
            ShortcomingForm shortcomingForm = new ShortcomingForm(new IxdaLor.ERP.Wpf.ViewModel.Shortcomings.IndexViewModel(this));
            shortcomingForm.ShowDialog();

        }


        private void TxtInsertQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {

        }



        /// <summary>
        /// Enter in the price box inserts the row, then moves on or reselects the price in the same
        /// way the quantity box does; Tab jumps straight to the insert button.
        /// </summary>
        private async void NewPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await _viewModel.InsertSalesDetailRowAsync();

                if (_viewModel.InsertQuantity > 0)
                {
                    TxtItemName.Focus();
                }
                else
                {
                    TxtNewPrice.SelectAll();
                }
            }
            else if (e.Key == Key.Tab)
            {
                btnInsert.Focus();
            }
        }


        /// <summary>
        /// Resets flage in the same way before opening the recovered-sales view.
        /// </summary>
        private void Button_recovarySalesInvoice(object sender, RoutedEventArgs e)
        {
            this.flage = false;
            OpenViewHelper.OpenAppropriateRecoveredSaleView();
        }

        /// <summary>
        /// Any edit means the next KeyDown only arms _IsEnter instead of acting on the search.
        /// </summary>
        private void TxtItemName_TextChanged(object sender, TextChangedEventArgs e)
        {
            _IsEnter = false;
        }
        private static ImageBrush? GetImageBrush()
        {
            try
            {
                ImageBrush brush = new(new BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)));

                brush.Opacity = 1;
                return brush;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Focuses the item name box on the first activation after flage was cleared, then sets
        /// flage so focus is not taken again.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (this.flage == false)
            {
                FocusCmb();
                this.flage = true;
            }
        }

        private void ItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Double-clicking an invoice row opens ChangeInvoiceForm for that row, with the form
        /// disabled while it is open.
        /// </summary>
        private void InvoiceItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                ChangeInvoiceForm changeInvoices = new ChangeInvoiceForm(_viewModel);
                this.IsEnabled = false;
                changeInvoices.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Right-clicking opens the same edit form as a double-click.
        /// </summary>
        private void InvoiceItemGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail is not null)
            {
                ChangeInvoiceForm changeInvoices = new ChangeInvoiceForm(_viewModel);
                this.IsEnabled = false;
                changeInvoices.ShowDialog();
                this.IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Shows account details for the selected customer in a modal dialog; without a customer,
        /// it shows the select-account message instead.
        /// </summary>
        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            Button refreshButton = (Button)sender;

            if (_viewModel.SelectedTargetAccount is not null)
            {
                DisplayAccountDetailsView view =
                    new DisplayAccountDetailsView(new IxdaLor.ERP.Core.Shared.KeyValuePair
                    {
                        Key = _viewModel.SelectedTargetAccount.AccountId,
                        Value = _viewModel.SelectedTargetAccount.Name
                    })
                    {
                        Background = BackgroundHelper.GetImageBrush(),
                    };

                view.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Messages.SelectAccount);
            }

        }

        /// <summary>
        /// Opens the counterparty report for the selected customer as a tab keyed by account id;
        /// for example, account 42 gives "CounterpartyReport:42".
        /// </summary>
        private void Button_Click_111(object sender, RoutedEventArgs e)
        {
            Button refreshButton = (Button)sender;
            if (_viewModel.SelectedTargetAccount is not null)
            {
                var reportKey = $"CounterpartyReport:{_viewModel.SelectedTargetAccount.AccountId}";
                var panel = IxdaLor.ERP.Wpf.ViewModel.TabPanelViewModel.Current;
                // If a tab with that key is already open, it is brought forward instead of
                // building a second report. When there is no current panel, existing is null and a
                // new tab opens.
                var existing = panel?.WorkspaceTabs.FirstOrDefault(t => t.Key == reportKey);
                if (existing is not null)
                {
                    panel!.SelectedWorkspaceTab = existing;
                    return;
                }

                SupplierReportIndex view =
                    new SupplierReportIndex(new IxdaLor.ERP.Core.Shared.KeyValuePair
                    {
                        Key = _viewModel.SelectedTargetAccount.AccountId,
                        Value = _viewModel.SelectedTargetAccount.Name
                    })
                    {
                        Background = BackgroundHelper.GetImageBrush(),
                    };

                TabHost.Open(reportKey, view, Localization.TranslationSource.Instance["CounterpartyReportTabTitle"], replace: true);

            }
            else
            {
                _services.DisplayMessage(Messages.SelectAccount);
            }
        }

        // Enter on a closed combobox moves focus to the next control.
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With the dropdown open, Enter is left to the combo box so it can commit the
            // highlighted entry.
            if (e.Key != Key.Enter || sender is not ComboBox combo || combo.IsDropDownOpen)
                return;

            e.Handled = true;
            // Wrapped allows the move to wrap around within the focus scope instead of stopping at
            // the last control.
            combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
        }
    }
}
