/// <summary>
/// Form View Model for ManufacturingProcess
/// </summary>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ManufacturingExpenses;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using InputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.OutputModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses
{
    /// <summary>
    /// Backs a WPF form that records a manufacturing process: a chosen inventory, a dated and
    /// numbered header, detail rows of raw materials and finished products (each with an item, a
    /// measure unit and a quantity), and a list of manufacturing expenses with payment data. Typed
    /// search text drives a server filter that fills ItemRows, and choosing an item loads its
    /// measure units. AddDetail turns the current selection into a grid row, and AddExpenseToList
    /// keeps TotelManufacturingExpenses as a running sum of paid values. CreateAsync and
    /// UpdateAsync build an InputModel from both grids under a CanExecute guard and an IdempotentId
    /// that ClearAsync renews. LoadEditAsync fills the same state from a stored process.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built once from the owning window in the constructor. Every server call opens a
        /// short-lived app scope through it, and messages, confirmations and error logs also go
        /// through it.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Read by CanCreate and CanUpdate to check the create and update permissions for
        /// manufacturing processes.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Guid.Empty means a new, unsaved process. IsEditMode, IsNotEditMode and CanUpdate all
        /// test against it.
        /// </summary>
        private Guid _id = Guid.Empty;
        private int _number;
        /// <summary>
        /// Holds today's date with the time part cut to midnight; ClearAsync resets it the same
        /// way.
        /// </summary>
        private DateTime _date = DateTime.Now.Date;
        private string _note;
        private KeyValuePair _inventorySelectedRow;
        private ObservableCollection<KeyValuePair> _inventoryRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _itemRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<ManufacturingDetailGridRow> _processDetailRows = new ObservableCollection<ManufacturingDetailGridRow>();
        private ManufacturingDetailGridRow _processDetailSelectedRow;
        /// <summary>
        /// New detail rows take this type, so with no change by the user every added row is a raw
        /// material.
        /// </summary>
        private DetailType _selectedDetailType = DetailType.RawMaterial;
        private KeyValuePair _itemSelectedRow;
        private string _itemSearchValue;
        private bool _isUpdatingItemSelection = false;
        /// <summary>
        /// Starts at 1, and AddDetail and ClearAsync put it back to 1, so the next row defaults to
        /// a quantity of one.
        /// </summary>
        private decimal _quantity = 1;
        /// <summary>
        /// Cleared while a create or update runs. Each command predicate except the New commands
        /// ANDs it in, so those commands report false until the finally block sets it back.
        /// </summary>
        private bool _canExecute = true;
        private ObservableCollection<ManufacturingExpenseGridRow> _manufacturingExpenseGridRows = new ObservableCollection<ManufacturingExpenseGridRow>();
        private ManufacturingExpenseGridRow _manufacturingExpenseSelectedRow;
        private ObservableCollection<KeyValuePair> _expenseRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _expenseSelectedRow;
        private decimal _value = 0;
        /// <summary>
        /// Running total of the PaidValue of every expense row, not of their full Value.
        /// AddExpenseToList and RemoveExpense adjust it step by step, and LoadEditAsync recomputes
        /// it from the loaded rows.
        /// </summary>
        private decimal _totelManufacturingExpenses = 0;
        /// <summary>
        /// Starts as cash, so PaidValue follows Value until the user switches to delayed payment.
        /// </summary>
        private PaymentType _paymentType = PaymentType.cash;
        private ObservableCollection<KeyValuePair> _paymentMethodRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _paymentMethodSelectedRow;
        private decimal _paidValue = 0;
        private ObservableCollection<KeyValuePair> _targetAccountRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _targetAccountSelectedRow;
        private ObservableCollection<KeyValuePair> _measureUnitRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _measureUnitSelectedRow;

        /// <summary>
        /// يحدث بعد اكتمال الحفظ لأي سبب ويجب التعامل معة بواسطة الكود البرمجي الخاص بالواجهات حيث تقوم هذة الايفينت بتنفيذ الاكشن المبرمج خارجيا
        /// </summary>
        public event Action CreateComplete = () => { };

        /// <summary>
        /// Wires each command to its handler and predicate, then gives the form its first
        /// IdempotentId. The expense commands reuse CanCreate, so they need the create permission
        /// and an idle form. The two New commands are always enabled.
        /// </summary>
        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            UpdateCommand = new RelayCommand(SafeUpdateAsync, CanUpdate);
            AddDetailCommand = new RelayCommand(AddDetail, CanAddDetail);
            RemoveDetailCommand = new RelayCommand(RemoveDetail, CanRemoveDetail);
            ExpenseCommand = new RelayCommand(OpenExpenseWindow, CanCreate);
            AddExpenseCommand = new RelayCommand(AddExpenseToList, CanCreate);
            RemoveFromExpenseCommand = new RelayCommand(RemoveExpense, CanCreate);
            NewExpenseCommand = new RelayCommand(ClearNewManufacturingExpenseAsync, () => true);

            // This value ties a save to the form's current state. SafeCreateAsync and
            // SafeUpdateAsync capture it, and ClearAsync replaces it after a successful create.
            IdempotentId = Guid.NewGuid();
        }

        #region Commands 
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand UpdateCommand { get; }
        public RelayCommand AddDetailCommand { get; }
        public RelayCommand RemoveDetailCommand { get; }
        public RelayCommand ExpenseCommand { get; }
        public RelayCommand AddExpenseCommand { get; }
        public RelayCommand RemoveFromExpenseCommand { get; }
        public RelayCommand NewExpenseCommand { get; }
        #endregion

        #region Properties
        /// <summary>
        /// The setter is private, so only the constructor and ClearAsync change it. CreateAsync and
        /// UpdateAsync compare the id they were handed with this value and stop when the two
        /// differ.
        /// </summary>
        public Guid IdempotentId { get; private set; }

        public Guid Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChange(nameof(Id));
                // IsEditMode and IsNotEditMode are computed from Id and hold no state of their
                // own, so they are raised here to make bindings re-read them.
                OnPropertyChange(nameof(IsEditMode));
                OnPropertyChange(nameof(IsNotEditMode));
            }
        }

        public bool IsEditMode => (Id != Guid.Empty);
        public bool IsNotEditMode => (Id == Guid.Empty);

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(nameof(Number));
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange(nameof(Date));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChange(nameof(Note));
            }
        }

        public ObservableCollection<KeyValuePair> InventoryRows
        {
            get => _inventoryRows;
            set
            {
                _inventoryRows = value;
                OnPropertyChange(nameof(InventoryRows));
            }
        }

        public KeyValuePair InventorySelectedRow
        {
            get => _inventorySelectedRow;
            set
            {
                _inventorySelectedRow = value;
                OnPropertyChange(nameof(InventorySelectedRow));
            }
        }

        public ObservableCollection<KeyValuePair> ItemRows
        {
            get => _itemRows;
            set
            {
                // The setter writes old and new counts to the console before and after raising the
                // change. It swaps the whole collection, while most code in this class edits the
                // existing instance in place.
                Console.WriteLine($"[ItemRows] ===== تحديث ItemRows =====");
                Console.WriteLine($"[ItemRows] العدد القديم: {_itemRows?.Count ?? 0}");
                Console.WriteLine($"[ItemRows] العدد الجديد: {value?.Count ?? 0}");
                _itemRows = value;
                OnPropertyChange(nameof(ItemRows));
                Console.WriteLine($"[ItemRows] ===== انتهى التحديث =====");
            }
        }

        public KeyValuePair ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                Console.WriteLine($"[ItemSelectedRow] ===== بدء التحديث =====");
                Console.WriteLine($"[ItemSelectedRow] القيمة القديمة: {_itemSelectedRow?.Value ?? "null"} (Key: {_itemSelectedRow?.Key})");
                Console.WriteLine($"[ItemSelectedRow] القيمة الجديدة: {value?.Value ?? "null"} (Key: {value?.Key})");
                
                // The field is stored and the change raised before the unit load starts, because
                // LoadItemMeasureUnitsAsync reads ItemSelectedRow to know which item to look up.
                _itemSelectedRow = value;
                OnPropertyChange(nameof(ItemSelectedRow));
                
                // عند تغيير الصنف، تحميل وحدات القياس المتاحة
                if (ItemSelectedRow != null)
                {
                    Console.WriteLine($"[ItemSelectedRow] تم اختيار الصنف: {ItemSelectedRow.Value} - بدء تحميل وحدات القياس");
                    // The task is discarded and not awaited, so the setter returns before the
                    // units arrive. MeasureUnitRows and MeasureUnitSelectedRow still show their
                    // earlier values until the load finishes. Errors are caught and logged inside
                    // the method.
                    _ = LoadItemMeasureUnitsAsync();
                }
                else
                {
                    // Setting the item to null only logs. The measure unit list and its selection
                    // are left as they were; AddDetail and ClearAsync set MeasureUnitSelectedRow
                    // to null themselves.
                    Console.WriteLine($"[ItemSelectedRow] تم إلغاء التحديد - ItemSelectedRow أصبح null");
                }
                Console.WriteLine($"[ItemSelectedRow] ===== انتهى التحديث =====");
            }
        }

        /// <summary>قائمة وحدات القياس للصنف المحدد</summary>
        public ObservableCollection<KeyValuePair> MeasureUnitRows
        {
            get => _measureUnitRows;
            set
            {
                Console.WriteLine($"[MeasureUnitRows] ===== تحديث MeasureUnitRows =====");
                Console.WriteLine($"[MeasureUnitRows] العدد القديم: {_measureUnitRows?.Count ?? 0}");
                Console.WriteLine($"[MeasureUnitRows] العدد الجديد: {value?.Count ?? 0}");
                _measureUnitRows = value;
                OnPropertyChange(nameof(MeasureUnitRows));
                Console.WriteLine($"[MeasureUnitRows] ===== انتهى التحديث =====");
            }
        }

        /// <summary>وحدة القياس المحددة</summary>
        public KeyValuePair MeasureUnitSelectedRow
        {
            get => _measureUnitSelectedRow;
            set
            {
                Console.WriteLine($"[MeasureUnitSelectedRow] ===== تحديث MeasureUnitSelectedRow =====");
                Console.WriteLine($"[MeasureUnitSelectedRow] القيمة القديمة: {_measureUnitSelectedRow?.Value ?? "null"}");
                Console.WriteLine($"[MeasureUnitSelectedRow] القيمة الجديدة: {value?.Value ?? "null"}");
                _measureUnitSelectedRow = value;
                OnPropertyChange(nameof(MeasureUnitSelectedRow));
                Console.WriteLine($"[MeasureUnitSelectedRow] ===== انتهى التحديث =====");
            }
        }

        public ObservableCollection<ManufacturingDetailGridRow> ProcessDetailRows
        {
            get => _processDetailRows;
            set
            {
                _processDetailRows = value;
                OnPropertyChange(nameof(ProcessDetailRows));
            }
        }

        public ManufacturingDetailGridRow ProcessDetailSelectedRow
        {
            get => _processDetailSelectedRow;
            set
            {
                _processDetailSelectedRow = value;
                OnPropertyChange(nameof(ProcessDetailSelectedRow));
            }
        }

        public DetailType SelectedDetailType
        {
            get => _selectedDetailType;
            set
            {
                _selectedDetailType = value;
                OnPropertyChange(nameof(SelectedDetailType));
            }
        }

        public string ItemSearchValue
        {
            get => _itemSearchValue;
            set
            {
                // Skipping an unchanged value stops a repeated binding update from starting
                // another server search.
                if (_itemSearchValue == value)
                    return;


                _itemSearchValue = value;
                OnPropertyChange(nameof(ItemSearchValue));

                // البحث عن الصنف عند تغيير النص
                if (!string.IsNullOrWhiteSpace(ItemSearchValue))
                {
                    // The search runs as a discarded task with no cancellation token. Each
                    // keystroke starts its own request, and each response replaces ItemRows when
                    // it arrives.
                    _ = SearchItemAsync(ItemSearchValue);
                }
                else
                {
                    // Empty or whitespace-only text empties the item list at once, with no server
                    // call.
                    ItemRows.Clear();
                }
            }
        }

        public decimal Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChange(nameof(Quantity));
            }
        }

        public bool CanExecute
        {
            get => _canExecute;
            set
            {
                _canExecute = value;
                OnPropertyChange(nameof(CanExecute));
            }
        }

        public ObservableCollection<ManufacturingExpenseGridRow> ManufacturingExpenseGridRows
        {
            get => _manufacturingExpenseGridRows;
            set
            {
                _manufacturingExpenseGridRows = value;
                OnPropertyChange(nameof(ManufacturingExpenseGridRows));
            }
        }

        public ManufacturingExpenseGridRow ManufacturingExpenseSelectedRow
        {
            get => _manufacturingExpenseSelectedRow;
            set
            {
                _manufacturingExpenseSelectedRow = value;
                OnPropertyChange(nameof(ManufacturingExpenseSelectedRow));
            }
        }

        public ObservableCollection<KeyValuePair> ExpenseRows
        {
            get => _expenseRows;
            set
            {
                _expenseRows = value;
                OnPropertyChange(nameof(ExpenseRows));
            }
        }

        public KeyValuePair ExpenseSelectedRow
        {
            get => _expenseSelectedRow;
            set
            {
                _expenseSelectedRow = value;
                OnPropertyChange(nameof(ExpenseSelectedRow));
            }
        }

        public decimal Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChange(nameof(Value));

                // For cash payments the paid amount always equals the expense value. Typing 150
                // here while the type is cash also sets PaidValue to 150.
                if (PaymentType == PaymentType.cash)
                {
                    PaidValue = value;
                }
            }
        }

        public decimal TotelManufacturingExpenses
        {
            get => _totelManufacturingExpenses;
            set
            {
                _totelManufacturingExpenses = value;
                OnPropertyChange(nameof(TotelManufacturingExpenses));
            }
        }

        public PaymentType PaymentType
        {
            get => _paymentType;
            set
            {
                _paymentType = value;
                OnPropertyChange(nameof(PaymentType));
                // Both of these are computed from PaymentType and are true only for Delayed, so
                // the view re-reads them here to show or enable the target account and paid amount
                // fields.
                OnPropertyChange(nameof(IsTargetAccountRequired));
                OnPropertyChange(nameof(IsPaidValueEnabled));

                // Switching back to cash overwrites any paid amount typed during delayed payment.
                // With Value 200 and PaidValue 50, choosing cash makes PaidValue 200.
                if (value == PaymentType.cash)
                {
                    PaidValue = Value;
                }
            }
        }

        public ObservableCollection<KeyValuePair> PaymentMethodRows
        {
            get => _paymentMethodRows;
            set
            {
                _paymentMethodRows = value;
                OnPropertyChange(nameof(PaymentMethodRows));
            }
        }

        public KeyValuePair PaymentMethodSelectedRow
        {
            get => _paymentMethodSelectedRow;
            set
            {
                _paymentMethodSelectedRow = value;
                OnPropertyChange(nameof(PaymentMethodSelectedRow));
            }
        }

        public decimal PaidValue
        {
            get => _paidValue;
            set
            {
                _paidValue = value;
                OnPropertyChange(nameof(PaidValue));
            }
        }

        public ObservableCollection<KeyValuePair> TargetAccountRows
        {
            get => _targetAccountRows;
            set
            {
                _targetAccountRows = value;
                OnPropertyChange(nameof(TargetAccountRows));
            }
        }

        public KeyValuePair TargetAccountSelectedRow
        {
            get => _targetAccountSelectedRow;
            set
            {
                _targetAccountSelectedRow = value;
                OnPropertyChange(nameof(TargetAccountSelectedRow));
            }
        }

        public bool IsTargetAccountRequired => PaymentType == PaymentType.Delayed;

        public bool IsPaidValueEnabled => PaymentType == PaymentType.Delayed;
        #endregion

        /// <summary>
        /// Raises CreateComplete after a successful create or update. The event starts with an
        /// empty handler, so this call works even when no view has subscribed.
        /// </summary>
        protected virtual void OnCreateComplete()
        {
            CreateComplete();
        }

        #region Methods
        /// <summary>
        /// Fetches the form's lookup data in one call. A failed response is shown to the user and
        /// leaves the current lists and number unchanged. An exception is logged only, with no
        /// message shown.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Manufacturing.LoadAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The inventory and item lists are filled in place, so the collection instances
                // bound to the view stay the same.
                InventoryRows.Replace(response.Model.Inventories);
                ItemRows.Replace(response.Model.Items);
                // The number comes from LastProcessNumber and is used as returned. ClearAsync
                // depends on this call to refresh Number after a save.
                Number = response.Model.LastProcessNumber;
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / FormViewModel / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Loads the measure units for the selected item by running the same item filter used for
        /// search. It then keeps only the result whose key matches the selection and auto-selects
        /// that item's first unit.
        /// </summary>
        private async Task LoadItemMeasureUnitsAsync()
        {
            if (ItemSelectedRow == null)
            {
                Console.WriteLine($"[LoadItemMeasureUnitsAsync] ItemSelectedRow is null - إلغاء العملية");
                return;
            }

            Console.WriteLine($"[LoadItemMeasureUnitsAsync] ===== بدء تحميل وحدات القياس =====");
            Console.WriteLine($"[LoadItemMeasureUnitsAsync] الصنف المحدد: {ItemSelectedRow.Value} (Key: {ItemSelectedRow.Key})");

            try
            {
                using var app = await _services.InitializeAsync(false);
                Console.WriteLine($"[LoadItemMeasureUnitsAsync] استدعاء FilterItemMAsync للبحث عن: {ItemSelectedRow.Value}");
                
                // The filter is given the item's display text, not its key, so it can return
                // several items with similar names. The key match below picks out the right one.
                var response = await app.PurchaseInvoice.FilterItemMAsync(ItemSelectedRow.Value);

                if (!response.IsValid)
                {
                    Console.WriteLine($"[LoadItemMeasureUnitsAsync] فشل البحث: {response.Message}");
                    _services.DisplayMessage(response);
                    return;
                }

                Console.WriteLine($"[LoadItemMeasureUnitsAsync] تم العثور على {response.Model.Count} نتيجة");

                // Matching by Key keeps a unit list from a different item that shares part of the
                // name from being used.
                var itemModel = response.Model.FirstOrDefault(i => i.Item.Key == ItemSelectedRow.Key);
                if (itemModel != null && itemModel.ItemMeasureUnit != null)
                {
                    // Each item measure unit entry is flattened to its inner MeasureUnit key-value
                    // pair. Its Key is what later goes out as ItemMeasureUnitId.
                    var measureUnits = itemModel.ItemMeasureUnit
                        .Select(mu => mu.MeasureUnit.MeasureUnit)
                        .ToList();
                    
                    Console.WriteLine($"[LoadItemMeasureUnitsAsync] تم العثور على {measureUnits.Count} وحدة قياس للصنف");
                    foreach (var mu in measureUnits)
                    {
                        Console.WriteLine($"[LoadItemMeasureUnitsAsync] - وحدة قياس: {mu.Value} (Key: {mu.Key})");
                    }
                    
                    // The bound collection is refilled in place, then the first unit is chosen so
                    // that AddDetail can run without a manual unit choice.
                    MeasureUnitRows.Replace(measureUnits);
                    
                    if (MeasureUnitRows.Count > 0)
                    {
                        MeasureUnitSelectedRow = MeasureUnitRows.FirstOrDefault();
                        Console.WriteLine($"[LoadItemMeasureUnitsAsync] تم تحديد وحدة القياس الافتراضية: {MeasureUnitSelectedRow?.Value}");
                    }
                    else
                    {
                        MeasureUnitSelectedRow = null;
                    }
                }
                else
                {
                    Console.WriteLine($"[LoadItemMeasureUnitsAsync] تحذير: لم يتم العثور على الصنف أو وحدات القياس");
                    // The previous item's units and MeasureUnitSelectedRow are cleared.
                    MeasureUnitRows.Clear();
                    // When the item is not among the results, or has no unit list, the units and
                    // the selection are emptied. CanAddDetail then stays false for this item.
                    MeasureUnitSelectedRow = null;
                }
                
                Console.WriteLine($"[LoadItemMeasureUnitsAsync] ===== انتهى تحميل وحدات القياس =====");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[LoadItemMeasureUnitsAsync] خطأ: {ex.Message}");
                Console.WriteLine($"[LoadItemMeasureUnitsAsync] StackTrace: {ex.StackTrace}");
                // The selected item is passed to the log along with the exception. The unit list
                // keeps whatever state it had reached before the error.
                _services.LogError("Manufacturing / LoadItemMeasureUnitsAsync ", ItemSelectedRow, ex);
            }
        }

        /// <summary>
        /// Replaces ItemRows with the key and name of every item the server filter returns for the
        /// text. The token goes only to the filter call.
        /// </summary>
        public async Task SearchItemAsync(string searchText , CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                ItemRows.Clear();
                return;
            }

            // التحقق من الإلغاء
            cancellationToken.ThrowIfCancellationRequested();

            // The cancellation check above sits outside this try, so a token that is already
            // cancelled throws to the caller. A cancellation raised during the filter call is
            // caught below and logged like any other error.
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.PurchaseInvoice.FilterItemMAsync(searchText , cancellationToken);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Only the item's key and name are kept. Measure units from the same response are
                // loaded again later by LoadItemMeasureUnitsAsync once an item is chosen.
                var items = response.Model.Select(i => new KeyValuePair
                {
                    Key = i.Item.Key,
                    Value = i.Item.Value
                }).ToList();

                ItemRows.Replace(items);
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / SearchItemAsync ", searchText, ex);
            }
        }

        /// <summary>
        /// Checks inventory, item, unit and quantity, in that order, and shows a message for the
        /// first one missing. It then appends a new detail row and resets the entry fields.
        /// </summary>
        private async Task AddDetail()
        {
            // التحقق من اختيار المخزن
            if (InventorySelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectFromInventory);
                return;
            }

            if (ItemSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            // CanAddDetail already tests the item, the unit and the quantity. The inventory check
            // happens only here, so the command can run with no inventory and stop at the first
            // message.
            if (MeasureUnitSelectedRow == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["MeasureUnitRequired"]);
                return;
            }

            // Zero and negative quantities are both rejected. A quantity of 0.5 passes.
            if (Quantity <= 0)
            {
                _services.DisplayMessage(TranslationSource.Instance["QuantityMustBeGreaterThanZero"]);
                return;
            }

            // The type is read once, when the row is added, so changing SelectedDetailType later
            // does not change rows already in the grid.
            var detailType = SelectedDetailType;

            // السماح بتكرار الصنف الواحد - لا حاجة لفحص التكرار

            // استخدام وحدة القياس المحددة للصنف المحدد
            var detail = new ManufacturingDetailGridRow
            {
                Id = Guid.NewGuid(),
                Item = ItemSelectedRow,
                MeasureUnit = MeasureUnitSelectedRow,
                Quantity = Quantity,
                DetailType = detailType
            };

            // Each row gets its own new Guid, so two rows for the same item stay separate and
            // RemoveDetail removes only the selected one.
            ProcessDetailRows.Add(detail);

            // مسح الحقول بعد الإضافة
            ItemSelectedRow = null;
            // The unit is cleared here as well, because setting ItemSelectedRow to null only logs
            // and leaves MeasureUnitSelectedRow set.
            MeasureUnitSelectedRow = null;
            Quantity = 1;
            // This goes through the setter, so if the text was not already empty, ItemRows is
            // emptied too.
            ItemSearchValue = string.Empty;

            await Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise it removes that row and clears the
        /// selection, which makes CanRemoveDetail return false.
        /// </summary>
        private async Task RemoveDetail()
        {
            if (ProcessDetailSelectedRow != null)
            {
                ProcessDetailRows.Remove(ProcessDetailSelectedRow);
                ProcessDetailSelectedRow = null;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Inventory is not part of this predicate; AddDetail checks it itself.
        /// </summary>
        private bool CanAddDetail()
        {
            return ItemSelectedRow != null && MeasureUnitSelectedRow != null && Quantity > 0 && CanExecute;
        }

        private bool CanRemoveDetail()
        {
            return ProcessDetailSelectedRow != null && CanExecute;
        }

        /// <summary>
        /// The id is captured before the call is handed to SafeExcuteAsync. CreateAsync then checks
        /// it against the id current when it runs.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            var id = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, id);
        }

        private async Task CreateAsync(Guid idempotentId)
        {
            // ClearAsync renews IdempotentId after a successful save. A second create carrying the
            // old id then returns here without sending the process again.
            if (idempotentId != IdempotentId)
                return;

            try
            {
                // CanExecute is dropped before validation, and every early return below still
                // passes through the finally block that sets it back to true.
                CanExecute = false;

                // التحقق من اختيار المخزن
                if (InventorySelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectFromInventory);
                    return;
                }

                // التحقق من وجود تفاصيل
                if (ProcessDetailRows.Count == 0)
                {
                    _services.DisplayMessage(TranslationSource.Instance["ManufacturingDetailsRequired"]);
                    return;
                }

                // التحقق من وجود فقرة مواد خام وفقرة منتج منتهي على الأقل
                var hasRawMaterials = ProcessDetailRows.Any(d => d.DetailType == DetailType.RawMaterial);
                // A process needs at least one raw material row and one finished product row. For
                // example, two raw material rows with no finished product stop at the second
                // message.
                var hasFinishedProduct = ProcessDetailRows.Any(d => d.DetailType == DetailType.FinishedProduct);

                if (!hasRawMaterials)
                {
                    _services.DisplayMessage(TranslationSource.Instance["ManufacturingRawMaterialRequired"]);
                    return;
                }

                if (!hasFinishedProduct)
                {
                    _services.DisplayMessage(TranslationSource.Instance["ManufacturingFinishedProductRequired"]);
                    return;
                }

                // Status is always set to Completed. Each detail sends the item key, the measure
                // unit key, the quantity, the type and the source inventory detail id. Expense
                // rows send a target account only when their IsTargetAccountRequired is true, and
                // null otherwise.
                var model = new InputModel
                {
                    InventoryId = InventorySelectedRow.Key,
                    Number = Number,
                    Date = Date,
                    Note = Note,
                    Status = Core.Models.Enums.ManufacturingProcess.ProcessStatus.Completed,
                    ProcessDetails = ProcessDetailRows.Select(d => new ManufacturingDetailInputModel
                    {
                        ItemId = d.Item.Key,
                        ItemMeasureUnitId = d.MeasureUnit.Key,
                        Quantity = d.Quantity,
                        DetailType = d.DetailType,
                        SourceInventoryDetailId = d.SourceInventoryDetailId
                    }).ToList(),
                    ManufacturingExpenses = ManufacturingExpenseGridRows.Select(e => new Core.Models.ManufacturingExpenses.InputModel
                    {
                        Expense = e.Expense,
                        Value = e.Value,
                        PaymentType = e.PaymentType,
                        PaymentMethod = e.PaymentMethod,
                        PaidValue = e.PaidValue,
                        TargetAccount = e.IsTargetAccountRequired ? e.TargetAccount : null
                    }).ToList()
                };

                // The app scope is opened only after validation and model building, so rejected
                // input never opens a server session.
                using var app = await _services.InitializeAsync(false);
                var response = await app.Manufacturing.CreateAsync(model);
                // The response is shown whether it succeeded or failed. Only a valid one goes on
                // to reset the form.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                // ClearAsync runs before CreateComplete is raised. By the time handlers run, the
                // form is empty, has a new IdempotentId and has reloaded its lists and number.
                await ClearAsync();
                OnCreateComplete();
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / CreateAsync ", null, ex);
            }
            finally
            {
                // This runs on every path, including validation returns and caught exceptions, so
                // the commands become usable again.
                CanExecute = true;
            }
        }

        private async Task SafeUpdateAsync()
        {
            var id = IdempotentId;
            await _services.SafeExcuteAsync(UpdateAsync, id);
        }

        /// <summary>
        /// Uses the same idempotency check and CanExecute guard as CreateAsync, but sends the model
        /// to UpdateAsync with the loaded Id. After success the form is not cleared, and only
        /// CreateComplete is raised.
        /// </summary>
        private async Task UpdateAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId)
                return;

            try
            {
                CanExecute = false;

                // CanUpdate already requires a non-empty Id, so this message appears only when the
                // method is reached by some other path.
                if (Id == Guid.Empty)
                {
                    _services.DisplayMessage(TranslationSource.Instance["ManufacturingProcessSelectionRequired"]);
                    return;
                }

                // التحقق من اختيار المخزن
                if (InventorySelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectFromInventory);
                    return;
                }

                // التحقق من وجود تفاصيل
                if (ProcessDetailRows.Count == 0)
                {
                    _services.DisplayMessage(TranslationSource.Instance["ManufacturingDetailsRequired"]);
                    return;
                }

                // Detail rows send their own Id, and a Guid.Empty id goes out as null. Rows loaded
                // by LoadEditAsync carry their stored ids, and rows added with AddDetail carry
                // newly generated ones.
                var model = new InputModel
                {
                    Id = Id,
                    InventoryId = InventorySelectedRow.Key,
                    Number = Number,
                    Date = Date,
                    Note = Note,
                    Status = Core.Models.Enums.ManufacturingProcess.ProcessStatus.Completed,
                    ProcessDetails = ProcessDetailRows.Select(d => new ManufacturingDetailInputModel
                    {
                        Id = d.Id == Guid.Empty ? null : d.Id,
                        ItemId = d.Item.Key,
                        ItemMeasureUnitId = d.MeasureUnit.Key,
                        Quantity = d.Quantity,
                        DetailType = d.DetailType,
                        SourceInventoryDetailId = d.SourceInventoryDetailId
                    }).ToList(),
                    ManufacturingExpenses = ManufacturingExpenseGridRows.Select(e => new Core.Models.ManufacturingExpenses.InputModel
                    {
                        Expense = e.Expense,
                        Value = e.Value,
                        PaymentType = e.PaymentType,
                        PaymentMethod = e.PaymentMethod,
                        PaidValue = e.PaidValue,
                        TargetAccount = e.IsTargetAccountRequired ? e.TargetAccount : null
                    }).ToList()
                };

                using var app = await _services.InitializeAsync(false);
                var response = await app.Manufacturing.UpdateAsync(Id, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                    return;

                // The same completion event as create is raised, so one handler in the view covers
                // both saves.
                OnCreateComplete();
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / UpdateAsync ", Id, ex);
            }
            finally
            {
                CanExecute = true;
            }
        }

        /// <summary>
        /// Puts a stored process into the form for editing. It needs an open session, makes sure
        /// the lookup lists are loaded, fetches the process by id, and then fills the header,
        /// inventory, details and expenses in that order.
        /// </summary>
        public async Task LoadEditAsync(Guid id)
        {
            if (!_services.IsSessionOpen())
            {
                return;
            }

            try
            {
                // التأكد من تحميل InventoryRows أولاً
                if (InventoryRows == null || InventoryRows.Count == 0)
                {
                    // Inventory rows must be present before the stored inventory is looked up
                    // below. This call also refills ItemRows and Number, and Number is then
                    // overwritten with the stored one.
                    await LoadAsync();
                }

                Response<OutputModel> response;
                // The using block ends before the form is filled, so the app scope is released as
                // soon as the fetch returns.
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Manufacturing.GetByIdAsync(id);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Setting Id switches the form into edit mode, which enables UpdateCommand through
                // CanUpdate.
                Id = response.Model.Id;
                Number = response.Model.Number;
                Date = response.Model.Date;
                Note = response.Model.Note ?? string.Empty;

                // تحميل بيانات المخزن أولاً
                if (response.Model.InventoryId.HasValue)
                {
                    // The inventory is matched by key first. When no key is stored, or the key is
                    // not in the list, it is matched by exact name. If neither matches, the
                    // earlier inventory selection stays as it was.
                    var inventory = InventoryRows.FirstOrDefault(i => i.Key == response.Model.InventoryId.Value);
                    if (inventory != null)
                    {
                        InventorySelectedRow = inventory;
                    }
                    else if (!string.IsNullOrEmpty(response.Model.InventoryName))
                    {
                        // محاولة البحث بالاسم إذا لم يتم العثور على ID
                        var inventoryByName = InventoryRows.FirstOrDefault(i => i.Value == response.Model.InventoryName);
                        if (inventoryByName != null)
                        {
                            InventorySelectedRow = inventoryByName;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(response.Model.InventoryName))
                {
                    // محاولة البحث بالاسم إذا لم يتم العثور على ID
                    var inventoryByName = InventoryRows.FirstOrDefault(i => i.Value == response.Model.InventoryName);
                    if (inventoryByName != null)
                    {
                        InventorySelectedRow = inventoryByName;
                    }
                }


                // Names that come back null become empty strings, so grid cells bound to Value
                // never receive null. Keys and source inventory detail ids are copied unchanged.
                var detailRows = response.Model.ProcessDetails.Select(d => new ManufacturingDetailGridRow
                {
                    Id = d.Id,
                    Item = new KeyValuePair { Key = d.ItemId, Value = d.ItemName ?? "" },
                    MeasureUnit = new KeyValuePair { Key = d.ItemMeasureUnitId, Value = d.MeasureUnitName ?? "" },
                    Quantity = d.Quantity,
                    DetailType = d.DetailType,
                    SourceInventoryDetailId = d.SourceInventoryDetailId
                }).ToList();

                // The detail grid is filled in place, so rows from any earlier edit are gone.
                ProcessDetailRows.Replace(detailRows);

                // تحميل مصروف التصنيع إذا كان موجوداً
                if (response.Model.ManufacturingExpenses != null && response.Model.ManufacturingExpenses.Any())
                {
                    var expenseRows = response.Model.ManufacturingExpenses.Select(e => new ManufacturingExpenseGridRow
                    {
                        Expense = e.Expense,
                        Value = e.Value,
                        PaymentType = e.PaymentType,
                        PaymentMethod = e.PaymentMethod,
                        PaidValue = e.PaidValue,
                        TargetAccount = e.TargetAccount
                    }).ToList();

                    ManufacturingExpenseGridRows.Replace(expenseRows);
                    // The total is the sum of paid amounts. Rows of 100 paid in full and 300 with
                    // 120 paid give 220. When the process has no expenses, this block is skipped
                    // and the grid and total stay as they were.
                    TotelManufacturingExpenses = expenseRows.Sum(e => e.PaidValue);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / LoadEditAsync ", id, ex);
            }
        }

        /// <summary>
        /// Resets the form for a new process: header fields, detail grid, entry fields and expense
        /// list. It then clears the expense entry fields, reloads lookups and number through
        /// LoadAsync, and clears shown errors.
        /// </summary>
        public async Task ClearAsync()
        {
            // A fresh idempotency id comes first, so a save captured against the previous state is
            // ignored by CreateAsync and UpdateAsync.
            IdempotentId = Guid.NewGuid();
            // Returning Id to Guid.Empty leaves edit mode and makes CanUpdate false.
            Id = Guid.Empty;
            Date = DateTime.Now.Date;
            Note = string.Empty;
            ProcessDetailRows.Clear();
            ItemSelectedRow = null;
            MeasureUnitSelectedRow = null;
            Quantity = 1;
            ItemSearchValue = string.Empty;
            ManufacturingExpenseGridRows.Clear();
            TotelManufacturingExpenses = 0;

            await ClearNewManufacturingExpenseAsync();
            // Number is not reset directly; this reload sets it from the server.
            // InventorySelectedRow is not touched by this method.
            await LoadAsync();
            _services.ClearErrors();
        }
        #endregion

        #region Expense Methods
        /// <summary>
        /// Opens the expense window as a modal dialog and hands it this same view model. Expenses
        /// entered there land directly in ManufacturingExpenseGridRows and
        /// TotelManufacturingExpenses.
        /// </summary>
        private async Task OpenExpenseWindow()
        {
            var window = new ManufacturingExpenseIndex(this);
            // ShowDialog blocks until the window closes, so the task completes only after the
            // dialog is dismissed.
            window.ShowDialog();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Fills ExpenseRows with the expense choices from the purchase expense service. A failed
        /// response is shown, and an exception is only logged.
        /// </summary>
        public async Task GetExpensesAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.PurchaseExpense.GetExpensesAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                ExpenseRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / GetExpensesAsync ", null, ex);
            }
        }

        /// <summary>
        /// Validates the expense entry fields, builds an expense row, and either appends it or,
        /// after confirmation, replaces an existing row for the same expense.
        /// TotelManufacturingExpenses is kept equal to the sum of PaidValue across the grid.
        /// </summary>
        public async Task AddExpenseToList()
        {
            if (ExpenseSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectExpense);
                return;
            }

            // Zero and negative values are rejected before payment rules are checked.
            if (Value <= 0)
            {
                _services.DisplayMessage(TranslationSource.Instance["ValueMustBeGreaterThanZero"]);
                return;
            }

            // A payment method is required for both cash and delayed payment.
            if (PaymentMethodSelectedRow == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["PaymentMethodRequired"]);
                return;
            }

            // التعامل مع نوع الدفع فقط
            if (PaymentType == PaymentType.cash)
            {
                // في حالة الدفع النقدي: المبلغ المدفوع = قيمة المصروف
                PaidValue = Value;
            }
            else if (PaymentType == PaymentType.Delayed)
            {
                // في حالة الدفع المؤجل: المستخدم يحدد المبلغ المدفوع
                if (TargetAccountSelectedRow == null)
                {
                    _services.DisplayMessage(TranslationSource.Instance["DeferredPaymentTargetAccountRequired"]);
                    return;
                }

                // التحقق من أن المبلغ المدفوع لا يتجاوز قيمة المصروف (يسمح بـ 0)
                if (PaidValue > Value)
                {
                    _services.DisplayMessage(TranslationSource.Instance["PaidAmountExceedsTotal"]);
                    return;
                }
            }

            // The row copies the current entry fields. Only delayed payments keep a target
            // account. For a cash row the paid value has just been forced equal to Value.
            var expense = new ManufacturingExpenseGridRow
            {
                Value = Value,
                Expense = ExpenseSelectedRow,
                PaymentType = PaymentType,
                PaymentMethod = PaymentMethodSelectedRow,
                PaidValue = PaidValue,
                TargetAccount = PaymentType == PaymentType.Delayed ? TargetAccountSelectedRow : null
            };

            // البحث عن مصروف مكرر في القائمة
            foreach (var existing in ManufacturingExpenseGridRows)
            {
                // Expenses are matched by key. At most one row per expense is kept, because the
                // loop returns at the first match whatever the user answers.
                if (existing.Expense.Key == expense.Expense.Key)
                {
                    // إذا تم العثور على مصروف مكرر، اسأل المستخدم
                    if (_services.Confirm(Messages.ReplaceExpenseInList))
                    {
                        // The old row's paid value is taken out before the new one is added. With
                        // an existing row paid 80 and a replacement paid 120, a total of 200
                        // becomes 120 and then 240.
                        TotelManufacturingExpenses -= existing.PaidValue;
                        ManufacturingExpenseGridRows.Remove(existing);
                        ManufacturingExpenseGridRows.Add(expense);
                        TotelManufacturingExpenses += expense.PaidValue;
                        await ClearNewManufacturingExpenseAsync();
                        return;
                    }
                    else
                    {
                        // إذا لم يوافق المستخدم، لا تفعل شيئاً
                        return;
                    }
                }
            }
            // No row with this expense key exists yet, so the row is appended and its paid value
            // added. The entry fields are then reset for the next expense.
            ManufacturingExpenseGridRows.Add(expense);
            TotelManufacturingExpenses += expense.PaidValue;
            await ClearNewManufacturingExpenseAsync();
        }

        /// <summary>
        /// Removes the selected expense row after the user confirms, and takes its paid value off
        /// the total first. With a total of 240 and a selected row paid 120, the total becomes 120.
        /// </summary>
        public async Task RemoveExpense()
        {
            if (ManufacturingExpenseSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectExpense);
                return;
            }

            if (!_services.Confirm(Messages.RemoveExpenseList))
            {
                return;
            }

            TotelManufacturingExpenses -= ManufacturingExpenseSelectedRow.PaidValue;
            ManufacturingExpenseGridRows.Remove(ManufacturingExpenseSelectedRow);
            await ClearNewManufacturingExpenseAsync();
        }

        /// <summary>
        /// Resets the expense entry fields to their defaults: no expense, cash payment, no method,
        /// zero amounts and no target account.
        /// </summary>
        public async Task ClearNewManufacturingExpenseAsync()
        {
            // Because the payment type may still be delayed here, PaidValue is set explicitly
            // below as well. Switching to cash also copies this zero value into it.
            Value = 0.00m;
            ExpenseSelectedRow = null;
            PaymentType = PaymentType.cash;
            PaymentMethodSelectedRow = null;
            PaidValue = 0.00m;
            TargetAccountSelectedRow = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Fills PaymentMethodRows from the manufacturing service. A failed response is shown, and
        /// an exception is only logged.
        /// </summary>
        public async Task GetPaymentMethodsAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Manufacturing.GetPaymentMethodsAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                PaymentMethodRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / GetPaymentMethodsAsync ", null, ex);
            }
        }

        /// <summary>
        /// Fills TargetAccountRows from the vouchers account search for delayed expense payments,
        /// with the same message and log handling as the other lookups.
        /// </summary>
        public async Task GetTargetAccountsAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Vouchers.SearchAccountsAsync("");

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                TargetAccountRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / GetTargetAccountsAsync ", null, ex);
            }
        }

        #endregion

        /// <summary>
        /// تحديد الصنف من القائمة بناءً على النص المدخل
        /// </summary>
        public async Task<bool> TrySelectItemByNameAsync()
        {
            // Searches the server for the typed text and refills ItemRows. It selects an item only
            // when a result's name equals the text, ignoring case and surrounding spaces, and
            // returns whether it did.
            try
            {
                // The text is copied once, so later edits to ItemSearchValue during the await do
                // not change what is matched.
                var searchValue = ItemSearchValue;
                if (string.IsNullOrWhiteSpace(searchValue))
                    return false;

                // تحميل الأصناف من قاعدة البيانات أولاً
                using var app = await _services.InitializeAsync(false);
                // A failed response returns false without a message, unlike the other server calls
                // in this class.
                var response = await app.PurchaseInvoice.FilterItemMAsync(searchValue.Trim());

                if (!response.IsValid)
                {
                    return false;
                }

                var items = response.Model.Select(i => new KeyValuePair
                {
                    Key = i.Item.Key,
                    Value = i.Item.Value
                }).ToList();

                // The list is refilled even when no exact match is found, so the view can show the
                // partial matches.
                ItemRows.Replace(items);

                if (ItemRows.Count < 1)
                {
                    return false;
                }

                // البحث عن تطابق تام في ItemRows
                var matchingItem = ItemRows.FirstOrDefault(i =>
                    i.Value.Trim().Equals(searchValue.Trim(), StringComparison.OrdinalIgnoreCase));

                // The typed text " Steel Bar" matches an item named "steel bar". Assigning
                // ItemSelectedRow then starts the load of that item's measure units.
                if (matchingItem != null)
                {
                    ItemSelectedRow = matchingItem;
                    return true;
                }

                // لا يوجد تطابق تام
                return false;
            }
            catch (Exception ex)
            {
                _services.LogError("Manufacturing / TrySelectItemByNameAsync ", ItemSearchValue, ex);
                return false;
            }
        }

        /// <summary>
        /// Permission and idle state are both required. The same predicate also gates the expense
        /// window and the expense add and remove commands.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ManufacturingProcessCreate) && CanExecute;
        }

        /// <summary>
        /// Update also needs a loaded process, meaning a non-empty Id, so it stays disabled on a
        /// new form.
        /// </summary>
        private bool CanUpdate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ManufacturingProcessUpdate) && CanExecute && Id != Guid.Empty;
        }
    }
}
