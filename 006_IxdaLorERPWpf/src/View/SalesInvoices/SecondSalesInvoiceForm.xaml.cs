/*
 * Code-behind for a sales invoice form that is hosted in a tab. It reacts to view-model events by
 * moving focus and scrolling grids, and it maps keyboard shortcuts and buttons to modal edit
 * dialogs for the selected invoice line. One constructor starts a new invoice, optionally seeded
 * with ready-made detail rows, and calls LoadAsync once the control has loaded. The other
 * constructor fetches an existing invoice by id and can close its own tab on request. Item-grid
 * columns are pruned once at construction, by purchase-cost permission and by activity
 * capabilities. After most actions, focus goes back to the item search box TxtItemName.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using DotNetKit.Windows.Controls;

using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Tools;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.View.Shortcomings;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;
using IxdaLor.ERP.Wpf.ViewModel.Workspace;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using System.Data;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.Helpers.Background;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    public partial class SecondSalesInvoiceForm : UserControl, IWindow
    {
        /// <summary>
        /// Used here only to show user messages, such as "item not found" or "select an account".
        /// </summary>
        private ERPServices _services;
        /// <summary>
        /// Created in each constructor and set as DataContext. Every dialog opened from this form
        /// receives this same instance, so edits made in a dialog apply directly to the invoice
        /// shown here.
        /// </summary>
        private readonly SecondFormViewModel _viewModel;
        /// <summary>
        /// TxtItemName_TextChanged clears this flag and TxtItemName_KeyDown sets it. After the text
        /// changes, the next key press only arms the flag, and a later Enter on unchanged text runs
        /// the search or insert logic.
        /// </summary>
        private bool _IsEnter = false;
        /// <summary>
        /// Removed from ItemGrid when the user lacks the ItemPurchaseCost permission. Columns are
        /// matched by the name DataGridUtil.GetName returns, not by header text.
        /// </summary>
        private static readonly string[] CostColumnNames = {
            "itemdgrdAvgBoxPrice", "itemdgrdAvgPicePrice", "itemdgrdLastPurchasePrice",
            "itemdgrdLastPurchasePriceBoxSize", "itemdgrdMaxPurchasePrice",
            "itemdgrdMaxPurchasePriceBoxSize"
        };
        /// <summary>
        /// Hidden when the activity does not allow PackagingUnits. Two names also appear in the
        /// cost list; removal only finds columns that are still present, so the overlap is
        /// harmless.
        /// </summary>
        private static readonly string[] PackagingColumnNames = {
            "itemdgrdBoxQuantity", "itemdgrdBoxPrice", "itemdgrdAvgBoxPrice",
            "itemdgrdMaxPurchasePriceBoxSize", "itemdgrdLastPurchasePriceBoxSize"
        };
        /// <summary>
        /// Hidden when the activity does not allow Inventory.
        /// </summary>
        private static readonly string[] InventoryColumnNames = {
            "itemdgrdCapacity", "itemdgrdLocker", "itemdgrdClassification"
        };
        /// <summary>
        /// Starts a new invoice. The view model must exist before the events are wired and before
        /// InitialSalesItems runs. Column pruning needs InitializeComponent to have built
        /// ItemGrid's columns first.
        /// </summary>
        public SecondSalesInvoiceForm(List<InputDetailGridRow> items)
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new SecondFormViewModel(this);
            DataContext = _viewModel;
            searchRefocused = false;
            // Text typed into the customer and marketer autocomplete boxes is written into the
            // view model's search properties through these settings.
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);
            // For a new invoice, the Loaded event runs LoadAsync and then focuses the search box.
            Loaded += SecondSalesInvoiceForm_Loaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.SelectedItemChange += ViewModel_SelectedItemChange;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            // With a null list, the view model keeps the detail rows it created itself.
            if (items != null)
            {
                InitialSalesItems(items);
            }
            ApplyCostColumnsPermission();
            ApplyActivityColumns();

            // Search options are copied from the application settings every time the form is
            // built, so later changes to the settings reach only newly opened forms.
            _viewModel.IncludeSpace = ERPSettingProperty.SalesSearchIncludeSpace;
            _viewModel.IncludeZeroQuantities = ERPSettingProperty.SalesSearchIncludeZeroQuantity;
            _viewModel.AnyWord = ERPSettingProperty.SalesSearchAnyWord;
        }

        /// <summary>
        /// Opens an existing invoice. Unlike the other constructor, it fetches the invoice on
        /// Loaded, subscribes to the edit-success and close events, and seeds no rows.
        /// </summary>
        public SecondSalesInvoiceForm(Guid salesInvoiceId, bool isEditProcess = false)
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new SecondFormViewModel(salesInvoiceId, this) { IsEditProcess = isEditProcess };
            DataContext = _viewModel;
            searchRefocused = false;
            AutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            MarketerAutoCompleter.Setting = new Controls.AutoCompleteComboBoxSetting(s => _viewModel.SearchMarketerAccount = s);
            Loaded += SecondSalesInvoiceForm_OpenSalesInvoiceLoaded;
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

        /// <summary>
        /// Returns early for users with the permission, so no columns are touched. ToList takes a
        /// snapshot of the matches, because removing columns while enumerating Columns itself would
        /// fail.
        /// </summary>
        private void ApplyCostColumnsPermission()
        {
            if (WpfCurrentUser.Shared.HasPermission(Core.EnumPermission.ItemPurchaseCost))
            {
                return;
            }

            foreach (var column in ItemGrid.Columns
                .Where(c => CostColumnNames.Contains(DataGridUtil.GetName(c)))
                .ToList())
            {
                ItemGrid.Columns.Remove(column);
            }
        }

        /// <summary>
        /// Collects the names to hide from both capabilities into one list before a single removal
        /// pass. For example, if packaging is disallowed and inventory is allowed, only the five
        /// packaging names are searched. A name listed twice causes no harm.
        /// </summary>
        private void ApplyActivityColumns()
        {
            var hidden = new List<string>();
            if (!Activity.Allows(Capability.PackagingUnits))
                hidden.AddRange(PackagingColumnNames);
            if (!Activity.Allows(Capability.Inventory))
                hidden.AddRange(InventoryColumnNames);

            if (hidden.Count == 0)
                return;

            foreach (var column in ItemGrid.Columns
                .Where(c => hidden.Contains(DataGridUtil.GetName(c)))
                .ToList())
            {
                ItemGrid.Columns.Remove(column);
            }
        }

        private void _viewModel_OnEditeInvoiceSucceded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the hosting tab; TabHost finds the tab through this control instance.
        /// </summary>
        private void FramePopulatedHander(object sender, EventArgs e)
        {
            TabHost.CloseHost(this);
        }

        /// <summary>
        /// The invoice fetch is awaited first, so focus is set only after the loaded data is bound.
        /// </summary>
        private async void SecondSalesInvoiceForm_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
        }

        /// <summary>
        /// Shows a modal list of the items that share the scanned barcode. The item the user picks
        /// is passed to SetSelectedItem through Window_OnSelectItem.
        /// </summary>
        private void ViewModel_OpenItemsSameBarcodeView(object sender, ObservableCollection<KeyValuePair> e)
        {
            var window = new ItemsSameBarcodView(e);
            window.OnSelectItem += Window_OnSelectItem;
            window.ShowDialog();
        }

        private async void Window_OnSelectItem(object sender, KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }
     
        /// <summary>
        /// Scrolls the invoice grid so that the line just added stays visible.
        /// </summary>
        private void _viewModel_OnItemAdded(object sender, EventArgs e)
        {
           if(_viewModel.SelectedSalesDetail is not null)
            {
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);
            }
        }

        /// <summary>
        /// Scrolls the search-result grid so that the highlighted result stays visible.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object sender, EventArgs e)
        {
            if (_viewModel.SelectedItem is not null)
            {
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
            }
        }

        /// <summary>
        /// When Directinsertion is off, focus moves to the quantity box so the user can type a
        /// quantity before inserting. When it is on, the row is inserted at once with the current
        /// quantity.
        /// </summary>
        private async void ViewModel_SelectedItemChange()
        {
            if (!_viewModel.Directinsertion)
            {
                TxtInsertQuantity.Focus();
                TxtInsertQuantity.SelectAll();
            }
            else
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

        private async void SecondSalesInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            FocusCmb();
        }

        /// <summary>
        /// Focuses the item search text box and selects its text, so the next keystrokes replace
        /// the previous search.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        /// <summary>
        /// The focus change is queued at Background priority, so the autocomplete box commits its
        /// selection first. With no account chosen, focus stays. Otherwise it moves to the marketer
        /// box when that box is visible, or to the item search.
        /// </summary>
        private void AutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (_viewModel.SelectedTargetAccount is null)
                    {
                        return;
                    }
                        

                    if (_viewModel.IsMarketerVisible)
                    {
                        
                        MarketerAutoCompleter.Focus();
                    }
                    else
                    {
                        FocusCmb();                        
                    }
                }, DispatcherPriority.Background);

            }
        }

        /// <summary>
        /// Deferred like the customer box, so the marketer selection is committed before focus
        /// returns to the item search.
        /// </summary>
        private void MarketerAutoCompleter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                Dispatcher.BeginInvoke(FocusCmb, DispatcherPriority.Background);               
            }
        }

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public List<object> GetControles()
        {
            return new();
        }

        /// <summary>
        /// Opens the payment-method dialog modally on the shared view model.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var window = new PaymentMethodWindow(_viewModel);

            window.ShowDialog();
        }

        /// <summary>
        /// Shortcut keys form an else-if chain, and the first matching branch wins. F1, F2, F3 and
        /// F5 edit the selected invoice line, F4 runs the cash command, F9 switches measure units
        /// and Delete removes a line. For F9, the LastItem branch is checked before grid selection
        /// and before a selected invoice line.
        /// </summary>
        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if(e.Key == Key.F1 && _viewModel.SelectedSalesDetail != null)
            {
                e.Handled = true;
                ChangeDetailsQuantity window = new(_viewModel);
                // Disabling the form blocks input while the modal dialog is open. ShowDialog
                // returns only when the dialog closes, and the form is then re-enabled and the
                // search box refocused.
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F3 && _viewModel.SelectedSalesDetail != null)
            {
                e.Handled = true;
                OpenSplitDialog();
            }
            else if(e.Key == Key.F2 && _viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsPrice window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if(e.Key == Key.F9 && _viewModel.LastItem != null)
            {
                // Picks the first unit whose Id differs from the current one. With units A and B,
                // repeated F9 presses alternate A, B, A. With more units, the first different unit
                // in list order is chosen.
                if (_viewModel.SelectedItemUnit is not null)
                {
                    // With a single unit there is nothing to switch to.
                    if (_viewModel.ItemMeasureUnits.Count > 1)
                    {
                        _viewModel.SelectedItemUnit = _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();
                    }
                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }
                return;
            }
            else if(e.Key == Key.F9 && ItemGrid.SelectedItem != null)
            {
                // With zero or one unit there is nothing to switch to, so the key is ignored.
                if (_viewModel.ItemMeasureUnits.Count() <= 1)
                    return;

                if (_viewModel.SelectedItemUnit is not null)
                {
                    _viewModel.SelectedItemUnit = _viewModel.ItemMeasureUnits.Where(i => i.Id != _viewModel.SelectedItemUnit.Id).FirstOrDefault();
                }
                else
                {
                    _viewModel.SelectedItemUnit = _viewModel.SelectedItemUnit;
                }             
            }
            else if(e.Key == Key.F9 && _viewModel.SelectedSalesDetail != null)
            {
                // Changes the measure unit of the selected invoice line instead of the search
                // selection.
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
                FocusCmb();                
            }
            else if (e.Key == Key.F9 && _viewModel.SelectedSalesDetail == null && _viewModel.LastItem != null)
            {
                if (_viewModel.SelectedItemUnit is not null)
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
                ChangeDetailsDiscount window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
            else if (e.Key == Key.F4)
            {
                // F4 runs the cash command whether or not a line is selected.
                await _viewModel.CashCommand.ExecuteAsync();                
            }            
            else if(e.Key == Key.Delete && _viewModel.SelectedSalesDetail != null && !TxtInsertQuantity.IsFocused)
            {
                if(_viewModel.SelectedItemUnit is not null)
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
        /// Button version of the F1 quantity dialog. Nothing happens when no invoice line is
        /// selected.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsQuantity window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        private void BtnSplitDetail_Click(object sender, RoutedEventArgs e)
        {
            OpenSplitDialog();
        }

        /// <summary>
        /// Shared by F3 and the split button. When PrepareSplit returns false, no dialog opens and
        /// focus is left where it was.
        /// </summary>
        private void OpenSplitDialog()
        {
            if (!_viewModel.PrepareSplit())
                return;

            SplitDetailWindow window = new(_viewModel);
            IsEnabled = false;
            window.ShowDialog();
            IsEnabled = true;
            FocusCmb();
        }
        /// <summary>
        /// Button version of the F2 price dialog.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsPrice window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Button version of the F9 unit change for the selected invoice line.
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
        /// Button version of the F5 discount dialog.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeDetailsDiscount window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// CanDisplayItems decides which list the arrow keys move through: the search results, or
        /// the invoice lines. Up passes true and Down passes false. When the list is empty, the
        /// method returns before doing anything.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.CanDisplayItems)
            {
                if (_viewModel.ItemRows.Count == 0)
                    return;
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
            else
            {
                if (_viewModel.SalesDetailRows.Count == 0)
                    return;

                if (e.Key == Key.Up)
                {
                    _viewModel.ChangeSelectedSalesItem(true);
                }
                else if (e.Key == Key.Down)
                {
                    _viewModel.ChangeSelectedSalesItem(false);
                }
                // Runs for every key in invoice-line mode and moves the caret to the end, so arrow
                // navigation never leaves part of the search text selected.
                TxtItemName.Select(TxtItemName.Text.Length, 0);
            }
        }

        /// <summary>
        /// When the whole text is digits, it is treated as a barcode. char.IsDigit also accepts
        /// other Unicode decimal digits, such as Arabic-Indic numerals. Text like "12a" skips this
        /// path and only processes the highlighted result.
        /// </summary>
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (_IsEnter == true)
            {
                if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.SearchItemName))
                {
                    if (_viewModel.SearchItemName.All(char.IsDigit))
                    {
                        e.Handled = true;
                        // Waits for any running search, so ItemRows reflects the typed code before
                        // its count is checked.
                        await _viewModel.WaitForCurrentSearchAsync();
                        // With exactly one match, that row is selected and processed. Any other
                        // count falls back to a direct barcode lookup.
                        if (_viewModel.ItemRows.Count == 1)
                        {
                            _viewModel.SelectedItem = _viewModel.ItemRows.First();
                            await _viewModel.OnSelectedItemChange();
                        }
                        else
                        {
                            var Exceptional = await _viewModel.GetItemByBarCodeAsync();
                            // A false lookup result clears the results, resets the count and shows
                            // the not-found message. The text is reselected only when
                            // CmbBarcodeVisibility is true.
                            if (!Exceptional)
                            {
                                _viewModel.ItemRows.Clear();
                                _viewModel.ItemsCount = 0;
                                _services.DisplayMessage(Messages.ItemNotFoundOrNotExistInInventory);
                                if (_viewModel.CmbBarcodeVisibility)
                                {
                                    TxtItemName.SelectAll();
                                    TxtItemName.Focus();
                                }
                            }
                            else
                            {
                                if (_viewModel.Directinsertion)
                                {
                                    await _viewModel.InsertSalesDetailRowAsync();
                                    // A positive InsertQuantity after insertion means the row went
                                    // in, so focus goes back to the search box. The result list is
                                    // cleared either way.
                                    if (_viewModel.InsertQuantity > 0)
                                    {
                                        TxtItemName.Focus();
                                    }
                                    _viewModel.ItemRows.Clear();
                                    _viewModel.ItemsCount = 0;
                                }
                            }
                        }
                        // Returning here keeps the same Enter from also going through the
                        // highlighted-result path below.
                        return;
                    }
                }
                if (e.Key == Key.Enter && _viewModel.SelectedItem is not null)
                {
                    await _viewModel.OnSelectedItemChange();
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
        /// When RequireSalesPriceStop is set and the price box is enabled, Enter moves on to the
        /// price box instead of inserting; NewPrice_KeyDown then performs the insert. After an
        /// insert, a positive InsertQuantity sends focus back to the search box. Otherwise the
        /// quantity text stays selected for correction.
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
        /// Replaces the detail collection and sums the NetValue of the rows. TotalValue is set
        /// equal to that sum, so two rows of 100 and 50 give 150 for both values.
        /// </summary>
        private void InitialSalesItems(List<InputDetailGridRow> items)
        {
            _viewModel.SalesDetailRows = new ObservableCollection<InputDetailGridRow>(items);
            _viewModel.NetValue = _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue = _viewModel.NetValue;
        }

        /// <summary>
        /// The view model processes the current search selection after this handler is called.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                var rowView = (sender as DataGrid).SelectedItem as DataRowView;
                if (rowView != null)
                {
                    var id = Convert.ToInt32(rowView["Id"].ToString());

                }
            }
            await _viewModel.OnSelectedItemChange();
        }

        /// <summary>
        /// Opens the short customer form modally. A customer created there is added and selected
        /// through ShortCreateCustomer_OnSuccessCreate.
        /// </summary>
        private void BtnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            var window = new CustomerShortFormView();
            window.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            window.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// Opens the item edit view for the key of the highlighted search result. Nothing happens
        /// when no result is selected.
        /// </summary>
        private void BtnItemView_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            OpenViewHelper.OpenAppropriateEditItemView(_viewModel.SelectedItem.Item.Key);
        }

        /// <summary>
        /// Opens the barcode form modally for the highlighted item, then refocuses the search box.
        /// </summary>
        private void BtnItemViewBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedItem == null)
                return;
            var window = new BarcodeFormView(_viewModel.SelectedItem.Item.Key);
            window.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// Adds the new customer to the account list before selecting it, so the selection refers
        /// to an entry the list contains.
        /// </summary>
        private void ShortCreateCustomer_OnSuccessCreate(object sender, SuccessCreateEventArgs e)
        {
            _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }

        /// <summary>
        /// Enter is marked handled so the grid does not move down a row, and the highlighted item
        /// is then processed.
        /// </summary>
        private async void ItemGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var originalSource = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter && originalSource != null)
            {
                e.Handled = true;
                await _viewModel.OnSelectedItemChange();
            }
        }

        private void Button_PrintSalesInvoice(object sender, RoutedEventArgs e)
        {
            var window = new SalesInvoiceReport(_viewModel, Helpers.Reports.ShipDocumentKind.Invoice);
        }

        /// <summary>
        /// Clearing searchRefocused means the next Window_Activated call puts focus back in the
        /// search box.
        /// </summary>
        private void Button_SalesInvoicesIndex(object sender, RoutedEventArgs e)
        {
            searchRefocused = false;
            TabHost.Open("SalesInvoicesIndex", new SalesInvoicesIndex(), TranslationSource.Instance["SalesWindowTitle"]);
        }

        /// <summary>
        /// Opens the shortcomings dialog modally, with a view model built from this form.
        /// </summary>
        private void Button_ItemNearFinishIndex(object sender, RoutedEventArgs e)
        {
            var window = new ShortcomingForm(new IxdaLor.ERP.Wpf.ViewModel.Shortcomings.IndexViewModel(this));
            window.ShowDialog();
        }
        private void TxtInsertQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Enter inserts the row, focusing the search box on success or reselecting the price
        /// otherwise. Tab moves focus to the insert button.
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
            if(e.Key == Key.Tab)
            {
                btnInsert.Focus();
            }
        }
        /// <summary>
        /// Opens the recovered-sales view and clears the flag, so activation refocuses the search
        /// box.
        /// </summary>
        private void Button_recovarySalesInvoice(object sender, RoutedEventArgs e)
        {
            searchRefocused = false;
            OpenViewHelper.OpenAppropriateRecoveredSaleView();
        }
        private void TxtItemName_TextChanged(object sender, TextChangedEventArgs e)
        {
            _IsEnter = false;
        }

        /// <summary>
        /// Loads the background image from the application's pack resources and returns null if
        /// creating the brush throws.
        /// </summary>
        static ImageBrush GetImageBrush()
        {
            try
            {
                var backgroundImageBrush = new ImageBrush
                {
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.RelativeOrAbsolute)),
                    Opacity = 1,
                };
                return backgroundImageBrush;

            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Makes Window_Activated move focus to the search box only on the first activation after
        /// the flag is cleared, so later activations leave the user's focus alone.
        /// </summary>
        private bool searchRefocused = false;
        private void Window_Activated(object sender, EventArgs e)
        {
            if (searchRefocused == false)
            {
                FocusCmb();
                searchRefocused = true;
            }
        }

        private void ItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Opens the combined line-edit dialog for the selected invoice line, with the form
        /// disabled while it is open.
        /// </summary>
        private void InvoiceItemGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeInvoiceForm window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// A right-button press opens the same line-edit dialog as a double click.
        /// </summary>
        private void InvoiceItemGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                ChangeInvoiceForm window = new(_viewModel);
                IsEnabled = false;
                window.ShowDialog();
                IsEnabled = true;
                FocusCmb();
            }
        }

        /// <summary>
        /// Opens the account details dialog modally for the selected customer, using its AccountId
        /// and Name. Without a selected customer, it asks the user to select an account.
        /// </summary>
        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            if (_viewModel.SelectedTargetAccount != null)
            {
                DisplayAccountDetailsView view = new DisplayAccountDetailsView(new Core.Shared.KeyValuePair() { Key = _viewModel.SelectedTargetAccount.AccountId, Value = _viewModel.SelectedTargetAccount.Name });
                view.Background = Helpers.Background.BackgroundHelper.GetImageBrush();
                view.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Messages.SelectAccount);
            }
        }

        /// <summary>
        /// Each counterparty report tab is keyed by account, for example "CounterpartyReport:"
        /// followed by the AccountId. An open tab with that key is brought forward instead of
        /// opening a duplicate. When TabPanelViewModel.Current is null, the lookup yields null and
        /// a new tab is opened.
        /// </summary>
        private void Button_Click_111(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            if (_viewModel.SelectedTargetAccount != null)
            {
                var reportTabKey = $"CounterpartyReport:{_viewModel.SelectedTargetAccount.AccountId}";
                var viewModel = TabPanelViewModel.Current;
                var existingReportTab = viewModel?.WorkspaceTabs
                    .FirstOrDefault(t => t.Key == reportTabKey);
                if (existingReportTab is not null)
                {
                    viewModel!.SelectedWorkspaceTab = existingReportTab;
                }
                else
                {
                    SupplierReportIndex window = new SupplierReportIndex(new Core.Shared.KeyValuePair() { Key = _viewModel.SelectedTargetAccount.AccountId, Value = _viewModel.SelectedTargetAccount.Name });
                    window.Background = Helpers.Background.BackgroundHelper.GetImageBrush();
                    TabHost.Open(reportTabKey, window, TranslationSource.Instance["CounterpartyReportTabTitle"]);
                }
            }
            else
            {
                _services.DisplayMessage(Messages.SelectAccount);
            }
        }


        /// <summary>
        /// Enter on a closed combo box moves focus to the next control, wrapping around at the end.
        /// While the dropdown is open, Enter is left to the combo box so it can commit the choice.
        /// </summary>
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || sender is not ComboBox combo || combo.IsDropDownOpen)
            {
                return;
            }

            e.Handled = true;
            combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
        }
    }
}
