/*
 * Drives the inventory details screen. It loads the inventory list, suggests items and accounts as
 * the user types, and runs a filtered search that fills the grid. From the grid it can record a
 * recovered purchase for one row, change a row's expiry date, collect checked rows as sale-invoice
 * lines, or export to Excel. Each server call opens its own session with
 * _services.InitializeAsync(false) inside a using block, shows invalid responses through
 * DisplayMessage, and logs exceptions instead of rethrowing them. LoadAsync must finish before
 * SearchAsync can pass its inventory check. CreateAsync needs a payment account, which only
 * PrelodRecoveredPurchaseAsync assigns.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using FilterModel = IxdaLor.ERP.Core.Models.InventoryDetails.FilterModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Converter;
using IxdaLor.ERP.Wpf.Extentions.InventoryDetails;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory
{
    /// <summary>
    /// Holds all state bound by the screen. Each property setter stores its value and then calls
    /// OnPropertyChange.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Created once per view model from the window. It provides sessions, messages, logging,
        /// the export dialog and the idempotent execution used by SafeCreateAsync.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// The shared current user supplies the Id written into a recovered purchase and the
        /// permission checked by CanView.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<InventoryDetailsGridRow> _inventoryDetailsGridRows = new();
        private InventoryDetailsGridRow _invoiceSelectedRow;
        private ObservableCollection<PurchaseItemModel> _itemRows = new();
        private string _itemSeacrchValue;
        private PurchaseItemModel _itemSelectedRow;
        private bool _isDropDown;
        private ObservableCollection<KeyValuePair> _inventoryRows = new();
        private KeyValuePair _inventorySelectedRow;
        private bool _isSearchEnabled = true;
        private string _itemBarcode;
        /// <summary>
        /// Starts in barcode mode, which matches _cmbBarcodeVisibility true and _cmbNameVisibility
        /// false, the same pairing the SelectedProductSearch setter produces for ByBarcode.
        /// </summary>
        private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
        private bool _cmbBarcodeVisibility = true;
        private bool _cmbNameVisibility;
        private InventoryDisplayType _displayType;
        private bool _canRecovry;
        private bool _isByGroupWithoutDate;
        private bool _canExcute = true;
        private readonly bool IsPrint = ERPSettingProperty.PrintRecoveredPurchases;
        /// <summary>
        /// Written as System.DateTime because the class's DateTime property would otherwise hide
        /// the type name. Defaults to today's date with the time part dropped.
        /// </summary>
        private DateTime _recoverDate = System.DateTime.Now.Date;
        /// <summary>
        /// Unlike the other collections this one starts null and is only assigned by
        /// PrelodRecoveredPurchaseAsync.
        /// </summary>
        private ObservableCollection<KeyValuePair> _paymentAccounts;
        private KeyValuePair _selectedPaymentAccount;
        private decimal _paidValue;
        private ObservableCollection<KeyValuePair> _accountRows = new();
        private DateTime? _startDate;
        private DateTime? _endDate;
        private KeyValuePair _accountSelectedRow;
        private DateTime? _dateTime;
        private string _accountSeacrchValue;
        #endregion

        #region Ctor

        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            // All four commands share CanView as their can-execute check, so a user without that
            // single permission can run none of them.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            SafeCreateCommand = new RelayCommand(SafeCreateAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            ExportCommand = new RelayCommand(ExportAsync, CanView);
            // The first token for SafeCreateCommand. Only ClearAsync replaces it, after a
            // successful create.
            IdempotentId = Guid.NewGuid();
        }
        #endregion

        #region Public Properties

        public RelayCommand ClearSearchCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand SafeCreateCommand { get; }
        public RelayCommand ExportCommand { get; }
        public Guid IdempotentId { get; private set; }
        /// <summary>
        /// Get/Set Can Save
        /// </summary>
        public bool CanExcute
        {
            get
            {
                return _canExcute;
            }

            set
            {
                _canExcute = value;
                OnPropertyChange();
            }
        }
        public bool CanRecovry
        {
            get
            {
                return _canRecovry;
            }

            set
            {
                _canRecovry = value;
                OnPropertyChange();
            }
        }
        public DateTime? DateTime
        {
            get
            {
                return _dateTime;
            }

            set
            {
                _dateTime = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Get/Set RecoverDate
        /// </summary>
        public DateTime RecoverDate
        {
            get
            {
                return _recoverDate;
            }

            set
            {
                _recoverDate = value;
                OnPropertyChange();
            }
        }

        public ObservableCollection<InventoryDetailsGridRow> InventoryDetailsGridRows
        {
            get => _inventoryDetailsGridRows;
            set
            {
                _inventoryDetailsGridRows = value;
                OnPropertyChange();
            }
        }
        public InventoryDetailsGridRow InvoiceSelectedRow
        {
            get => _invoiceSelectedRow;
            set
            {
                _invoiceSelectedRow = value;
                OnPropertyChange();
                // Selecting a row copies its ItemExpiryDate into DateTime, so the expiry editor
                // starts from the row's stored value. Clearing the selection leaves DateTime as it
                // was.
                if (InvoiceSelectedRow!=null)
                {
                    DateTime = InvoiceSelectedRow.ItemExpiryDate;
                }
            }
        }
        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get => _inventoryRows;
            set
            {
                _inventoryRows = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair InventorySelectedRow
        {
            get => _inventorySelectedRow;
            set
            {
                _inventorySelectedRow = value;
                OnPropertyChange();
            }
        }
        public DateTime? StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                _startDate = value;
                OnPropertyChange();
            }
        }
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                _endDate = value;
                OnPropertyChange();
            }
        }

        public string ItemSeacrchValue
        {
            get { return _itemSeacrchValue; }

            set
            {
                // Acts only when the text really changes, so assigning the same text again does
                // not start another query.
                if (ItemSeacrchValue != value)
                {
                    _itemSeacrchValue = value;
                    OnPropertyChange();
                    if (!string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        // Text equal to the selected item's value starts no query. FilterItemAsync
                        // clears ItemSelectedRow, so querying here would drop that selection.
                        if (ItemSelectedRow?.Item.Value != value)
                        {
                            // The query is not awaited, so the setter returns at once.
                            // FilterItemAsync catches and logs its own exceptions.
                            _ = FilterItemAsync().GetAwaiter();
                        }
                    }
                    // Blank text empties the suggestions and closes the dropdown. ItemSelectedRow
                    // is kept, so SearchAsync still filters by it.
                    if(string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        ItemRows.Clear();
                        IsDropDown = false;
                    }
                }
            }
        }
        public PurchaseItemModel ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                _itemSelectedRow = value;
                OnPropertyChange();
                // Picking an item closes the dropdown. Setting null leaves IsDropDown unchanged.
                if (ItemSelectedRow != null)
                {
                    IsDropDown = false;
                }
            }
        }
        public ObservableCollection<PurchaseItemModel> ItemRows
        {
            get { return _itemRows; }
            set
            {
                _itemRows = value;
                OnPropertyChange();
            }
        }
        public bool IsDropDown
        {
            get { return _isDropDown; }
            set
            {
                _isDropDown = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// 1 تفعيل البحث
        /// </summary>
        public bool IsSearchEnabled
        {
            get { return _isSearchEnabled; }
            set
            {
                _isSearchEnabled = value;
                OnPropertyChange();
            }
        }
        public InventoryDisplayType SelectedDisplayType
        {
            get { return _displayType; }
            set
            {
                _displayType = value;
                OnPropertyChange();
            }
        }
        public string ItemBarcode
        {
            get { return _itemBarcode; }
            set
            {
                _itemBarcode = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Get Product Search Type
        /// </summary>
        public ProductSearch SelectedProductSearch
        {
            get
            {
                return _selectedProductSearch;
            }

            set
            {
                _selectedProductSearch = value;
                // Changing mode clears both the typed name and the barcode, so a value entered for
                // one mode never reaches the other. Clearing ItemSeacrchValue from non-null text
                // also empties ItemRows through its setter. ItemSelectedRow is not cleared here.
                ItemSeacrchValue = null;
                ItemBarcode = null;
                // ByBarcode shows only the barcode box, and any other mode shows only the name
                // box, so exactly one of the two is visible.
                if (SelectedProductSearch == ProductSearch.ByBarcode)
                {
                    CmbBarcodeVisibility = true;
                    CmbNameVisibility = false;
                }
                else
                {
                    CmbNameVisibility = true;
                    CmbBarcodeVisibility = false;
                }
            }
        }
        /// <summary>
        /// Get/Set SearchBarcodeVisibility
        /// </summary>
        public bool CmbBarcodeVisibility
        {
            get
            {
                return _cmbBarcodeVisibility;
            }

            set
            {
                _cmbBarcodeVisibility = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Get/Set SearchNameVisibility
        /// </summary>
        public bool CmbNameVisibility
        {
            get
            {
                return _cmbNameVisibility;
            }

            set
            {
                _cmbNameVisibility = value;
                OnPropertyChange();
            }
        }
        public string AccountSeacrchValue
        {
            get { return _accountSeacrchValue; }

            set
            {
                if (AccountSeacrchValue != value)
                {
                    _accountSeacrchValue = value;
                    OnPropertyChange();
                    // Blank text starts no query. Unlike the item search, it leaves AccountRows
                    // and AcountSelectedRow as they are.
                    if (!string.IsNullOrWhiteSpace(AccountSeacrchValue))
                    {
                        // Typed text that equals the selected account's Value starts no new query.
                        if (AcountSelectedRow?.Value != value)
                        {
                            _ = FilterAccountAsync().GetAwaiter();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 4 قائمة الحسابات
        /// </summary>
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get { return _accountRows; }
            set
            {
                _accountRows = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// 5 سجل الحساب المختار
        /// </summary>
        public KeyValuePair AcountSelectedRow
        {
            get => _accountSelectedRow;
            set
            {
                _accountSelectedRow = value;
                OnPropertyChange();
            }
        }
        public bool IsByGroupWithoutDate
        {
            get
            {
                return _isByGroupWithoutDate;
            }

            set
            {
                _isByGroupWithoutDate = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Get/Set PaymentAccounts
        /// </summary>
        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get
            {
                return _paymentAccounts;
            }

            set
            {
                _paymentAccounts = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Get/Set SelectedPaymentAccount
        /// </summary>
        public KeyValuePair SelectedPaymentAccount
        {
            get
            {
                return _selectedPaymentAccount;
            }

            set
            {
                _selectedPaymentAccount = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Get/Set PaidValue
        /// </summary>
        public decimal PaidValue
        {
            get
            {
                return _paidValue;
            }

            set
            {
                _paidValue = value;
                OnPropertyChange();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Events For Close Form
        /// </summary>
        public event EventHandler CloseFrom;
        #endregion
        #region Public Methods
        /// <summary>
        /// Get All Inventorys
        /// </summary>
        /// <returns></returns>
        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.Inventory.IndexDetailsAsync();
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        return;
                    }
                    // Appends a Guid.Empty entry after the server list and then selects it. By
                    // default SearchAsync therefore sends Guid.Empty as SearchInventoryId.
                    InventoryRows.Replace(result.Model.Inventorys);

                    InventoryRows
                        .Add(
                            new KeyValuePair
                            {
                                Key = Guid.Empty,
                                Value = TranslationSource.Instance["InventoryFilterAllOption"]
                            });

                    InventorySelectedRow = InventoryRows
                        .Where(i => i.Key == Guid.Empty).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(IndexViewModel)} / {nameof(LoadAsync)} ", null, e);
            }
        }
        /// <summary>
        /// فلترة وجلب حسابات العملاء بناءا على الاسم الاول
        /// </summary>
        /// <returns></returns>
        private async Task FilterAccountAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.PurchaseInvoice.FilterAccountMAsync(AccountSeacrchValue);
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        return;
                    }
                    AccountRows.Replace(result.Model);
                }
            }
            catch (Exception e)
            {
                _services.LogError($"PurchaseInvoice / {nameof(FilterAccountAsync)} ", null, e);
            }

        }
        /// <summary>
        /// Filter Inventorys
        /// </summary>
        /// <returns></returns>
        public async Task SearchAsync()
        {
            // IsSearchEnabled also acts as a re-entrancy guard. It is cleared before the request
            // and restored on the invalid, success and exception paths, so a search started while
            // another runs returns at once.
            if (!IsSearchEnabled)
            {
                return;
            }
            // Stays null until LoadAsync has succeeded, so searching before that only shows a
            // message.
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            IsSearchEnabled = false;
            // Takes a snapshot of the filter. The item filter uses the chosen suggestion's Value,
            // not the typed text, so text typed without picking an item adds no item filter. The
            // barcode is sent as typed, together with the search mode.
            FilterModel model = new()
            {
                StartDate = StartDate,
                EndDate = EndDate,
                SearchItem = ItemSelectedRow?.Item.Value,
                AccountId = AcountSelectedRow?.Key,
                SearchInventoryId = InventorySelectedRow.Key,
                DisplayType = SelectedDisplayType,
                ItemBarcode = ItemBarcode,
                SelectedProductSearch = SelectedProductSearch
            };
            // Recovery is allowed only for the ByInvoice display, and the grouping flag is set
            // only for ByGroup. Both flags are set before the request, so they change even when it
            // fails.
            if (SelectedDisplayType == InventoryDisplayType.ByInvoice)
            {
                CanRecovry = true;
            }
            else
            {
                CanRecovry = false;
            }
            if (SelectedDisplayType == InventoryDisplayType.ByGroup)
            {
                IsByGroupWithoutDate = true;
            }
            else
            {
                IsByGroupWithoutDate = false;
            }
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.Inventory.IndexDetailsAsync(model);
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        IsSearchEnabled = true;
                        return;
                    }
                    // Converts the result to grid rows with ToGrid and replaces the grid contents
                    // before search is enabled again.
                    InventoryDetailsGridRows.Replace(result.Model.ToGrid());
                    IsSearchEnabled = true;
                }
            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(IndexViewModel)} / {nameof(SearchAsync)} ", null, e);
                IsSearchEnabled = true;
            }
        }

        /// <summary>
        /// اخذ الفواتير والاصناف المحددة
        /// </summary>
        /// <returns></returns>
        public List<InputDetailGridRow> GetSelectedItems()
        {
            // Only rows checked through IsSelected are taken, in grid order, so no checked rows
            // gives an empty list. IsSelectSmallInvoice decides whether each row becomes a small
            // or a big sale-invoice line.
            var selectedRows = InventoryDetailsGridRows.Where(i => i.IsSelected).ToList();
            if (!InventoryDetailConverter.IsSelectSmallInvoice())
            {
                return selectedRows.Select(i => InventoryDetailConverter.ConvertToBigSaleInvoice(i)).ToList();
            }
            return selectedRows.Select(i => InventoryDetailConverter.ConvertToSmallSaleInvoice(i)).ToList();
        }
        /// <summary>
        /// فلترة وجلب الاصناف
        /// </summary>
        /// <returns></returns>
        private async Task FilterItemAsync()
        {
            try
            {
                // Drops the previous selection first so SearchAsync cannot use an item that no
                // longer matches the text. Because the setter only reacts to non-null values, this
                // does not change IsDropDown.
                ItemSelectedRow = null;
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.Inventory.FilterItemAsync(ItemSeacrchValue);
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        return;
                    }
                    ItemRows.Replace(result.Model);
                    // The dropdown opens only when at least one match comes back. An empty result
                    // closes it.
                    if (result.Model.Count > 0)
                    {
                        IsDropDown = true;
                    }
                    else
                    {
                        IsDropDown = false;
                    }

                }
            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(FilterItemAsync)} ", null, e);
            }

        }

        /// <summary>
        /// Update Invoice Expielation Date 
        /// </summary>
        /// <returns></returns>
        public async Task UpdateExpirationDateAsync()
        {
            try
            {
                // The expiry date belongs to a grid row, so without a selection nothing is sent.
                if (InvoiceSelectedRow == null)
                {
                    _services.DisplayMessage(TranslationSource.Instance["SelectShipmentFirstMessage"]);
                    return;
                }
                using (var app = await _services.InitializeAsync(false))
                {
                    // Sends the row's Id with the current DateTime value, which may be null. The
                    // response message is shown whether or not it is valid.
                    var result = await app.Inventory.UpdateExpirationDateAsync(InvoiceSelectedRow.Id, DateTime);
                    _services.DisplayMessage(result);
                    if (!result.IsValid)
                    {
                        return;
                    }
                    // Updates the local row only after the server accepts the change, so the grid
                    // matches the stored date without running a new search.
                    InvoiceSelectedRow.ItemExpiryDate = DateTime;
                }
            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(UpdateExpirationDateAsync)} ",null, e);
            }
        }

        /// <summary>
        /// Get Item By Barcode
        /// </summary>
        /// <returns></returns>
        public async Task GetItemByBarCodeAsync()
        {
            try
            {
                // Declared outside the using block so the session is disposed before the response
                // is handled.
                Response<PurchaseItemModel> result;
                using (var app = await _services.InitializeAsync(false))
                {
                    result = await app.Inventory.GetItemByBarCodeAsync(ItemBarcode);
                }
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }
                ItemSelectedRow = result.Model;
                // Re-enables the search once an item has been found by barcode.
                IsSearchEnabled = true;
            }
            catch (Exception e)
            {
                // Logs the barcode that was searched along with the exception.
                _services.LogError($"Inventory / FormViewModel / {nameof(GetItemByBarCodeAsync)} ", ItemBarcode, e);

            }

        }/// <summary>
         /// Clear Search
         /// </summary>
         /// <returns></returns>
        public async Task ClearSearchAsync()
        {
            // Resets the item, barcode and account filters and empties the grid. Dates, inventory,
            // display type and AccountSeacrchValue keep their values. The null search text also
            // empties ItemRows through its setter.
            ItemSeacrchValue = null;
            ItemBarcode = null;
            ItemSelectedRow = null;
            AcountSelectedRow = null;
            InventoryDetailsGridRows.Clear();
            // Gives the async method an await, since all of its work above runs synchronously.
            await Task.CompletedTask;
        }
        #endregion

        #region Private Methods
        #region Command
        private async Task SafeCreateAsync()
        {
            // Captures the current token and hands it with CreateAsync to SafeExcuteAsync.
            // CreateAsync ignores any token that no longer equals IdempotentId, so a call made
            // with an old token does nothing once ClearAsync has renewed it.
            var idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }
        #endregion Command
        /// <summary>
        /// Get PreloadRecoveredPurchaseAsync
        /// </summary>
        /// <returns></returns>
        public async Task PrelodRecoveredPurchaseAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.Inventory.PrelodRecoveredPurchaseAsync();
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        return;
                    }
                    // Replaces the whole collection, then preselects the treasury account from
                    // settings. If none matches, SelectedPaymentAccount becomes null and
                    // CreateAsync refuses with SelectTreasury.
                    PaymentAccounts = new ObservableCollection<KeyValuePair>(result.Model);
                    SelectedPaymentAccount = PaymentAccounts.Where(a => a.Key == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(IndexViewModel)} / {nameof(PrelodRecoveredPurchaseAsync)} ", null, e);
            }
        }
        /// <summary>
        /// Create New Data
        /// </summary>
        /// <param name="idempotentId"></param>
        /// <returns></returns>
        public async Task CreateAsync(Guid idempotentId)
        {
            // A stale token returns before CanExcute is touched, so it never disables the button.
            if (idempotentId != IdempotentId) { return; }
            try
            {
                // Disabled for the whole attempt. The finally block re-enables it on every path,
                // including the validation returns below.
                CanExcute = false;
                if (InvoiceSelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectItem);
                    return;
                }
                if (SelectedPaymentAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectTreasury);
                    return;
                }
                // Zero is accepted and only negative amounts are rejected. For example, PaidValue
                // 0 goes through while -1 shows PaidValueShouldBeZeroOrMore.
                if (PaidValue<0)
                {
                    _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }

                // The purchase is tied to the selected grid row's Id, the chosen payment account,
                // the current user and RecoverDate, which defaults to today.
                RecoveredPurchaseInputModel model = new()
                {
                    InvoiceDetailId = InvoiceSelectedRow.Id,
                    PaymentAccountId = SelectedPaymentAccount.Key,
                    PaidValue = PaidValue,
                    UserId = _currentUser.Id,
                    Date = RecoverDate
                };

                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.Inventory.CreateRecoveredPurchaseAsync(model);
                    _services.DisplayMessage(result);
                    if (!result.IsValid)
                    {
                        return;
                    }
                    // On success the order matters. The row is removed while InvoiceSelectedRow
                    // still refers to it, CloseFrom is raised with null arguments, and the report
                    // opens with the returned model. Only then does ClearAsync null the selection
                    // and renew the token.
                    InventoryDetailsGridRows.Remove(InvoiceSelectedRow);
                    CloseFrom?.Invoke(this, null);
                    RecoveredPurchaseReport rp = new(result.Model);
                    rp.Show();
                    await ClearAsync();

                }
            }
            catch (Exception e)
            {
                // Logs the selected row as context. It may already be null if the failure came
                // after ClearAsync.
                _services.LogError("Inventory / CreateRecoveredPurchaseAsync ", InvoiceSelectedRow, e);
            }
            finally
            {
                CanExcute = true;
            }
        }

        private async Task ClearAsync()
        {
            // A new token makes any token captured before this point stale. Nulling the selection
            // leaves DateTime alone, because that setter only copies for non-null rows.
            IdempotentId = Guid.NewGuid();
            InvoiceSelectedRow = null;
            PaidValue = 0;
            await Task.CompletedTask;
        }
        #region AHasPermission
        private bool CanView()
        {
            // One permission gates viewing, searching, creating, clearing and exporting alike.
            return _currentUser.HasPermission(EnumPermission.ActionAddingStockReconciliationInvoice);
        }
        #endregion

        /// <summary>
        /// Export To Execl
        /// تصدير البيانات الى إكسل
        /// </summary>
        /// <returns></returns>
        public async Task ExportAsync()
        {
            try
            {
                // A null or empty grid shows a message and never opens the file dialog.
                if (InventoryDetailsGridRows == null || InventoryDetailsGridRows.Count == 0)
                {
                    _services.DisplayMessage(TranslationSource.Instance["NoDataToExportMessage"]);
                    return ;
                }
                // A blank path returns silently without writing a file or showing a message.
                string path = _services.ShowExportDiloge();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return;
                }
                // Writes the rows currently in the grid, in their current order, to the chosen
                // path.
                ExportImportExecl.CreateInventoryDetailsExcel(InventoryDetailsGridRows, path);
                _services.DisplayMessage(TranslationSource.Instance["ExportSuccessMessage"]);

            }
            catch (Exception e)
            {
                _services.LogError($"Inventory / {nameof(IndexViewModel)} / {nameof(ExportAsync)}", null, e);
                _services.DisplayMessage(TranslationSource.Instance["ExportErrorMessage"]);
            }
            // Gives the async method an await. Everything above runs synchronously on the calling
            // thread.
            await Task.CompletedTask;
        }
        #endregion
    }
}
