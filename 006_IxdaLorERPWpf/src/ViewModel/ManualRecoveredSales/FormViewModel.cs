/*
 * Records a manual recovered-sales invoice, either new or an edit of a stored one, and sends it to
 * the server through ERPServices. LoadAsync fills the suggested number, payment accounts and
 * inventories, and LoadEditAsync calls it first and then loads the stored header and rows. Typing
 * in the account or item search boxes starts server lookups whose results replace the bound lists.
 * Picking an item by list, barcode or name loads its measure units and selects one, and
 * InsertDetailAsync turns the entry fields into a draft row. SafeSaveAsync locks all four commands
 * through CanExcute and runs CreateAsync or EditAsync under the IdempotentId key.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using InputModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManualRecoveredSales.PreloadModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Numeric;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales.Report;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales
{
    /// <summary>
    /// One view model serves both modes: the parameterless constructor builds a create form, and
    /// the second constructor marks the same object as an edit of one stored invoice.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Every server call in this class opens an ERPApp through InitializeAsync inside a using
        /// block, so each request gets its own app instance and disposes it once the awaited call
        /// returns.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Supplies the permission check in CanSave and the UserId stamped on create and edit
        /// payloads.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Field initialiser, so the setting is read once per form instance; a change to the
        /// setting reaches only forms opened after it.
        /// </summary>
        private readonly bool _requireExpiryDate = ReadRequireExpiryDateFlag();
        private int _number;
        private DateTime _date = DateTime.Now;
        private decimal _total;
        private decimal _paidValue;
        /// <summary>
        /// The print checkbox starts from the stored setting, and the operator can change it per
        /// invoice.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintRecoveredSales;
        /// <summary>
        /// The gate shared by all four commands; SafeSaveAsync clears it for the duration of a
        /// save.
        /// </summary>
        private bool _canExcute = true;
        private ObservableCollection<KeyValuePair> _paymentAccounts = new();
        private KeyValuePair _selectedPaymentAccount;
        private ObservableCollection<KeyValuePair> _inventories = new();
        private KeyValuePair _selectedInventory;
        private string _searchTargetAccount;
        private ObservableCollection<CustomerAccountModel> _targetAccounts = new();
        private CustomerAccountModel _selectedTargetAccount;
        private string _searchNameOrBarcode;
        private ObservableCollection<MeasureUnitWQuntityModelCostom> _itemRows = new();
        private MeasureUnitWQuntityModelCostom _selectedItem;
        private ObservableCollection<MeasureUnitModel> _itemMeasureUnits = new();
        private MeasureUnitModel _selectedItemMeasureUnit;
        /// <summary>
        /// Starts at one and is reset to one after every inserted row, so a scanned item defaults
        /// to a single unit.
        /// </summary>
        private decimal _quantity = 1m;
        private decimal _price;
        private DateTime? _expiryDate;
        /// <summary>
        /// Single-use barcode handoff: SelectItemRow writes it just before setting SelectedItem,
        /// and OnSelectedItemChangeAsync reads and clears it at entry.
        /// </summary>
        private string _pendingUnitBarcode;
        /// <summary>
        /// Starts as a completed task so awaiting it before any item is chosen returns at once;
        /// each new item selection replaces it with that item's unit load.
        /// </summary>
        private Task _unitsLoadInFlight = Task.CompletedTask;
        /// <summary>
        /// Names the item whose units are currently in ItemMeasureUnits; Guid.Empty means no loaded
        /// units, and InsertDetailAsync refuses a row when this differs from the selected item.
        /// </summary>
        private Guid _unitsItemId = Guid.Empty;
        private ObservableCollection<ManualRecoveredSaleDetailRow> _detailRows = new();
        private ManualRecoveredSaleDetailRow _selectedDetailRow;
        /// <summary>
        /// Once true, CalculatePaidValue stops prefilling PaidValue from the total; only
        /// ClearAllAsync and LoadEditAsync set it back to false.
        /// </summary>
        private bool _paidValueTouched;

        /// <summary>
        /// These three are fixed at construction and are set only by the edit constructor; in
        /// create mode they keep their defaults.
        /// </summary>
        private readonly bool _isEditMode;
        private readonly Guid _editId;
        private readonly IndexViewModel _refreshTarget;
        /// <summary>
        /// Captured from the loaded invoice; EditAsync sends these ids rather than the current
        /// dropdown selections.
        /// </summary>
        private Guid _editTargetAccountId;
        private Guid _editInventoryId;

        #region ctor
        public FormViewModel()
        {
            _services = new ERPServices();
            // Inserting a row needs the same permission as saving, so a user who cannot save
            // cannot build a draft either.
            InsertDetailCommand = new RelayCommand(InsertDetailAsync, () => CanExcute && CanSave());
            RemoveDetailCommand = new RelayCommand(RemoveSelectedDetailAsync, () => CanExcute && CanRemoveSelectedDetail());
            CreateCommand = new RelayCommand(SafeSaveAsync, () => CanExcute && CanSave());
            ClearCommand = new RelayCommand(ClearAndReloadNumberAsync, () => CanExcute);
            // A fresh key per form; it is replaced after a cleared form or a successful edit so
            // each save attempt carries its own key.
            IdempotentId = Guid.NewGuid();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so services and commands exist before the
        /// edit fields are set.
        /// </summary>
        public FormViewModel(Guid editId, IndexViewModel refreshTarget)
            : this()
        {
            _isEditMode = true;
            _editId = editId;
            _refreshTarget = refreshTarget;
        }

        /// <summary>Raised when the window should close (e.g. after successful edit).</summary>
        public event System.EventHandler CloseRequested;
        #endregion

        #region Commands
        public RelayCommand InsertDetailCommand { get; }
        public RelayCommand RemoveDetailCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand ClearCommand { get; }

        /// <summary>Stamped onto outgoing mutating requests for dispatcher idempotency.</summary>
        public Guid IdempotentId { get; private set; }

        public bool IsEditMode => _isEditMode;
        public bool IsNotEditMode => !_isEditMode;

        /// <summary>Expiry-date header text — shows whether the date is required or
        /// optional for save. The flag is read once at construction.</summary>
        public string ExpiryDateLabel => _requireExpiryDate
            ? TranslationSource.Instance["ExpiryDateLabelRequired"]
            : TranslationSource.Instance["ExpiryDateLabelOptional"];

        /// <summary>Allow the expiry-date cells to be empty when the flag is off.</summary>
        public bool AllowEmptyExpiryDate => !_requireExpiryDate;

        /// <summary>Reads the setting that decides whether an expiry date is required.
        /// Wrapped in try/catch — any failure or a missing service falls back to false.</summary>
        private static bool ReadRequireExpiryDateFlag()
        {
            // A null ServiceProvider, a missing ISettingsService or a throwing Get all end in
            // false, which makes the expiry date optional.
            try
            {
                var settings = IxdaLor.ERP.Wpf.Helpers.ServiceProviderHelper.ServiceProvider?
                    .GetService<IxdaLor.ERP.Application.Contracts.ISettingsService>();
                // The key and the false default decide both the label text and the insert and save
                // checks on ExpiryDate.
                return settings?.Get<bool>("ManualRecoveredSale.RequireExpiryDate", defaultValue: false) ?? false;
            }
            catch { return false; }
        }
        #endregion

        #region Header properties
        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChange(nameof(Number)); }
        }

        public DateTime Date
        {
            get => _date;
            set { _date = value; OnPropertyChange(nameof(Date)); }
        }

        public bool IsPrint
        {
            get => _isPrint;
            set { _isPrint = value; OnPropertyChange(nameof(IsPrint)); }
        }

        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get => _paymentAccounts;
            set { _paymentAccounts = value; OnPropertyChange(nameof(PaymentAccounts)); }
        }

        public KeyValuePair SelectedPaymentAccount
        {
            get => _selectedPaymentAccount;
            set { _selectedPaymentAccount = value; OnPropertyChange(nameof(SelectedPaymentAccount)); }
        }

        public ObservableCollection<KeyValuePair> Inventories
        {
            get => _inventories;
            set { _inventories = value; OnPropertyChange(nameof(Inventories)); }
        }

        public KeyValuePair SelectedInventory
        {
            get => _selectedInventory;
            set { _selectedInventory = value; OnPropertyChange(nameof(SelectedInventory)); }
        }
        #endregion

        #region Target account
        /// <summary>
        /// Create mode only: a non-blank value starts a server account search; blank text leaves
        /// TargetAccounts as it is.
        /// </summary>
        public string SearchTargetAccount
        {
            get => _searchTargetAccount;
            set
            {
                // The search task is started but not awaited, so the setter returns immediately
                // and TargetAccounts is replaced whenever the response arrives.
                _searchTargetAccount = value;
                OnPropertyChange(nameof(SearchTargetAccount));
                //in edit-mode the typed text shows the pre-selected customer's name,
                // so there's no need to trigger a search that would cause it to be
                // re-searched/reselected by the text commit that fires at window load
                if (!_isEditMode && !string.IsNullOrWhiteSpace(SearchTargetAccount))
                    OnSearchTargetAccountChange().GetAwaiter();
            }
        }

        public ObservableCollection<CustomerAccountModel> TargetAccounts
        {
            get => _targetAccounts;
            set { _targetAccounts = value; OnPropertyChange(nameof(TargetAccounts)); }
        }

        public CustomerAccountModel SelectedTargetAccount
        {
            get => _selectedTargetAccount;
            set { _selectedTargetAccount = value; OnPropertyChange(nameof(SelectedTargetAccount)); }
        }
        #endregion

        #region Item entry
        public string SearchNameOrBarcode
        {
            get => _searchNameOrBarcode;
            set
            {
                _searchNameOrBarcode = value;
                OnPropertyChange(nameof(SearchNameOrBarcode));
                // Text equal to the selected item's name is treated as the echo of that selection
                // and starts no new search; blank text empties the item picker.
                if (!string.IsNullOrWhiteSpace(SearchNameOrBarcode))
                {
                    // The comparison is ordinal and untrimmed, so the same name with extra spaces
                    // counts as new text and searches again.
                    if (SearchNameOrBarcode != SelectedItem?.Item.Value)
                        OnSearchNameOrBarcodeChange().GetAwaiter();
                }
                else if (string.IsNullOrWhiteSpace(SearchNameOrBarcode))
                    ItemRows.Clear();
            }
        }

        public ObservableCollection<MeasureUnitWQuntityModelCostom> ItemRows
        {
            get => _itemRows;
            set { _itemRows = value; OnPropertyChange(nameof(ItemRows)); }
        }

        /// <summary>
        /// Only a non-null selection starts a unit load; clearing the selection leaves the units
        /// list to ClearItemEntry, which empties it itself.
        /// </summary>
        public MeasureUnitWQuntityModelCostom SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChange(nameof(SelectedItem));
                if (SelectedItem != null)
                {
                    // The task is kept so InsertDetailAsync and WaitForUnitsLoadAsync can wait for
                    // the units of this exact selection.
                    _unitsLoadInFlight = OnSelectedItemChangeAsync();
                    _unitsLoadInFlight.GetAwaiter();
                }
            }
        }

        public ObservableCollection<MeasureUnitModel> ItemMeasureUnits
        {
            get => _itemMeasureUnits;
            set { _itemMeasureUnits = value; OnPropertyChange(nameof(ItemMeasureUnits)); }
        }

        /// <summary>
        /// Choosing a unit overwrites Price with that unit's SalsePrice, discarding any price typed
        /// before; a null unit leaves Price unchanged.
        /// </summary>
        public MeasureUnitModel SelectedItemMeasureUnit
        {
            get => _selectedItemMeasureUnit;
            set
            {
                _selectedItemMeasureUnit = value;
                OnPropertyChange(nameof(SelectedItemMeasureUnit));
                if (SelectedItemMeasureUnit != null)
                    Price = SelectedItemMeasureUnit.SalsePrice;
            }
        }

        public decimal Quantity
        {
            get => _quantity;
            set { _quantity = value; OnPropertyChange(nameof(Quantity)); }
        }

        public decimal Price
        {
            get => _price;
            set { _price = value; OnPropertyChange(nameof(Price)); }
        }

        public DateTime? ExpiryDate
        {
            get => _expiryDate;
            set { _expiryDate = value; OnPropertyChange(nameof(ExpiryDate)); }
        }
        #endregion

        #region Detail rows
        public ObservableCollection<ManualRecoveredSaleDetailRow> DetailRows
        {
            get => _detailRows;
            set { _detailRows = value; OnPropertyChange(nameof(DetailRows)); }
        }

        /// <summary>Two-way binding for the draft grid's selected row (seeded rows
        /// in edit mode included).</summary>
        public ManualRecoveredSaleDetailRow SelectedDetailRow
        {
            get => _selectedDetailRow;
            set { _selectedDetailRow = value; OnPropertyChange(nameof(SelectedDetailRow)); }
        }
        #endregion

        #region Totals
        /// <summary>
        /// Stored rounded to three decimals, so a sum of 10.12345 is kept as 10.123; Remaining is
        /// notified too because it derives from Total.
        /// </summary>
        public decimal Total
        {
            get => _total;
            set
            {
                _total = decimal.Round(value, 3);
                OnPropertyChange(nameof(Total));
                OnPropertyChange(nameof(Remaining));
            }
        }

        /// <summary>
        /// The public setter is the one the view writes through, so only operator edits set the
        /// touched flag.
        /// </summary>
        public decimal PaidValue
        {
            get => _paidValue;
            set
            {
                //a typed/edited PaidValue must permanently disable the prefill
                _paidValueTouched = true;
                SetPaidValue(value);
            }
        }

        /// <summary>
        /// Internal writers such as the prefill, the edit load and the clear use this path so they
        /// update the value without marking it as operator-typed.
        /// </summary>
        private void SetPaidValue(decimal value)
        {
            _paidValue = value;
            OnPropertyChange(nameof(PaidValue));
            OnPropertyChange(nameof(Remaining));
        }

        /// <summary>
        /// Computed on read, for example Total 100 and PaidValue 40 give 60; both setters raise its
        /// change notification.
        /// </summary>
        public decimal Remaining => Total - PaidValue;
        #endregion

        #region Screen lock
        /// <summary>
        /// Each write re-queries all four commands, so their buttons disable as soon as a save
        /// starts and come back in SafeSaveAsync's finally.
        /// </summary>
        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange(nameof(CanExcute));
                CreateCommand.RaiseCanExecuteChanged();
                ClearCommand.RaiseCanExecuteChanged();
                InsertDetailCommand.RaiseCanExecuteChanged();
                RemoveDetailCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Without an open session it returns at once and leaves every list as it was. Failures
        /// from the server call are logged rather than shown.
        /// </summary>
        public async Task LoadAsync()
        {
            if (!_services.IsSessionOpen())
                return;
            try
            {
                Response<PreloadModel> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.LoadAsync();
                }
                // An invalid response shows its message and leaves the number and lists unchanged.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // The server supplies the suggested next number as MaxNumber.
                Number = response.Model.MaxNumber;
                PaymentAccounts.Replace(response.Model.PaymentAccounts);
                // Prefers the account matching the treasury setting, then the first account; an
                // empty list leaves the selection null.
                SelectedPaymentAccount = PaymentAccounts.FirstOrDefault(a => a.Key == ERPSettingProperty.TreasuryAccountId) ?? PaymentAccounts.FirstOrDefault();
                Inventories.Replace(response.Model.Inventories);
                // A single inventory is selected automatically; with several, the operator has to
                // choose.
                if (Inventories.Count == 1)
                    SelectedInventory = Inventories.First();
                // The cash-customer prefill runs only for new invoices, so an edit keeps its
                // stored customer.
                if (!_isEditMode)
                    await SelectDefaultCashCustomerAsync();
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / LoadAsync ", null, e);
            }
        }

        /// <summary>Edit mode: reference data first, then the invoice wins the header
        /// and target-account dropdowns and its existing details seed the draft grid.</summary>
        public async Task LoadEditAsync()
        {
            // Reference lists must be loaded before the stored ids can be matched to dropdown
            // entries; if LoadAsync returns early, the lookups below find nothing and the
            // selections end up null.
            await LoadAsync();
            try
            {
                Response<OutputEditModel> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.GetForEditAsync(_editId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // A valid response with no model means the invoice was not found, which gets its
                // own message.
                if (response.Model is null)
                {
                    _services.DisplayMessage(Messages.RecoveredSalesInvoiceNotFound);
                    return;
                }
                OutputEditModel recovered = response.Model;
                _editTargetAccountId = recovered.TargetAccountId;
                _editInventoryId = recovered.InventoryId;

                //this form keeps the stored number for the whole edit
                Number = recovered.Number;
                Date = recovered.Date;

                // If the stored inventory is not in the loaded list, the selection becomes null.
                SelectedInventory = Inventories.FirstOrDefault(i => i.Key == recovered.InventoryId);
                // An invoice saved without a payment account clears the selection instead of
                // keeping LoadAsync's treasury default.
                SelectedPaymentAccount = recovered.PaymentAccountId.HasValue
                    ? PaymentAccounts.FirstOrDefault(p => p.Key == recovered.PaymentAccountId.Value)
                    : null;

                //add the saved target account explicitly so the operator sees who it was saved against
                CustomerAccountModel targetAccount = new()
                {
                    AccountId = recovered.TargetAccountId,
                    Name = recovered.TargetAccountName
                };
                // The list holds only the stored account; in edit mode the SearchTargetAccount
                // setter starts no search, so nothing replaces it.
                TargetAccounts.Replace(new[] { targetAccount });
                SelectedTargetAccount = targetAccount;

                DetailRows.Clear();
                // Each stored detail becomes a draft row carrying its Id, so EditAsync can send
                // the row back under the same Id.
                foreach (DetailEditModel detail in recovered.Details)
                {
                    ManualRecoveredSaleDetailRow row = new()
                    {
                        Id = detail.Id,
                        InventoryDetailId = detail.InventoryDetailId,
                        ItemMeasureUnitId = detail.ItemMeasureUnitId,
                        ItemName = detail.ItemName,
                        MeasureUnitName = detail.MeasureUnitName,
                        Quantity = decimal.Round(detail.Quantity, 3),
                        Price = detail.Price,
                        TotalPrice = detail.TotalPrice,
                        ExpiryDate = detail.ExpiryDate
                    };
                    // Subscribing lets later grid edits of a row's TotalPrice recompute the
                    // invoice total.
                    row.PropertyChanged += DetailRow_PropertyChanged;
                    DetailRows.Add(row);
                }

                // Takes the stored total instead of summing the rows, until a row change triggers
                // CalculateTotalInvoice.
                Total = recovered.Total;
                //no CalculatePaidValue here — an edit must show the stored value
                SetPaidValue(recovered.PaidValue);
                // SetPaidValue leaves the flag alone, so resetting it here starts the edit
                // untouched; CalculateTotalInvoice skips the prefill in edit mode in any case.
                _paidValueTouched = false;
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / LoadEditAsync ", _editId, e);
            }
        }

        /// <summary>
        /// Server-side filter of target-account autocomplete.
        /// </summary>
        private async Task OnSearchTargetAccountChange()
        {
            //an autocomplete text-commit echoes the name of the account just picked
            // back into SearchTargetAccount — no new search for that
            if (SelectedTargetAccount != null
                && string.Equals(SearchTargetAccount?.Trim(), SelectedTargetAccount.Name?.Trim(), System.StringComparison.Ordinal))
                return;
            // Failures are logged with the search text; an invalid response shows its message and
            // keeps the previous candidates.
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.SearchAccountsAsync(SearchTargetAccount);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // The whole candidate list is swapped for the server's matches.
                TargetAccounts.Replace(response.Model);
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, e);
            }
        }

        /// <summary>
        /// Pre-fills the target account with the cash customer, searched by its title.
        /// Never stomps a typed or already-selected target account.
        /// </summary>
        private async Task SelectDefaultCashCustomerAsync()
        {
            // Any invalid, null or empty result, or a result with no matching name, ends quietly
            // with no message.
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.SearchAccountsAsync(Titles.CashCustomer);
                }
                if (!response.IsValid || response.Model == null)
                    return;
                var matches = response.Model.ToList();
                if (matches.Count == 0)
                    return;
                //prefer an exact title match, then fall back to a contains match
                CustomerAccountModel cash = matches.FirstOrDefault(c => string.Equals(c.Name?.Trim(), Titles.CashCustomer, System.StringComparison.Ordinal))
                    ?? matches.FirstOrDefault(c => c.Name != null && c.Name.Contains(Titles.CashCustomer));
                // An exact match after trimming is preferred over a name that only contains the
                // title.
                if (cash is null)
                    return;
                // Checked after the await so that text typed or an account chosen during the
                // search is not overwritten by the prefill.
                if (SelectedTargetAccount != null || !string.IsNullOrWhiteSpace(SearchTargetAccount))
                    return;
                // All matches fill the dropdown, not only the chosen one, so the operator can
                // switch between similar names.
                TargetAccounts.Replace(matches);
                SelectedTargetAccount = cash;
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / SelectDefaultCashCustomerAsync ", null, e);
            }
        }

        /// <summary>
        /// Runs unawaited from the SearchNameOrBarcode setter; the filtered rows replace the picker
        /// when the response arrives.
        /// </summary>
        private async Task OnSearchNameOrBarcodeChange()
        {
            try
            {
                Response<ICollection<MeasureUnitWQuntityModelCostom>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.FilterItemMAsync(SearchNameOrBarcode);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                ItemRows.Replace(response.Model);
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / OnSearchNameOrBarcodeChange ", SearchNameOrBarcode, e);
            }
        }

        /// <summary>
        /// Units followup for the selected item. Captures the barcode-match handoff token
        /// synchronously at entry (before the first await) so a re-entrant selection can only
        /// ever consume its own token, and records which item the units belong to.
        /// </summary>
        private async Task OnSelectedItemChangeAsync()
        {
            // Read before any await, while SelectedItem is still the selection that started this
            // load; the setter guarantees it is non-null.
            var itemId = SelectedItem.Item.Key;
            //capture + clear SYNCHRONOUSLY: the handoff is single-use, so a stale or selector-less
            // selection can never re-consume an old barcode.
            var scannedBarcode = _pendingUnitBarcode?.ToLower().Trim();
            _pendingUnitBarcode = null;

            //safe default state: a stale units list of the PREVIOUS item must never be
            // insertable against the new item
            _unitsItemId = Guid.Empty;
            ItemMeasureUnits.Clear();
            SelectedItemMeasureUnit = null;
            // Zeroing the price makes InsertDetailAsync reject the row until a loaded unit sets a
            // real price.
            Price = 0m;

            try
            {
                Response<List<MeasureUnitModel>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.GetItemMeasureUnitsAsync(itemId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // The item id is recorded only after a successful load, so a failed or invalid
                // load leaves _unitsItemId empty and blocks insertion.
                ItemMeasureUnits.Replace(response.Model);
                _unitsItemId = itemId;

                // Both sides are lower-cased and trimmed, so a scanned " ABC12 " matches a stored
                // "abc12".
                if (!string.IsNullOrWhiteSpace(scannedBarcode))
                {
                    var byBarcode = ItemMeasureUnits.FirstOrDefault(u =>
                        u.Barcodes is not null && u.Barcodes.Any(b => b != null && b.ToLower().Trim() == scannedBarcode));
                    if (byBarcode is null)
                    {
                        // An unmatched barcode leaves the units loaded but none selected, with
                        // Price at zero and Quantity not checked.
                        _services.DisplayMessage(Messages.ScannedBarcodeUnitNotResolved);
                        return;
                    }
                    SelectedItemMeasureUnit = byBarcode;
                }
                else
                {
                    //prefer the > 1 box unit, otherwise the smallest-unit default
                    SelectedItemMeasureUnit = ItemMeasureUnits.Count <= 1
                        ? ItemMeasureUnits.FirstOrDefault()
                        : ItemMeasureUnits.FirstOrDefault(u => u.QuantityOfBox > 1) ?? ItemMeasureUnits.FirstOrDefault();
                }
                //a non-positive quantity left over from the previous entry resets to one
                if (Quantity <= 0)
                    Quantity = 1;
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / OnSelectedItemChangeAsync ", itemId, e);
            }
        }

        /// <summary>Resolves a barcode to the saleable units. A single hit is selected
        /// live together with the matching unit; several items sharing a barcode fall back
        /// to the row picker.</summary>
        public async Task<bool> GetItemByBarcodeAsync(string barcode)
        {
            // Returns true when at least one row was found and shown, and false on an invalid,
            // null or empty response or an exception.
            try
            {
                Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.GetItemsByBarcodeAsync(barcode);
                }
                if (!response.IsValid || response.Model is null)
                    return false;
                var rows = response.Model.ToList();
                if (rows.Count == 0)
                    return false;
                if (rows.Count == 1)
                {
                    // Passing the barcode makes the following unit load select the unit that
                    // carries it.
                    SelectItemRow(rows[0], barcode);
                }
                else
                {
                    //several items share this barcode — hand the choice to the operator via the row picker
                    ItemRows.Replace(rows);
                }
                return true;
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / GetItemByBarcodeAsync ", barcode, e);
                return false;
            }
        }

        /// <summary>Name search: the exact name row wins, otherwise a single hit is
        /// selected live and several show as the row picker.</summary>
        public async Task<bool> GetItemByNameAsync(string itemName)
        {
            // Returns true when a row was selected or the picker filled, and false when nothing
            // was found or the call failed.
            try
            {
                Response<ICollection<MeasureUnitWQuntityModelCostom>> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.FilterItemMAsync(itemName);
                }
                if (!response.IsValid || response.Model is null)
                    return false;
                var rows = response.Model.ToList();
                if (rows.Count == 0)
                    return false;
                // Case-insensitive, trimmed comparison: a query "tea" over rows "Tea" and "Tea
                // Green" selects "Tea".
                var exact = rows.FirstOrDefault(m => string.Equals(m.Item.Value?.Trim(), itemName.Trim(), StringComparison.OrdinalIgnoreCase));
                // With no exact name, one row is still selected directly; "te" over the same two
                // rows fills the picker instead.
                if (exact != null || rows.Count == 1)
                {
                    // A null barcode also overwrites any earlier stashed barcode, so the unit is
                    // chosen by the box-size default.
                    SelectItemRow(exact ?? rows[0], null);
                }
                else
                {
                    ItemRows.Replace(rows);
                }
                return true;
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / GetItemByNameAsync ", itemName, e);
                return false;
            }
        }

        /// <summary>Surfaces the shared ItemNotFound message when enter-code resolution fails both ways.</summary>
        public void NotifyItemNotFound() => _services.DisplayMessage(Messages.ItemNotFound);

        /// <summary>
        /// Waits until the selected item's measure units have actually been loaded.
        /// Re-checks the in-flight task rather than latching one reference, because a newer
        /// selection can replace it mid-await.
        /// </summary>
        public async Task WaitForUnitsLoadAsync()
        {
            // If selection A's load is awaited and selection B starts meanwhile, the reference no
            // longer matches after A finishes, so the loop awaits B as well.
            Task inFlight;
            do
            {
                inFlight = _unitsLoadInFlight;
                await inFlight;
            }
            while (!ReferenceEquals(inFlight, _unitsLoadInFlight));
        }

        /// <summary>
        /// The shared single-match handoff: add the row, select it, and stash the barcode
        /// ONLY when the barcode is what produced the match — so the units followup can land
        /// on the exact barcode-matched unit.
        /// </summary>
        private void SelectItemRow(MeasureUnitWQuntityModelCostom row, string scannedBarcode)
        {
            // The stash must be written before SelectedItem is set, because setting it starts the
            // unit load that reads and clears the stash at entry.
            _pendingUnitBarcode = scannedBarcode;
            // The row is added when missing so the selection has a matching entry in the bound
            // picker.
            if (!ItemRows.Contains(row))
                ItemRows.Add(row);
            SelectedItem = row;
        }

        #region Grid commands
        private async Task InsertDetailAsync()
        {
            //wait for the units of the selected item to finish loading before validating
            await _unitsLoadInFlight;
            // Validation order: inventory, then item and unit, quantity, price and, when required,
            // the expiry date; the first failure shows its message and stops.
            if (SelectedInventory == null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            // Besides non-null selections, the units must belong to the selected item and the
            // chosen unit must be in the loaded list.
            if (SelectedItem == null || SelectedItemMeasureUnit == null
                || _unitsItemId != SelectedItem.Item.Key
                || !ItemMeasureUnits.Contains(SelectedItemMeasureUnit))
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            if (Quantity <= 0)
            {
                _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
                return;
            }
            if (Price <= 0)
            {
                _services.DisplayMessage(TranslationSource.Instance["PriceMustBeGreaterThanZero"]);
                return;
            }
            if (_requireExpiryDate)
            {
                if (!ExpiryDate.HasValue)
                {
                    _services.DisplayMessage(Messages.ManualRecoveredSaleExpiryDateRequired);
                    return;
                }
            }
            // Duplicates are judged by measure-unit id, so the same item in a different unit
            // becomes a separate row.
            ManualRecoveredSaleDetailRow existing = DetailRows.FirstOrDefault(d => d.ItemMeasureUnitId == SelectedItemMeasureUnit.Id);
            if (existing != null)
            {
                // A repeated unit is not merged; the existing row is selected so the operator can
                // edit it in the grid instead.
                _services.DisplayMessage(TranslationSource.Instance["RecoveredItemUnitAlreadyPresent"]);
                SelectedDetailRow = existing;
                return;
            }
            // The row total is computed here, for example 3 × 2.5 gives 7.5.
            ManualRecoveredSaleDetailRow detailRow = new()
            {
                ItemMeasureUnitId = SelectedItemMeasureUnit.Id,
                ItemName = SelectedItem.Item.Value,
                MeasureUnitName = SelectedItemMeasureUnit.MeasureUnit.Value,
                Quantity = Quantity,
                Price = Price,
                TotalPrice = Quantity * Price,
                ExpiryDate = ExpiryDate
            };
            // The handler is attached before the row is added, so grid edits to this row update
            // the invoice total.
            detailRow.PropertyChanged += DetailRow_PropertyChanged;
            DetailRows.Add(detailRow);
            SelectedDetailRow = DetailRows.Last();
            // Total is recomputed before the entry fields are cleared, and the row keeps the
            // values it copied.
            CalculateTotalInvoice();
            ClearItemEntry();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Removes the selected draft row. Selection moves to the row above the removed one,
        /// or the first remaining row.
        /// </summary>
        private async Task RemoveSelectedDetailAsync()
        {
            // Rows [A, B, C]: removing B (index 1) selects A; removing A (index 0) selects the new
            // first row B; removing the last row leaves the selection null.
            int removedIndex = DetailRows.IndexOf(SelectedDetailRow);
            DetailRows.Remove(SelectedDetailRow);
            SelectedDetailRow = removedIndex > 0 ? DetailRows[removedIndex - 1] : DetailRows.FirstOrDefault();
            // The total drops immediately, and in create mode the paid prefill follows unless the
            // operator has typed a value.
            CalculateTotalInvoice();
            await Task.CompletedTask;
        }

        private void DetailRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TotalPrice changes recompute the invoice; other row edits change no total.
            if (e.PropertyName == nameof(ManualRecoveredSaleDetailRow.TotalPrice))
                CalculateTotalInvoice();
        }

        private void CalculateTotalInvoice()
        {
            // An empty grid sums to zero, and the Total setter rounds the sum to three decimals.
            Total = DetailRows.Sum(d => d.TotalPrice);
            if (!_isEditMode)
                CalculatePaidValue();
        }

        /// <summary>Optional default: with RecoveredSale_HasValue on, prefill PaidValue
        /// with the rounded total — never after the user has typed anything.</summary>
        private void CalculatePaidValue()
        {
            // Both conditions must hold: the setting is on and the operator has not typed a paid
            // value.
            if (!ERPSettingProperty.IsRecoveredSaleHasValue || _paidValueTouched)
                return;
            // Takes the second item of the pair that ToSmallCorrectDecimalNumber returns for the
            // total.
            SetPaidValue(NumericHelper.ToSmallCorrectDecimalNumber(Total).Item2);
        }
        #endregion

        #region Save / clear
        private async Task SafeSaveAsync()
        {
            // A second click while a save is running returns here, because CanExcute is already
            // false.
            if (!CanExcute)
                return;
            // The key is read before locking and passed along; CreateAsync and EditAsync compare
            // it with the current IdempotentId and do nothing if it has changed.
            Guid keyOfTransaction = IdempotentId;
            CanExcute = false;
            try
            {
                if (_isEditMode)
                    await _services.SafeExcuteAsync(EditAsync, keyOfTransaction);
                else
                    await _services.SafeExcuteAsync(CreateAsync, keyOfTransaction);
            }
            finally
            {
                // Runs even when the save throws, so the screen is always unlocked again.
                CanExcute = true;
            }
        }

        /// <summary>Save-time guard for detail rows: a zero or negative quantity, or a
        /// missing expiry date when it is required, blocks the save and refocuses the row.</summary>
        private bool HasInvalidDetailRow()
        {
            // Only the first offending row is reported; the quantity check runs before the expiry
            // check.
            ManualRecoveredSaleDetailRow zeroQuantityRow = DetailRows.FirstOrDefault(d => d.Quantity <= 0);
            if (zeroQuantityRow is not null)
            {
                _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero + " — " + zeroQuantityRow.ItemName);
                SelectedDetailRow = zeroQuantityRow;
                return true;
            }

            //required-mode local gate — the same discipline the quantity check uses
            //above: name the offending row instead of sending a payload that will be rejected
            if (_requireExpiryDate)
            {
                // This check runs only when the setting makes the expiry date required.
                ManualRecoveredSaleDetailRow missingExpiryRow = DetailRows.FirstOrDefault(d => d.ExpiryDate is null);
                if (missingExpiryRow is not null)
                {
                    _services.DisplayMessage(Messages.ManualRecoveredSaleExpiryDateRequired + " — " + missingExpiryRow.ItemName);
                    SelectedDetailRow = missingExpiryRow;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Narrow by design: only the dedicated duplicate-number message
        /// triggers the auto-refresh — any other conflict keeps the generic display.</summary>
        private static bool IsDuplicateNumberFailure(Response response)
            => response.State == ResponseState.RequestConflict
               && string.Equals(response.Message?.Trim(), Messages.RecoveredSalesInvoiceNumberExist?.Trim(), System.StringComparison.Ordinal);

        /// <summary>Reloads the suggested number after a duplicate-number conflict and
        /// tells the operator.</summary>
        private async Task ReloadNumberAfterConflictAsync()
        {
            // There is no try here; an exception goes up to CreateAsync's catch and is logged
            // there.
            Response<PreloadModel> response;
            using (ERPApp app = await _services.InitializeAsync())
            {
                response = await app.ManualRecoveredSales.LoadAsync();
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            // Only the number is replaced; the draft rows and header stay, so the operator can
            // save again at once.
            Number = response.Model.MaxNumber;
            _services.DisplayMessage(TranslationSource.Instance["RecoveredNumberRefreshedAfterConflict"]);
        }

        private async Task CreateAsync(Guid idempotentId)
        {
            // A key that no longer matches the current IdempotentId ends the call without a
            // message.
            if (idempotentId != IdempotentId) return;
            // Created outside the try so the catch can log whatever was filled in before a
            // failure.
            InputModel inputModel = new();
            try
            {
                // Checks run in order: session, customer, inventory, a non-empty grid, row checks,
                // then PaidValue; the first failure shows a message and stops.
                if (!_services.IsSessionOpen()) return;
                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectCustomer);
                    return;
                }
                if (SelectedInventory == null)
                {
                    _services.DisplayMessage(Messages.SelectInventory);
                    return;
                }
                if (DetailRows.Count == 0)
                {
                    _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
                    return;
                }
                if (HasInvalidDetailRow())
                {
                    return;
                }
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                // Paying exactly the total is allowed: with Total 50, 50 passes and 50.001 is
                // rejected.
                if (PaidValue > Total)
                {
                    _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                    return;
                }
                // A payment account is required only when something is paid; zero paid may go
                // without one.
                if (PaidValue > 0 && SelectedPaymentAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }
                // Multiplying by 1.000m raises the decimal scale, so 12.5 appears as 12.500;
                // declining the dialog cancels without saving.
                if (!_services.Confirm(string.Format(Messages.ThePaidRecoveredSalesValue, decimal.Round(PaidValue * 1.000m, 3))))
                    return;

                inputModel.Number = Number;
                inputModel.Date = Date;
                inputModel.Total = Total;
                inputModel.PaidValue = PaidValue;
                inputModel.TargetAccountId = SelectedTargetAccount.AccountId;
                // Stays null when no payment account is selected.
                inputModel.PaymentAccountId = SelectedPaymentAccount?.Key;
                inputModel.InventoryId = SelectedInventory.Key;
                inputModel.UserId = _currentUser.Id;
                inputModel.SessionId = ERPSettingProperty.ActiveSessionId;
                // New rows carry no Id here, whereas EditAsync also sends Id.
                inputModel.Details = DetailRows.Select(d => new DetailInputModel
                {
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    ExpiryDate = d.ExpiryDate
                }).ToList();

                Response<CreatedModel> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.CreateAsync(inputModel);
                }
                // Checked before the response is displayed, so a duplicate number shows the
                // refresh message instead of the server's conflict text.
                if (IsDuplicateNumberFailure(response))
                {
                    //auto-refresh Number instead of forcing a manual ClearCommand —
                    // the operator only has to retry, not discover what happened
                    await ReloadNumberAfterConflictAsync();
                    return;
                }
                // Shown for success and failure alike; only a valid response continues.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrint)
                {
                    // The report receives this view model and is shown before ClearAllAsync resets
                    // the form.
                    ManualRecoveredSaleReport report = new(this);
                    report.Show();
                }
                //continue from the number the server actually used, +1
                int nextNumber = response.Model.Number + 1;
                await ClearAllAsync();
                Number = nextNumber;
                // ClearAllAsync emptied the customer, so the cash customer is prefilled again for
                // the next invoice.
                await SelectDefaultCashCustomerAsync();
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / CreateAsync ", inputModel, e);
            }
        }

        /// <summary>
        /// Unlike CreateAsync it checks no customer or inventory and asks for no confirmation,
        /// because it sends the ids captured at load.
        /// </summary>
        private async Task EditAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId) return;
            InputModel inputModel = new();
            try
            {
                if (!_services.IsSessionOpen()) return;
                if (DetailRows.Count == 0)
                {
                    _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
                    return;
                }
                if (HasInvalidDetailRow())
                {
                    return;
                }
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                if (PaidValue > Total)
                {
                    _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                    return;
                }
                if (PaidValue > 0 && SelectedPaymentAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }

                inputModel.Number = Number;
                inputModel.Date = Date;
                inputModel.Total = Total;
                inputModel.PaidValue = PaidValue;
                inputModel.TargetAccountId = _editTargetAccountId;
                inputModel.PaymentAccountId = SelectedPaymentAccount?.Key;
                inputModel.InventoryId = _editInventoryId;
                inputModel.UserId = _currentUser.Id;
                inputModel.SessionId = ERPSettingProperty.ActiveSessionId;
                // Each row's Id goes back with it, so the server can match rows with the stored
                // details.
                inputModel.Details = DetailRows.Select(d => new DetailInputModel
                {
                    Id = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    ExpiryDate = d.ExpiryDate
                }).ToList();

                Response<string> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.ManualRecoveredSales.EditAsync(_editId, inputModel);
                }
                // Shown before the validity check, so failures display their message and stop
                // here.
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                //mint a fresh token: the "earlier attempt succeeded" handler dedup must not
                // swallow a later edit of the same invoice in this window
                IdempotentId = Guid.NewGuid();

                //refresh the Index list (its grid binds to the list models, not the VM fields),
                // then close
                if (_refreshTarget != null)
                    await _refreshTarget.LoadAsync();
                // Raised only after a valid response and after the index list has reloaded.
                CloseRequested?.Invoke(this, System.EventArgs.Empty);
            }
            catch (System.Exception e)
            {
                _services.LogError("ManualRecoveredSales / FormViewModel / EditAsync ", inputModel, e);
            }
        }

        /// <summary>
        /// Resets only the per-item entry fields so the operator can scan/pick the next item.
        /// Header fields (client, inventory, payment, date) and the draft grid are untouched —
        /// no number reload, no grid clear.
        /// </summary>
        private void ClearItemEntry()
        {
            //clear SelectedItem FIRST, before the search fields it relates to
            SelectedItem = null;
            //discard any leftover barcode handoff so it cannot leak into a later selection
            _pendingUnitBarcode = null;
            // Resetting this blocks InsertDetailAsync until a new selection has finished loading
            // its units.
            _unitsItemId = Guid.Empty;
            ItemRows.Clear();
            ItemMeasureUnits.Clear();
            SelectedItemMeasureUnit = null;
            // Written to the field so the setter's search and clear logic does not run; the
            // notification still empties the text box.
            _searchNameOrBarcode = string.Empty;
            OnPropertyChange(nameof(SearchNameOrBarcode));
            // Quantity, price and expiry go back to the defaults of a new entry.
            Quantity = 1;
            Price = 0;
            ExpiryDate = null;
        }

        /// <summary>Clears the form and, outside edit mode, reloads the reference data
        /// and the suggested number.</summary>
        private async Task ClearAndReloadNumberAsync()
        {
            // In edit mode the form is cleared but nothing is reloaded, so Number keeps the stored
            // invoice's number.
            await ClearAllAsync();
            if (!_isEditMode)
                await LoadAsync();
        }

        /// <summary>Full reset after a successful save or when an invoice is started over.</summary>
        private async Task ClearAllAsync()
        {
            // A new key makes the next save a separate transaction from the one just finished.
            IdempotentId = Guid.NewGuid();
            DetailRows.Clear();
            SelectedDetailRow = null;
            // Total and PaidValue go back to zero, and clearing the touched flag lets the prefill
            // run again.
            Total = 0;
            SetPaidValue(0);
            _paidValueTouched = false;
            // Number is not reset here; callers set it themselves, either from the saved number or
            // through LoadAsync.
            Date = System.DateTime.Now;
            SelectedTargetAccount = null;
            TargetAccounts.Clear();
            // Written to the field so clearing the text does not trigger the setter's search.
            _searchTargetAccount = string.Empty;
            OnPropertyChange(nameof(SearchTargetAccount));
            ClearItemEntry();
            // Runs after the item entry is reset, so the form starts without leftover errors.
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        #endregion
        #region CanExcute
        /// <summary>
        /// Create needs the insert permission and edit the update permission; both
        /// InsertDetailCommand and CreateCommand use this check.
        /// </summary>
        private bool CanSave() => _currentUser.HasPermission(_isEditMode ? Core.EnumPermission.ManualRecoveredSalesUpdate : Core.EnumPermission.ManualRecoveredSalesInsert);

        /// <summary>
        /// Enables removal only while a grid row is selected.
        /// </summary>
        private bool CanRemoveSelectedDetail() => SelectedDetailRow != null;
        #endregion
        #endregion
    }
}
