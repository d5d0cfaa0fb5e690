/*
 * Drives a form that records an internal sale from the current user's branch to another
 * department. It loads the department, currency and source-inventory lists, then lets the user
 * search for an item, choose a measure unit and set a quantity and price. Each chosen line is kept
 * as an InternalSaleItemRow, and all lines are sent in one create request. The view model listens
 * to its own PropertyChanged event, so changing the target department, selected item, measure unit
 * or source inventory starts the matching loads. Item search is debounced and guarded by request
 * versions, so older responses are discarded.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.InternalSales;
using IxdaLor.ERP.Wpf.Controls.Search;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InternalSales
{
    /// <summary>
    /// Most header setters only store and notify. The loads that follow a selection run in
    /// OnVmPropertyChanged, except the margin recompute, which runs in the Cost, MarginPercent and
    /// UseMarginCalculator setters.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The shared current-user instance supplies the branch id used as the source department,
        /// the user id sent on save, and the permission that CanSave checks.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Created once per window. Every load and save opens a disposable application scope from
        /// it with InitializeAsync(false), and it is also used to log errors and show messages.
        /// </summary>
        private readonly ERPServices  _services;

        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            // CanSave and CanAddItem serve as the can-execute predicates, while Clear is always
            // allowed.
            SaveCommand          = new RelayCommand(SafeSaveAsync, CanSave);
            ClearCommand         = new RelayCommand(ClearAsync,    () => true);
            // The search state is given SafeSearchAsync as the work it runs, with 300 passed as
            // its second argument.
            Search               = new DebouncedSearchState(SafeSearchAsync, 300);
            // The explicit search command goes through RunNowAsync instead of Schedule.
            SearchItemsCommand   = new RelayCommand(() => Search.RunNowAsync());
            AddItemCommand       = new RelayCommand(AddCurrentItem, CanAddItem);
            RemoveItemCommand    = new RelayCommand(RemoveSelectedItem, () => SelectedItem != null);

            // Subscribing to its own notifications is what makes selection changes cascade into
            // loads.
            PropertyChanged += OnVmPropertyChanged;
        }

        public RelayCommand        SaveCommand        { get; }
        public RelayCommand        ClearCommand       { get; }
        public RelayCommand        SearchItemsCommand { get; }

        public DebouncedSearchState Search            { get; }

        public RelayCommand AddItemCommand    { get; }
        public RelayCommand RemoveItemCommand { get; }

        // ------------------------------------------------------------
        // Header
        // ------------------------------------------------------------
        private System.DateTime _date = System.DateTime.Now;
        /// <summary>
        /// Defaults to the moment the view model is created. ClearAsync leaves it unchanged, so
        /// successive sales keep the same date.
        /// </summary>
        public System.DateTime Date
        {
            get => _date;
            set { _date = value; OnPropertyChange(this, nameof(Date)); }
        }

        private string _note;
        public string Note
        {
            get => _note;
            set { _note = value; OnPropertyChange(this, nameof(Note)); }
        }

        private ObservableCollection<Core.Shared.KeyValuePair> _targetDepartments = new();
        public ObservableCollection<Core.Shared.KeyValuePair> TargetDepartments
        {
            get => _targetDepartments;
            private set { _targetDepartments = value; OnPropertyChange(this, nameof(TargetDepartments)); }
        }

        private Core.Shared.KeyValuePair _selectedTargetDepartment;
        /// <summary>
        /// A non-null department triggers LoadTargetInventoriesAsync through OnVmPropertyChanged.
        /// Setting null, as ClearAsync does, triggers nothing, so the target inventory list keeps
        /// its previous entries.
        /// </summary>
        public Core.Shared.KeyValuePair SelectedTargetDepartment
        {
            get => _selectedTargetDepartment;
            set { _selectedTargetDepartment = value; OnPropertyChange(this, nameof(SelectedTargetDepartment)); }
        }

        private ObservableCollection<Core.Shared.KeyValuePair> _sourceInventories = new();
        /// <summary>
        /// Filled in LoadAsync only when the user has a current branch; it holds that branch's
        /// inventories.
        /// </summary>
        public ObservableCollection<Core.Shared.KeyValuePair> SourceInventories
        {
            get => _sourceInventories;
            private set { _sourceInventories = value; OnPropertyChange(this, nameof(SourceInventories)); }
        }

        private Core.Shared.KeyValuePair _selectedSourceInventory;
        /// <summary>
        /// Changing it reloads the available quantity and then the unit cost, one after the other.
        /// </summary>
        public Core.Shared.KeyValuePair SelectedSourceInventory
        {
            get => _selectedSourceInventory;
            set { _selectedSourceInventory = value; OnPropertyChange(this, nameof(SelectedSourceInventory)); }
        }

        private ObservableCollection<Core.Shared.KeyValuePair> _targetInventories = new();
        /// <summary>
        /// المخازن المتاحة في القسم الهدف الذي اختاره المستخدم — يُحمّل ديناميكياً عند تغيير
        /// <see cref="SelectedTargetDepartment"/>. فارغة في البداية لتُحمّل عند اختيار القسم.
        /// </summary>
        public ObservableCollection<Core.Shared.KeyValuePair> TargetInventories
        {
            get => _targetInventories;
            private set { _targetInventories = value; OnPropertyChange(this, nameof(TargetInventories)); }
        }

        private Core.Shared.KeyValuePair _selectedTargetInventory;
        /// <summary>
        /// Optional: neither CanSave nor TryBuildInputModel requires it, and it is sent as a
        /// nullable key.
        /// </summary>
        public Core.Shared.KeyValuePair SelectedTargetInventory
        {
            get => _selectedTargetInventory;
            set { _selectedTargetInventory = value; OnPropertyChange(this, nameof(SelectedTargetInventory)); }
        }

        private ObservableCollection<Core.Shared.KeyValuePair> _currencies = new();
        /// <summary>
        /// Entries are built in LoadAsync with the text "Name (Code)"; for example, a currency
        /// named Dinar with code IQD shows as "Dinar (IQD)".
        /// </summary>
        public ObservableCollection<Core.Shared.KeyValuePair> Currencies
        {
            get => _currencies;
            private set { _currencies = value; OnPropertyChange(this, nameof(Currencies)); }
        }

        private Core.Shared.KeyValuePair _selectedCurrency;
        public Core.Shared.KeyValuePair SelectedCurrency
        {
            get => _selectedCurrency;
            set { _selectedCurrency = value; OnPropertyChange(this, nameof(SelectedCurrency)); }
        }

        // ------------------------------------------------------------
        // Current item being added
        // ------------------------------------------------------------
        private bool _isUpdatingItemSelectedRow;

        /// <summary>
        /// The ItemSelectedRow setter writes the chosen item's name here while
        /// _isUpdatingItemSelectedRow is set, so that echo does not schedule a new search.
        /// </summary>
        private string _itemSeacrchValue;
        public string ItemSeacrchValue
        {
            get => _itemSeacrchValue;
            set
            {
                // Equal values return early, so a binding that writes back the same text does not
                // reschedule the search.
                if (_itemSeacrchValue == value) return;
                _itemSeacrchValue = value;
                OnPropertyChange(this, nameof(ItemSeacrchValue));

                // لا تجدول البحث خلال الاختيار البرمجي من ItemSelectedRow (أي إعادة عرض الاسم فقط).
                if (_isUpdatingItemSelectedRow) return;

                // A search is scheduled only for non-blank text that differs from the selected
                // item's name, so typing back exactly that name does nothing. Blank text instead
                // invalidates the search state and empties the results.
                if (!string.IsNullOrWhiteSpace(value) && ItemSelectedRow?.Item?.Value != value)
                    Search.Schedule(); // idle debounce قبل البحث.
                else if (string.IsNullOrWhiteSpace(value))
                {
                    Search.Invalidate();
                    ItemRows.Clear();
                }
            }
        }

        private ObservableCollection<PurchaseItemModel> _itemRows = new();
        /// <summary>
        /// Search results. SafeSearchAsync refills this same collection, and blank search text
        /// clears it.
        /// </summary>
        public ObservableCollection<PurchaseItemModel> ItemRows
        {
            get => _itemRows;
            private set { _itemRows = value; OnPropertyChange(this, nameof(ItemRows)); }
        }

        private PurchaseItemModel _itemSelectedRow;
        public PurchaseItemModel ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                // Because the comparison is by reference, reselecting the same object does
                // nothing: it raises no PropertyChanged and so reloads no units or quantities.
                if (ReferenceEquals(_itemSelectedRow, value))
                    return;

                if (value != null)
                    Search.Invalidate(); // لا يعيد العرض بعد الاختيار المؤكّد.

                // The flag stays set through the notification and the name write-back and is
                // cleared in finally, so an exception from a handler cannot leave later typing
                // unable to schedule searches.
                _isUpdatingItemSelectedRow = true;
                try
                {
                    _itemSelectedRow = value;
                    OnPropertyChange(this, nameof(ItemSelectedRow));

                    // Only an item with a name overwrites the search text; clearing the selection
                    // leaves the typed text unchanged.
                    if (value?.Item?.Value != null)
                        ItemSeacrchValue = value.Item.Value;
                }
                finally
                {
                    _isUpdatingItemSelectedRow = false;
                }
            }
        }

        private ObservableCollection<Core.Shared.KeyValuePair> _measureUnitRows = new();
        /// <summary>
        /// Refilled from the selected item's ItemMeasureUnit list in
        /// LoadMeasureUnitsForSelectedItem.
        /// </summary>
        public ObservableCollection<Core.Shared.KeyValuePair> MeasureUnitRows
        {
            get => _measureUnitRows;
            private set { _measureUnitRows = value; OnPropertyChange(this, nameof(MeasureUnitRows)); }
        }

        private Core.Shared.KeyValuePair _measureUnitSelectedRow;
        /// <summary>
        /// Each change reloads Cost through OnVmPropertyChanged. Its Key is the measure-unit id
        /// used both for the cost lookup and for the saved line.
        /// </summary>
        public Core.Shared.KeyValuePair MeasureUnitSelectedRow
        {
            get => _measureUnitSelectedRow;
            set { _measureUnitSelectedRow = value; OnPropertyChange(this, nameof(MeasureUnitSelectedRow)); }
        }

        /// <summary>
        /// Starts at 1 and goes back to 1 after each line is added.
        /// </summary>
        private decimal _quantity = 1m;
        public decimal Quantity
        {
            get => _quantity;
            set
            {
                // LineTotal is derived from Quantity, so it is notified alongside it.
                _quantity = value;
                OnPropertyChange(this, nameof(Quantity));
                OnPropertyChange(this, nameof(LineTotal));
            }
        }

        /// <summary>
        /// Written only by LoadItemCostAsync and ResetItemInputFields. The private setter is where
        /// the margin calculator hooks in.
        /// </summary>
        private decimal _cost;
        /// <summary>
        /// كلفة الوحدة المختارة — للقراءة فقط.
        /// تغييرها يعيد احتساب سعر البيع عند تفعيل حاسبة الربح.
        /// </summary>
        public decimal Cost
        {
            get => _cost;
            private set
            {
                _cost = value;
                OnPropertyChange(this, nameof(Cost));
                if (UseMarginCalculator) RecomputeUnitPrice();
            }
        }

        private decimal _marginPercent;
        /// <summary>نسبة الربح — إدخال المستخدم؛ قابلة للسالب (خسارة متعمّدة).</summary>
        public decimal MarginPercent
        {
            get => _marginPercent;
            set
            {
                _marginPercent = value;
                OnPropertyChange(this, nameof(MarginPercent));
                // A negative margin lowers the price; for example, Cost 10 and MarginPercent -10
                // give UnitPrice 9.
                if (UseMarginCalculator) RecomputeUnitPrice();
            }
        }

        private decimal _unitPrice;
        /// <summary>
        /// سعر الوحدة (كلفة × (1 + ربح%) عند تفعيل الحاسبة) — قابل للتعديل من المستخدم.
        /// </summary>
        public decimal UnitPrice
        {
            get => _unitPrice;
            set
            {
                // A manual price lasts only while the calculator is on until the next change to
                // Cost, MarginPercent or UseMarginCalculator, because RecomputeUnitPrice then
                // overwrites it.
                _unitPrice = value;
                OnPropertyChange(this, nameof(UnitPrice));
                OnPropertyChange(this, nameof(LineTotal));
            }
        }

        private void RecomputeUnitPrice()
        {
            // Rounds to four decimals using decimal Math.Round's default to-even midpoint rule.
            // Example: Cost 3 and MarginPercent 33.333 give 3 × 1.33333 = 3.99999, stored as
            // 4.0000. Cost 10 and MarginPercent 25 give 12.5.
            UnitPrice = System.Math.Round(Cost * (1m + MarginPercent / 100m), 4);
        }

        private bool _useMarginCalculator = true;
        /// <summary>
        /// عند التفعيل يُحسب سعر البيع فوراً من الكلفة ونسبة الربح
        /// (سعر البيع = كلفة × (1 + الربح%)).
        /// </summary>
        public bool UseMarginCalculator
        {
            get => _useMarginCalculator;
            set
            {
                _useMarginCalculator = value;
                OnPropertyChange(this, nameof(UseMarginCalculator));
                // Turning the calculator off keeps the current UnitPrice, while turning it on
                // immediately replaces any manual price.
                if (UseMarginCalculator) RecomputeUnitPrice();
            }
        }

        /// <summary>
        /// Example: Quantity 3 and UnitPrice 12.5 give 37.5. The Quantity and UnitPrice setters
        /// raise its notification.
        /// </summary>
        public decimal LineTotal => Quantity * UnitPrice;

        private int _boxAvailableQuantity;
        /// <summary>الكمية المتاحة بوحدة الكرتون (عندما للصنف وحدتا قياس).</summary>
        public int BoxAvailableQuantity
        {
            get => _boxAvailableQuantity;
            private set
            {
                _boxAvailableQuantity = value;
                OnPropertyChange(this, nameof(BoxAvailableQuantity));
            }
        }

        private decimal _piceAvailableQuantity;
        /// <summary>
        /// الكمية المتاحة بالوحدة المختارة حالياً (القطعة إن كان للصنف وحدتا قياس،
        /// وإلا الوحدة الوحيدة المتاحة).
        /// </summary>
        public decimal PiceAvailableQuantity
        {
            get => _piceAvailableQuantity;
            private set
            {
                _piceAvailableQuantity = value;
                OnPropertyChange(this, nameof(PiceAvailableQuantity));
            }
        }

        private bool _hasTwoMeasureUnits;
        /// <summary>
        /// هل للصنف المحدد وحدتا قياس (كرتون + قطعة)؟ يتحكم هذا بظهور حقل الكرتون في
        /// الشاشة ووصف الكمية المتاحة.
        /// </summary>
        public bool HasTwoMeasureUnits
        {
            get => _hasTwoMeasureUnits;
            private set
            {
                _hasTwoMeasureUnits = value;
                OnPropertyChange(this, nameof(HasTwoMeasureUnits));
                // الوصف يعتمد على هذه القيمة أيضاً — يجب إبلاغ الشاشة.
                OnPropertyChange(this, nameof(AvailableQuantityLabel));
            }
        }

        /// <summary>
        /// النص الوصفي للكمية المتاحة بوحدة القطعة: "الكمية المتاحة بالقطعة"
        /// عندما للصنف وحدتا قياس، وإلا "الكمية المتاحة".
        /// </summary>
        public string AvailableQuantityLabel =>
            HasTwoMeasureUnits
                ? TranslationSource.Instance["InternalSalePieceQuantityLabel"]
                : TranslationSource.Instance["InternalSaleAvailableQuantityLabel"];

        /// <summary>
        /// يحمّل الكمية المتاحة للصنف في المخزن المصدر ويعرضها في حقلَي "الكمية المتاحة"
        /// و"الكمية المتاحة بالقطعة".
        /// يُستدعى تلقائياً عند اختيار صنف من قائمة البحث أو تغيير المخزن المصدر.
        /// </summary>
        /// <returns>
        /// Task يُكمل بعد اكتمال تحميل الكمية وتحديث الحقول. لا يُرجع قيمة.
        /// </returns>
        private async System.Threading.Tasks.Task LoadAvailableQuantityAsync()
        {
            // Without an item or a source inventory there is nothing to ask for, so the quantities
            // drop to zero instead of showing the previous item's stock.
            if (ItemSelectedRow?.Item == null || SelectedSourceInventory == null)
            {
                ResetAvailableQuantity();
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.SalesInvoices.GetItemAvailableQuantityAsync(
                    SelectedSourceInventory.Key,
                    ItemSelectedRow.Item.Key);

                if (!response.IsValid || response.Model is null)
                {
                    ResetAvailableQuantity();
                    return;
                }

                // The unit count comes from the selected row, not from the response. It is set
                // before the quantities, so AvailableQuantityLabel already matches them. With two
                // or more units the piece field gets PiceQuantity; with one unit it gets
                // AvailableQuantity.
                HasTwoMeasureUnits = (ItemSelectedRow.ItemMeasureUnit?.Count ?? 0) > 1;
                // The box quantity is copied whatever the unit count is.
                BoxAvailableQuantity = response.Model.BoxQuantity;
                PiceAvailableQuantity = HasTwoMeasureUnits
                    ? response.Model.PiceQuantity
                    : response.Model.AvailableQuantity;
            }
            catch (System.Exception ex)
            {
                // Failures are logged and shown as zero availability instead of being reported to
                // the user.
                _services.LogError("InternalSale / LoadAvailableQuantityAsync", null, ex);
                ResetAvailableQuantity();
            }
        }

        /// <summary>
        /// Setting HasTwoMeasureUnits to false also switches AvailableQuantityLabel back to the
        /// single-unit text.
        /// </summary>
        private void ResetAvailableQuantity()
        {
            BoxAvailableQuantity = 0;
            PiceAvailableQuantity = 0;
            HasTwoMeasureUnits = false;
        }

        /// <summary>
        /// يحمّل كلفة الوحدة للصنف في المخزن المصدر والوحدة المختارة ويعرضها في حقل
        /// "السعر" (<see cref="Cost"/>)، ثم يُعاد احتساب سعر البيع عبر
        /// <see cref="RecomputeUnitPrice"/> عند تفعيل حاسبة الربح.
        /// </summary>
        private async System.Threading.Tasks.Task LoadItemCostAsync()
        {
            // All three selections are required. The request sends the source inventory key and
            // the measure-unit key, not the item key.
            if (ItemSelectedRow?.Item == null || SelectedSourceInventory == null || MeasureUnitSelectedRow == null)
            {
                Cost = 0m;
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Inventory.GetItemUnitCostAsync(
                    SelectedSourceInventory.Key,
                    MeasureUnitSelectedRow.Key);

                // An invalid response yields 0. With the calculator on, that also sets UnitPrice
                // to 0, which blocks CanAddItem until a price is entered.
                Cost = response.IsValid ? response.Model : 0m;
            }
            catch (System.Exception ex)
            {
                _services.LogError("InternalSale / LoadItemCostAsync", null, ex);
                Cost = 0m;
            }
        }

        // ------------------------------------------------------------
        // Item grid (pending lines)
        // ------------------------------------------------------------
        private ObservableCollection<InternalSaleItemRow> _items = new();
        /// <summary>
        /// The pending lines: AddCurrentItem appends to it, RemoveSelectedItem removes from it and
        /// ClearAsync empties it. CanSave requires at least one line.
        /// </summary>
        public ObservableCollection<InternalSaleItemRow> Items
        {
            get => _items;
            private set { _items = value; OnPropertyChange(this, nameof(Items)); }
        }

        private InternalSaleItemRow _selectedItem;
        /// <summary>
        /// Used only to pick the line that RemoveSelectedItem removes.
        /// </summary>
        public InternalSaleItemRow SelectedItem
        {
            get => _selectedItem;
            set { _selectedItem = value; OnPropertyChange(this, nameof(SelectedItem)); }
        }

        // ------------------------------------------------------------
        // Lifecycle
        // ------------------------------------------------------------
        public async System.Threading.Tasks.Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                // With no branch, the fallback Guid.Empty causes the source-inventory load below
                // to be skipped.
                var currentBranch = _currentUser.CurrentBranchId ?? System.Guid.Empty;

                var deptResponse = await app.Department.IndexAsync();
                if (deptResponse.IsValid && deptResponse.Model != null)
                {
                    var filteredList = new System.Collections.Generic.List<Core.Shared.KeyValuePair>();
                    
                    foreach (var dept in deptResponse.Model)
                    {
                        // The user's own branch id is compared with department keys and excluded,
                        // so it never appears as a sale target.
                        if (dept.Key != currentBranch)
                        {
                            filteredList.Add(dept);
                        }
                    }
                    
                    // The existing bound collections are refilled; the private setters are not
                    // used here.
                    TargetDepartments.Replace(filteredList);
                }

                var currencyResponse = await app.Currencies.IndexAsync();
                // A valid response without a currency list leaves Currencies untouched.
                if (currencyResponse.IsValid)
                {
                    if (currencyResponse.Model?.Currencies != null)
                    {
                        var list = new System.Collections.Generic.List<Core.Shared.KeyValuePair>();
                        foreach (var c in currencyResponse.Model.Currencies)
                            list.Add(new Core.Shared.KeyValuePair { Key = c.Id, Value = $"{c.Name} ({c.Code})" });
                        Currencies.Replace(list);
                    }
                }

                if (currentBranch != System.Guid.Empty)
                {
                    var inventoryResponse = await app.Inventory.GetByDepartmentAsync(currentBranch);
                    if (inventoryResponse.IsValid && inventoryResponse.Model != null)
                    {
                        SourceInventories.Replace(inventoryResponse.Model);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // All three loads share one try block, so an exception in an early call skips the
                // remaining lists, and the exception is only logged.
                _services.LogError("InternalSale / LoadAsync", null, ex);
            }
        }

        // ------------------------------------------------------------
        // Target department / inventory cascade
        // ------------------------------------------------------------
        private async void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This async void handler runs inside each setter's notification. Each branch's
            // awaited loads continue after the setter has returned, and each async loader catches
            // and logs its own exceptions.
            if (e.PropertyName == nameof(SelectedTargetDepartment) && SelectedTargetDepartment != null)
            {
                await LoadTargetInventoriesAsync(SelectedTargetDepartment.Key);
            }

            if (e.PropertyName == nameof(ItemSelectedRow))
            {
                // Measure units load synchronously first. Preselecting the first unit raises
                // MeasureUnitSelectedRow, which re-enters this handler and starts
                // LoadItemCostAsync before the quantity load below begins.
                LoadMeasureUnitsForSelectedItem();
                await LoadAvailableQuantityAsync();
            }

            if (e.PropertyName == nameof(MeasureUnitSelectedRow))
            {
                await LoadItemCostAsync();
            }

            if (e.PropertyName == nameof(SelectedSourceInventory))
            {
                // Both values depend on the source inventory; they are loaded in sequence, not in
                // parallel.
                await LoadAvailableQuantityAsync();
                await LoadItemCostAsync();
            }

            await System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// يحمّل المخازن المتاحة للقسم الهدف في الحقل المساعد "المخزن الهدف",
        /// ويصفّر المخزن المختار سابقاً لأنه قد لا ينتمي إلى قسم الهدف الجديد.
        /// </summary>
        /// <param name="targetDeptId">معرّف القسم الهدف للاستعلام</param>
        /// <returns>Task يُكمل بعد تحميل المخازن. يمسح المخازن المعروضة عند فشل الاستجابة.</returns>
        private async System.Threading.Tasks.Task LoadTargetInventoriesAsync(System.Guid targetDeptId)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Inventory.GetByDepartmentAsync(targetDeptId);
                // On a failed response the list is emptied, but SelectedTargetInventory is not
                // reset on this path.
                if (!response.IsValid || response.Model is null)
                {
                    TargetInventories.Clear();
                    return;
                }

                TargetInventories.Replace(response.Model);
                SelectedTargetInventory = null;
            }
            catch (System.Exception ex)
            {
                // The department id is passed to the log, and the existing list and selection stay
                // as they were.
                _services.LogError("InternalSale / LoadTargetInventoriesAsync", targetDeptId, ex);
            }
        }

        private void LoadMeasureUnitsForSelectedItem()
        {
            // A missing unit list clears both the units and the selection, which also makes
            // LoadItemCostAsync set Cost to 0.
            if (ItemSelectedRow?.ItemMeasureUnit == null)
            {
                MeasureUnitRows.Clear();
                MeasureUnitSelectedRow = null;
                return;
            }

            MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit);
            // The first unit in the item's list is preselected, and an empty list leaves the
            // selection null.
            MeasureUnitSelectedRow = MeasureUnitRows.Count > 0 ? MeasureUnitRows[0] : null;
        }

        // ------------------------------------------------------------
        // Item search
        // ------------------------------------------------------------
        /// <summary>
        /// بحث أصناف بالاسم أو الباركود مع منع القوائم القديمة.
        /// </summary>
        private async System.Threading.Tasks.Task SafeSearchAsync()
        {
            // The version is taken before any await, so it identifies this run among overlapping
            // searches.
            int version = Search.BeginRequest();

            try
            {
                // Reads the current search text when the run starts, not a value captured at
                // scheduling time.
                if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    ItemRows.Clear();
                    return;
                }

                using var app = await _services.InitializeAsync(false);
                var response = await app.Inventory.FilterItemByNameOrBarcodeAsync(ItemSeacrchValue);

                // A response that arrives after another run has taken a newer version is dropped
                // without touching ItemRows.
                if (!Search.IsCurrent(version))
                    return;

                if (!response.IsValid || response.Model == null)
                {
                    ItemRows.Clear();
                    return;
                }

                ItemRows.Replace(response.Model);
            }
            catch (System.Exception ex)
            {
                // Errors are logged together with the search text, and the current results stay in
                // place.
                _services.LogError("InternalSale / SafeSearchAsync", ItemSeacrchValue, ex);
            }
        }

        // ------------------------------------------------------------
        // Line item operations
        // ------------------------------------------------------------
        private bool CanAddItem()
        {
            // A zero or negative price blocks adding, so an item whose cost loads as 0 needs a
            // manually entered UnitPrice.
            return ItemSelectedRow != null
                && MeasureUnitSelectedRow != null
                && Quantity > 0
                && UnitPrice > 0;
        }

        /// <summary>
        /// يضيف الصنف المختار إلى قائمة أصناف البيع الداخلي ثم يمسح حقول اختيار الصنف.
        /// يحفظ الوحدة المختارة وتسميتها مع الكمية والكلفة والنسبة وسعر الوحدة.
        /// </summary>
        private System.Threading.Tasks.Task AddCurrentItem()
        {
            // The guard is repeated so that a direct call cannot add an incomplete line.
            if (!CanAddItem())
                return System.Threading.Tasks.Task.CompletedTask;

            // Every value is read before ResetItemInputFields clears the inputs.
            var selectedMeasureUnit = MeasureUnitSelectedRow;
            // Adding the same item and unit twice creates two separate lines; they are not merged.
            Items.Add(new InternalSaleItemRow
            {
                ItemMeasureUnitId = selectedMeasureUnit.Key,
                ItemName = ItemSelectedRow.Item?.Value,
                MeasureUnitName = selectedMeasureUnit.Value,
                Quantity = Quantity,
                Cost = Cost,
                MarginPercent = MarginPercent,
                UnitPrice = UnitPrice,
                UseMarginCalculator = UseMarginCalculator
            });

            ResetItemInputFields();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// يمسح حقول اختيار الصنف (الكمية، الكلفة، النسبة، سعر الوحدة، الخيارات،
        /// الكميات المتاحة، الوحدات والصنف المختار).
        /// يُستدعى من <see cref="AddCurrentItem"/> وعند مسح النموذج.
        /// </summary>
        private void ResetItemInputFields()
        {
            // The search text is cleared before the selection, so the blank-text path invalidates
            // the search and empties ItemRows. Clearing ItemSelectedRow then raises a change that
            // resets units, cost and availability through OnVmPropertyChanged.
            ItemSeacrchValue = null;
            ItemSelectedRow = null;
            MeasureUnitRows.Clear();
            MeasureUnitSelectedRow = null;

            Quantity = 1m;
            // With the calculator still on, each of these recomputes gives 0. UnitPrice is set to
            // 0 explicitly as well, for the case where the calculator was off.
            Cost = 0m;
            MarginPercent = 0m;
            UnitPrice = 0m;
            UseMarginCalculator = true;

            ResetAvailableQuantity();
        }

        private System.Threading.Tasks.Task RemoveSelectedItem()
        {
            if (SelectedItem == null)
                return System.Threading.Tasks.Task.CompletedTask;

            // The selected row object is removed, but SelectedItem itself is not cleared here.
            Items.Remove(SelectedItem);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        // ------------------------------------------------------------
        // Save / Clear
        // ------------------------------------------------------------
        private bool CanSave()
        {
            // The target inventory is not part of this check. TryBuildInputModel repeats the other
            // checks and also rejects empty keys.
            return _currentUser.HasPermission(EnumPermission.CreateInternalSale)
                && SelectedTargetDepartment != null
                && SelectedSourceInventory != null
                && SelectedCurrency != null
                && Items.Count > 0;
        }

        private async System.Threading.Tasks.Task SafeSaveAsync()
        {
            // SaveAsync runs through the services' SafeExcuteAsync wrapper.
            await _services.SafeExcuteAsync(SaveAsync);
        }

        /// <summary>
        /// يحفظ عملية بيع داخلي جديدة بناءً على بيانات النموذج الحالية.
        /// يبني الطلب عبر <see cref="TryBuildInputModel"/> ثم يرسله إلى خدمة البيع الداخلي،
        /// ويمسح النموذج بعد نجاح الإنشاء، ويعرض رسالة النجاح أو الفشل.
        /// </summary>
        /// <returns>Task يُكمل بعد إنشاء السجل وعرض الرسالة للمستخدم.</returns>
        private async System.Threading.Tasks.Task SaveAsync()
        {
            // Validation runs before any service scope is opened, and only the message of the
            // first failing rule is shown.
            if (!TryBuildInputModel(out var input, out var validationMessage))
            {
                _services.DisplayMessage(validationMessage);
                return;
            }

            try
            {
                using var app = await _services.InitializeAsync(false);
                var saveResponse = await app.InternalSale.CreateAsync(input);
                // The response is shown whether or not it is valid, and only a valid one clears
                // the form.
                _services.DisplayMessage(saveResponse);
                if (saveResponse.IsValid)
                    await ClearAsync();
            }
            catch (System.Exception ex)
            {
                // Walks to the innermost exception. For A wrapping B wrapping C, the message shows
                // C's type name and text, while the log receives the whole chain.
                var root = ex;
                while (root.InnerException != null)
                    root = root.InnerException;
                _services.DisplayMessage(string.Format(TranslationSource.Instance["SaveErrorPrefix"], root.GetType().Name, root.Message));
                _services.LogError("InternalSale / SaveAsync", null, ex);
            }
        }

        private async System.Threading.Tasks.Task ClearAsync()
        {
            // The date, source inventory and currency are kept for the next sale; only the note,
            // the target and the lines are reset.
            Note = null;
            SelectedTargetDepartment = null;
            SelectedTargetInventory = null;
            Items.Clear();

            ResetItemInputFields();

            await System.Threading.Tasks.Task.CompletedTask;
        }

        private bool TryBuildInputModel(out Core.Models.InternalSales.InputModel input, out string validationMessage)
        {
            input = null;
            validationMessage = string.Empty;

            // Rules are checked in a fixed order. The first failure returns its translated message
            // and leaves input null.
            if (SelectedTargetDepartment == null || SelectedTargetDepartment.Key == System.Guid.Empty)
            {
                validationMessage = TranslationSource.Instance["SelectTargetDepartment"];
                return false;
            }
            if (SelectedSourceInventory == null || SelectedSourceInventory.Key == System.Guid.Empty)
            {
                validationMessage = TranslationSource.Instance["SelectSourceInventory"];
                return false;
            }
            if (SelectedCurrency == null || SelectedCurrency.Key == System.Guid.Empty)
            {
                validationMessage = TranslationSource.Instance["SelectCurrency"];
                return false;
            }
            if (Items.Count == 0)
            {
                validationMessage = TranslationSource.Instance["AddAtLeastOneItem"];
                return false;
            }

            var rowInputs = new System.Collections.Generic.List<InternalSaleItemInput>();
            foreach (var row in Items)
            {
                // These per-row checks repeat the CanAddItem rules for quantity and price, add a
                // check for an empty unit id, and stop at the first bad row.
                if (row.ItemMeasureUnitId == System.Guid.Empty)
                {
                    validationMessage = TranslationSource.Instance["ItemWithoutMeasureUnit"];
                    return false;
                }
                if (row.Quantity <= 0m)
                {
                    validationMessage = TranslationSource.Instance["QuantityMustBePositivePerItem"];
                    return false;
                }
                if (row.UnitPrice <= 0m)
                {
                    validationMessage = TranslationSource.Instance["UnitPriceMustBePositive"];
                    return false;
                }

                // Only the unit id, quantity and unit price are sent; cost, margin, names and the
                // calculator flag stay in the grid.
                rowInputs.Add(new InternalSaleItemInput
                {
                    ItemMeasureUnitId = row.ItemMeasureUnitId,
                    Quantity = row.Quantity,
                    UnitPrice = row.UnitPrice
                });
            }

            input = new Core.Models.InternalSales.InputModel
            {
                Date = Date,
                Note = Note,
                SourceDepartmentId = _currentUser.CurrentBranchId ?? System.Guid.Empty,
                TargetDepartmentId = SelectedTargetDepartment.Key,
                SourceInventoryId = SelectedSourceInventory.Key,
                TargetInventoryId = SelectedTargetInventory?.Key,
                CurrencyId = SelectedCurrency.Key,
                UserId = _currentUser.Id,
                Items = rowInputs
            };
            return true;
        }
    }

    /// <summary>
    /// سطر عرض داخل الجدول قبل الإرسال.
    /// كل سطر يمثل زوج (صنف، وحدة قياس) مع كميته وقيمة وحدته.
    /// </summary>
    public class InternalSaleItemRow
    {
        /// <summary>
        /// The measure-unit id is the only identifier kept; apart from its display name, the item
        /// is not stored.
        /// </summary>
        public System.Guid ItemMeasureUnitId { get; set; }
        public string ItemName { get; set; }
        public string MeasureUnitName { get; set; }
        /// <summary>
        /// Plain auto-properties without change notification. AddCurrentItem copies the form's
        /// values into them when it creates the row.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal Cost { get; set; }
        public decimal MarginPercent { get; set; }
        public decimal UnitPrice { get; set; }
        /// <summary>هل حُسب هذا السطر بتفعيل حاسبة الربح؟</summary>
        public bool UseMarginCalculator { get; set; }

        /// <summary>
        /// Computed on each read; for example, Quantity 2 and UnitPrice 9 give 18.
        /// </summary>
        public decimal LineTotal => Quantity * UnitPrice;
    }
}
