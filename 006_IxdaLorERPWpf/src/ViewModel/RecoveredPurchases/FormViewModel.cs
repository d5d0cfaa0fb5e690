/*
 * Drives a WPF form that returns goods against an existing purchase invoice. It loads that
 * invoice's lines by number and lets the user copy lines into a returned-items grid, where each
 * line's quantity or measure unit can be changed. It then creates or edits the return through the
 * RecoveredPurchase service of an ERPApp. TotelPrice is kept as the running sum of the returned
 * rows' totals: each method that adds, removes or reprices a row adjusts it by the difference
 * rather than summing again. Id selects the mode: default means create, any other value means
 * edit, and LoadEditAsync fills the grids and clears _removedRecoveredDetails for an edit. Saves
 * carry IdempotentId, which ClearAsync renews after a successful create, so a save request holding
 * the old id does nothing.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.RecoveredPurchaseDetails;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using CustomOutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.CustomOutputModel;
using DetailInputModel = IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails.InputModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases
{
    /// <summary>
    /// Raises change notifications through OnPropertyChange from NotifyPropertyChanged; most
    /// setters store the value and notify only their own property.
    /// </summary>
    public class FormViewModel : NotifyPropertyChanged
    {
        private ERPServices _services;
        /// <summary>
        /// Supplies the user Id written into every saved model, the permission checked by
        /// CanCreate, and IsMainDepartment for the department selector.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private int _number;
        private DateTime _date = DateTime.Now;
        /// <summary>
        /// Running sum of the TotelPrice of every row in RecoveredInvoicedetails; it must be
        /// adjusted whenever a row is added, removed or repriced, because nothing recomputes it
        /// from the grid.
        /// </summary>
        private decimal _totelPrice;
        private int _purchaseInvoiceNumber;
        /// <summary>
        /// Requested new quantity for the selected returned row, consumed by ChangeItemQuantity and
        /// expressed in that row's current measure unit.
        /// </summary>
        private decimal _editQuantity;
        private bool _isEditQuantity;
        private KeyValuePair _selectedDepartmentRow;
        private KeyValuePair _selectedPaymentAccount;
        /// <summary>
        /// Row picked in the purchase invoice grid; setting it to a non-null row copies that row
        /// into the returned list.
        /// </summary>
        private PurchaseDetailGridrow _purchaseInvoicedetailSelected;
        /// <summary>
        /// Row picked in the returned grid; it is the target of RemoveItemFromList,
        /// ChangeItemQuantity and ChangeMeasureUnit.
        /// </summary>
        private PurchaseDetailGridrow _recoveredInvoicedetailSelected;
        private string _supplierName;
        private decimal _paidValue;
        private bool _isTwoMeasureUnitForEditQuantityVisbilty;
        private bool _isNotTwoMeasureUnitForEditQuantityVisbilty;

        private ObservableCollection<KeyValuePair> _departmentRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _paymentAccounts = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<PurchaseDetailGridrow> _purchaseInvoicedetails = new ObservableCollection<PurchaseDetailGridrow>();
        private ObservableCollection<PurchaseDetailGridrow> _recoveredInvoicedetails = new ObservableCollection<PurchaseDetailGridrow>();
        /// <summary>
        /// Starts from the stored setting for printing recovered purchases; when true, a successful
        /// create or edit opens RecoveredPurchaseReport.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintRecoveredPurchases;
        /// <summary>
        /// Returned rows that already exist on the server (non-empty Id) and were removed in the
        /// form; EditAsync sends them as RemovedDetails and LoadEditAsync empties the list.
        /// </summary>
        private readonly List<PurchaseDetailGridrow> _removedRecoveredDetails = [];

        /// <summary>
        /// False only while CreateAsync or EditAsync is running; both restore it in their finally
        /// blocks.
        /// </summary>
        private bool _canExcute = true;

        /// <summary>
        /// Initialised with an empty delegate so raising the event with no subscribers does not
        /// throw.
        /// </summary>
        public event Action SuccessCreateItem = () => { };

        protected virtual void OnSuccessCreateItem()
        {
            SuccessCreateItem();
        }
        /// <summary>
        /// Create-mode constructor: Id stays default, so SafeSaveAsync routes to CreateAsync. Save,
        /// Remove, GetPurchaseDetails and SelectAll are gated by the create permission, while New
        /// is always enabled.
        /// </summary>
        public FormViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            RemoveItemCommand = new RelayCommand(RemoveItemFromList, CanCreate);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            GetPurchaseDetails = new RelayCommand(GetPurchaseDetailsById, CanCreate);
            SelectAllItemCommand = new RelayCommand(SelectAllItemAcync, CanCreate);
            IdempotentId = Guid.NewGuid();
        }

        /// <summary>
        /// Edit-mode constructor; a non-default Id makes SafeSaveAsync call EditAsync, and
        /// LoadEditAsync uses this Id to fetch the saved return.
        /// </summary>
        public FormViewModel(IWindow window, Guid id) : this(window)
        {
            Id = id;
        }

        public RelayCommand SaveCommand { get; }
        public RelayCommand NewCommand { get; }
        public RelayCommand RemoveItemCommand { get; }
        public RelayCommand GetPurchaseDetails { get; }
        public RelayCommand SelectAllItemCommand { get; }
        /// <summary>
        /// Token for the current form session; CreateAsync and EditAsync ignore a call whose token
        /// no longer matches, and ClearAsync replaces it.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        public Guid Id { get; set; }
        public Guid PurchaseInvoiceId { get; set; }
        /// <summary>
        /// Taken from the first loaded purchase line in GetPurchaseDetailsById and reset by
        /// ClearAsync.
        /// </summary>
        public Guid PurchaseInvoiceDetailId { get; set; }

        public ObservableCollection<KeyValuePair> DepartmentRows
        {
            get
            {
                return _departmentRows;
            }
            set
            {
                _departmentRows = value;
                OnPropertyChange(this,nameof(DepartmentRows));
            }
        }
        public KeyValuePair SelectedDepartmentRow
        {
            get
            {
                return _selectedDepartmentRow;
            }
            set
            {
                _selectedDepartmentRow = value;
                OnPropertyChange(this, nameof(SelectedDepartmentRow));
            }
        }
        /// <summary>
        /// Read-only and never notified, so it reflects the user's IsMainDepartment at the time the
        /// binding reads it.
        /// </summary>
        public bool IsDepartmentVisible
        {
            get
            {
                return _currentUser.IsMainDepartment;
            }
        }

        public decimal PaidValue
        {
            get
            {
                return _paidValue;
            }
            set
            {
                _paidValue = value;
                OnPropertyChange(this, nameof(PaidValue));
            }
        }
        public string SupplierName
        {
            get
            {
                return _supplierName;
            }
            set
            {
                _supplierName = value;
                OnPropertyChange(this, nameof(SupplierName));
            }
        }
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
                OnPropertyChange(this, nameof(Date));
            }
        }
        public decimal TotelPrice
        {
            get
            {
                return _totelPrice;
            }
            set
            {
                _totelPrice = value;
                OnPropertyChange(this, nameof(TotelPrice));
            }
        }
        public int PurchaseInvoiceNumber
        {
            get
            {
                return _purchaseInvoiceNumber;
            }
            set
            {
                _purchaseInvoiceNumber = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceNumber));
            }
        }
        public ObservableCollection<PurchaseDetailGridrow> PurchaseInvoicedetails
        {
            get
            {
                return _purchaseInvoicedetails;
            }
            set
            {
                _purchaseInvoicedetails = value;
                OnPropertyChange(this, nameof(PurchaseInvoicedetails));
            }
        }
        public PurchaseDetailGridrow PurchaseInvoicedetailSelected
        {
            get
            {
                return _purchaseInvoicedetailSelected;
            }
            set
            {
                _purchaseInvoicedetailSelected = value;
                OnPropertyChange(this, nameof(PurchaseInvoicedetailSelected));
                // The add runs synchronously even though the task is not awaited, because
                // AddItemsToList awaits only a completed task and DisplayMessage is not awaited;
                // the row is therefore in the list before the setter returns.
                if (PurchaseInvoicedetailSelected is not null)
                {
                    AddItemsToList().GetAwaiter();
                }
            }
        }
        public bool IsPrint
        {
            get
            {
                return _isPrint;
            }
            set
            {
                _isPrint = value;
                OnPropertyChange(this, nameof(IsPrint));
            }
        }
        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get
            {
                return _paymentAccounts;
            }
            set
            {
                _paymentAccounts = value;
                OnPropertyChange(this, nameof(PaymentAccounts));
            }
        }
        public KeyValuePair SelectedPaymentAccount
        {
            get
            {
                return _selectedPaymentAccount;
            }
            set
            {
                _selectedPaymentAccount = value;
                 OnPropertyChange(this, nameof(SelectedPaymentAccount));
            }
        }
        public ObservableCollection<PurchaseDetailGridrow> RecoveredInvoicedetails
        {
            get
            {
                return _recoveredInvoicedetails;
            }
            set
            {
                _recoveredInvoicedetails = value;
                OnPropertyChange(this, nameof(RecoveredInvoicedetails));
            }
        }
        public PurchaseDetailGridrow RecoveredInvoicedetailSelected
        {
            get
            {
                return _recoveredInvoicedetailSelected;
            }
            set
            {
                _recoveredInvoicedetailSelected = value;
                OnPropertyChange(this, nameof(RecoveredInvoicedetailSelected));
                // A quantity above 1 shows the two-measure-unit edit controls; a quantity of
                // exactly 1 or less shows the other set. A null selection leaves the flags
                // unchanged.
                if (RecoveredInvoicedetailSelected is not null)
                {
                    if (RecoveredInvoicedetailSelected.Quantity > 1)
                    {
                        IsTwoMeasureUnitForEditQuantityVisbilty = true;
                    }
                    else
                    {
                        IsTwoMeasureUnitForEditQuantityVisbilty = false;
                    }
                }
            }
        }

        public decimal EditQuantity
        {
            get
            {
                return _editQuantity;
            }
            set
            {
                _editQuantity = value;
                OnPropertyChange(this, nameof(EditQuantity));
            }
        }
        /// <summary>
        /// Its setter raises no change notification, so a binding does not see the reset that
        /// ChangeItemQuantity performs on invalid input.
        /// </summary>
        public bool IsEditQuantity
        {
            get
            {
                return _isEditQuantity;
            }
            set
            {
                _isEditQuantity = value;

            }
        }
        public bool CanExcute
        {
            get
            {
                return _canExcute;
            }
            set
            {
                _canExcute = value;
                OnPropertyChange(this, nameof(CanExcute));
            }
        }
        public bool IsTwoMeasureUnitForEditQuantityVisbilty
        {
            get
            {
                return _isTwoMeasureUnitForEditQuantityVisbilty;
            }
            set
            {
                _isTwoMeasureUnitForEditQuantityVisbilty = value;
                OnPropertyChange(this, nameof(IsTwoMeasureUnitForEditQuantityVisbilty));
                // The negated flag is also notified because its getter is derived from this one,
                // and bindings to it would otherwise go stale.
                OnPropertyChange(this, nameof(IsNotTwoMeasureUnitForEditQuantityVisbilty));
            }
        }
        public bool IsNotTwoMeasureUnitForEditQuantityVisbilty
        {
            get
            {
                // Always the negation of IsTwoMeasureUnitForEditQuantityVisbilty, whatever its
                // setter was given.
                return !IsTwoMeasureUnitForEditQuantityVisbilty;
            }
            set
            {
                _isNotTwoMeasureUnitForEditQuantityVisbilty = value;
                OnPropertyChange(this, nameof(IsNotTwoMeasureUnitForEditQuantityVisbilty));
            }
        }

        /// <summary>
        /// Rebuilds the returned list from scratch. It zeroes the total, clears the grid and
        /// assigns every purchase row in turn to PurchaseInvoicedetailSelected, so each one goes
        /// through the same duplicate check and pricing as a manual pick.
        /// </summary>
        public async Task SelectAllItemAcync()
        {
            TotelPrice = 0;
            RecoveredInvoicedetails.Clear();
            foreach (PurchaseDetailGridrow item in PurchaseInvoicedetails)
            {
                PurchaseInvoicedetailSelected = item;
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Prepares a new return by loading the next invoice number and the payment accounts from
        /// the preload call. An invalid response shows its message and leaves the form untouched.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                Response<PreloadModel> response = await app.RecoveredPurchase.PreloadAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                Number = response.Model.LastInvoiceNumber;
                PaymentAccounts = new ObservableCollection<KeyValuePair>(response.Model.PaymentAccounts);
                // Preselects the account whose key equals the configured treasury account id; if
                // none matches, the selection is null and SafeSaveAsync will ask for a payment
                // method.
                SelectedPaymentAccount = new ObservableCollection<KeyValuePair>(PaymentAccounts.Where(a => a.Key == ERPSettingProperty.TreasuryAccountId)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / LoadAsync ", null, ex);
            }
        }
        /// <summary>
        /// Requires a payment account before anything else, then hands EditAsync or CreateAsync to
        /// SafeExcuteAsync together with the token captured here. The chosen method compares that
        /// token with the current IdempotentId.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            if (SelectedPaymentAccount is null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }
            var currentIdempotentId = IdempotentId;
            if (Id != default)
            {
                await _services.SafeExcuteAsync<Guid>(EditAsync, currentIdempotentId);
            }
            else
            {
                await _services.SafeExcuteAsync<Guid>(CreateAsync, currentIdempotentId);
            }
        }
        /// <summary>
        /// Fills the form from a saved return identified by Id, including both grids, the totals,
        /// the supplier and the payment account. It is also called after a successful edit so the
        /// form shows the stored state.
        /// </summary>
        public async Task LoadEditAsync()
        {
            try
            {
                Response<OutputEditModel> response;
                // The ERPApp is disposed as soon as the response arrives; all processing below
                // works only on the returned model.
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.RecoveredPurchase.LoadEditAsync(Id);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                var mode = response.Model;
                Number = mode.Number;
                Date = mode.Date;
                TotelPrice = mode.TotelPrice;
                PaidValue = mode.PaidValue;
                SupplierName = mode.SupplierName;
                PurchaseInvoiceId = mode.PurchaseInvoiceId;
                PurchaseInvoiceNumber = mode.PurchaseInvoiceNumber;
                PurchaseInvoicedetails.Replace(mode.PurchaseDetails.ToCustomGrids());
                RecoveredInvoicedetails.Replace(mode.RecoveredPurchaseDetails.ToRecoveredGridRows());
                // The saved account may be absent from the preloaded list, so it is appended to
                // make it selectable; an empty key is not added.
                if (mode.PaymentAccount is not null && mode.PaymentAccount.Key != Guid.Empty && !PaymentAccounts.Any(a => a.Key == mode.PaymentAccount.Key))
                {
                    PaymentAccounts.Add(mode.PaymentAccount);
                }
                SelectedPaymentAccount = PaymentAccounts.FirstOrDefault(a => a.Key == mode.PaymentAccount.Key);
                // After a reload the grid matches the server, so no pending removals may carry
                // over into the next edit.
                _removedRecoveredDetails.Clear();
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / LoadEditAsync ", Id, ex);
            }
        }
        /// <summary>
        /// Validates the paid value and sends the whole edited return, both the current rows and
        /// those removed since the last load. On success it optionally prints and then reloads the
        /// return.
        /// </summary>
        private async Task EditAsync(Guid idempotentId)
        {
            // A token that no longer matches means the form was cleared after this save was
            // queued, so the request is dropped.
            if (idempotentId != IdempotentId)
            {
                return;
            }
            var model = new EditModel();
            try
            {
                // Every early return inside this try still reaches the finally block, so CanExcute
                // is never left false.
                CanExcute = false;
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                // The paid amount must lie between 0 and the return total; with a total of 500, a
                // value of 600 is rejected while 0 or 500 is accepted.
                if (PaidValue > TotelPrice)
                {
                    _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                    return;
                }

                model.Id = Id;
                model.Date = Date;
                model.Number = Number;
                model.PurchaseInvoiceId = PurchaseInvoiceId;
                model.TotelPrice = TotelPrice;
                model.PaidValue = PaidValue;
                model.UserId = _currentUser.Id;
                model.PaymentAccountId = SelectedPaymentAccount.Key;
                model.RecoveredPurchaseDetails = RecoveredInvoicedetails.ToModelInvoces();
                // Only rows that had a server Id were queued for removal; rows added and removed
                // within the same session never reach the server.
                model.RemovedDetails = _removedRecoveredDetails.Select(r => r.ToModelInvoce()).ToList();

                Response<string> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.RecoveredPurchase.EditAsync(model);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrint)
                {
                    new RecoveredPurchaseReport(this).Show();
                }
               // Reloading refreshes the grids with server Ids and clears _removedRecoveredDetails
               // before the next edit.
               await LoadEditAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / EditAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }

        }
        /// <summary>
        /// Creates a new return after a confirmation and several checks. The checks are: the form
        /// is not in edit mode, at least one row exists, the paid value is within range, and no
        /// purchase line is over-returned in base units. On success it optionally prints and then
        /// resets the form.
        /// </summary>
        public async Task CreateAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId)
            {
                return;
            }
            var model = new InputModel();

            try
            {
                CanExcute = false;
                // Multiplying by 1.000m gives the decimal at least three fractional digits, and
                // rounding caps it at three, so a paid value of 12.5 is shown as 12.500.
                if (!_services.Confirm(string.Format(Messages.ThePaidRecoveredPurchaseValue, decimal.Round(PaidValue * 1.000m, 3))))
                {
                    return;
                }
                // A form still holding an edit Id must be cleared with New before it can create.
                if (Id != default)
                {
                    _services.DisplayMessage(Messages.ClearForm);
                    return;
                }
                if (RecoveredInvoicedetails.Count < 1)
                {
                    _services.DisplayMessage(Messages.TheInvoiceWasEmpty);
                    return;
                }
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                if (PaidValue > TotelPrice)
                {
                    _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                    return;
                }
                model.Date = Date;
                model.PurchaseInvoiceId = PurchaseInvoiceId;
                model.TotelPrice = TotelPrice;
                model.UserId = _currentUser.Id;
                model.RecoveredPurchaseDetails = RecoveredInvoicedetails.ToModelInvoces();
                model.Number = Number;
                model.PaidValue = PaidValue;
                model.PaymentAccountId = SelectedPaymentAccount.Key;
                // First pass checks each returned row alone in base units: the row quantity times
                // its unit factor against the purchased quantity times the purchase unit factor.
                foreach (DetailInputModel recoveredInvoicedetail in model.RecoveredPurchaseDetails)
                {
                    PurchaseDetailGridrow? purchaseInvoiceDetail = PurchaseInvoicedetails.Where(i => i.PurchaseInvoiceDetailId == recoveredInvoicedetail.PurchaseInvoiceDetailId).FirstOrDefault();
                    int measureUnitQuentity = purchaseInvoiceDetail.MeasureUnits.Where(i => i.MeasureUnit.Key == recoveredInvoicedetail.MeasureUnitId).Select(i => i.Quantity).FirstOrDefault();
                    decimal purchaseQuantityCount = purchaseInvoiceDetail.Quantity * purchaseInvoiceDetail.MeasureUnits.Where(i => i.MeasureUnit.Key == purchaseInvoiceDetail.MeasureUnit.MeasureUnit.Key).Select(i => i.Quantity).FirstOrDefault();
                    // With 2 boxes of 12 purchased (24 base units), returning 30 pieces of factor
                    // 1 gives 30 > 24 and stops the save.
                    if (recoveredInvoicedetail.Quantity * measureUnitQuentity > purchaseQuantityCount)
                    {
                        _services.DisplayMessage(Messages.AvailableQuantityLessThanRecoverQuantity);
                        return;
                    }
                }
                // Second pass handles one purchase line returned in several rows, which can happen
                // because AddItemsToList only blocks the same item in the same measure unit.
                foreach (DetailInputModel recoveredInvoicedetail in model.RecoveredPurchaseDetails)
                {
                    PurchaseDetailGridrow? purchaseInvoiceDetail = PurchaseInvoicedetails.Where(i => i.PurchaseInvoiceDetailId == recoveredInvoicedetail.PurchaseInvoiceDetailId).FirstOrDefault();

                    IEnumerable<DetailInputModel> res = model.RecoveredPurchaseDetails.Where(i => i.PurchaseInvoiceDetailId == recoveredInvoicedetail.PurchaseInvoiceDetailId);
                    decimal purchaseQuantityCount = purchaseInvoiceDetail.Quantity * purchaseInvoiceDetail.MeasureUnits.Where(i => i.MeasureUnit.Key == purchaseInvoiceDetail.MeasureUnit.MeasureUnit.Key).Select(i => i.Quantity).FirstOrDefault();
                    // The rows for that line are summed in base units; with 24 purchased, 1 box of
                    // 12 plus 15 pieces gives 27 and is rejected even though each row passed
                    // alone.
                    if (res.Count() > 1)
                    {
                        decimal initalQuantity = 0;
                        foreach (DetailInputModel? re in res)
                        {
                            int measureUnitQuentity = purchaseInvoiceDetail.MeasureUnits.Where(i => i.MeasureUnit.Key == re.MeasureUnitId).Select(i => i.Quantity).FirstOrDefault();
                            initalQuantity += re.Quantity * measureUnitQuentity;
                        }
                        if (initalQuantity > purchaseQuantityCount)
                        {
                            _services.DisplayMessage(Messages.AvailableQuantityLessThanRecoverQuantity);
                            return;
                        }
                    }
                }
                Response response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    response = await app.RecoveredPurchase.CreateAsync(model);
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                    {
                        return;
                    }
                    if (IsPrint)
                    {
                        new RecoveredPurchaseReport(this).Show();
                    }
                    // The report is opened before ClearAsync, while the form still holds the saved
                    // values. Clearing also renews IdempotentId, so a repeated save of the same
                    // data is ignored.
                    await ClearAsync();

                }
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / CreatAsync ", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// Resets the form to an empty create state with a fresh token and the next invoice number.
        /// PurchaseInvoiceNumber is left as entered, which lets GetPurchaseDetailsById clear first
        /// and still look up that number.
        /// </summary>
        public async Task ClearAsync()
        {
            IdempotentId = Guid.NewGuid();
            Id = default;
            PurchaseInvoiceDetailId = default;
            PurchaseInvoiceId = default;
            Date = DateTime.Now;
            PurchaseInvoicedetailSelected = null;
            RecoveredInvoicedetailSelected = null;
            // New collection instances go through the property setters, so bound grids receive
            // change notifications for the swap.
            PurchaseInvoicedetails = new ObservableCollection<PurchaseDetailGridrow>();
            RecoveredInvoicedetails = new ObservableCollection<PurchaseDetailGridrow>();
            SupplierName = string.Empty;
            TotelPrice = 0;
            PaidValue = 0;
            await GetLastInvoiceNumberAsync();
            _services.ClearErrors();
        }
        /// <summary>
        /// Refreshes Number from the server after a reset; on an invalid response it shows the
        /// message and keeps the previous number.
        /// </summary>
        private async Task GetLastInvoiceNumberAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                Response<int> response = await app.RecoveredPurchase.GetLastInvoiceNumberAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                Number = response.Model;
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / GetLastInvoiceNumberAsync ", null, ex);
            }
        }

        /// <summary>
        /// Clears the form, then loads the lines of the purchase invoice whose number the user
        /// entered. Invoices whose first line's target account equals the first-period title are
        /// refused with a message and leave the grid empty.
        /// </summary>
        private async Task GetPurchaseDetailsById()
        {
            await ClearAsync();
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                Response<IEnumerable<CustomOutputModel>> response = await app.RecoveredPurchase.GetPurchaseDetailsByNumber(PurchaseInvoiceNumber);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                if (response.Model.FirstOrDefault().TargetAccountNumber == Titles.firstPeriodProductos)
                {
                    _services.DisplayMessage(Messages.CannotRecovredItIsFirstPeriodProductos);
                    return;
                }
                PurchaseInvoicedetails.Replace(response.Model.ToCustomGrids());
                // The invoice ids are read from the first loaded line, so all lines are taken to
                // belong to one purchase invoice.
                PurchaseInvoiceDetailId = PurchaseInvoicedetails.FirstOrDefault().PurchaseInvoiceDetailId;
                PurchaseInvoiceId = PurchaseInvoicedetails.FirstOrDefault().PurchaseInvoiceId;
                // SupplierName shows the first line's TargetAccountNumber, the same value used for
                // the first-period check above.
                SupplierName = response.Model.FirstOrDefault().TargetAccountNumber;
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredPurchase / GetPurchaseDetailsById ", null, ex);
            }
        }
        /// <summary>
        /// Copies the selected purchase row into the returned list with its full quantity and adds
        /// its value to TotelPrice. The same item may already be there in the same measure unit; in
        /// that case only a message is shown.
        /// </summary>
        private async Task AddItemsToList()
        {
            foreach (var item in RecoveredInvoicedetails)
            {
                if (PurchaseInvoicedetailSelected.Item is not null)
                {
                    // Duplicates are judged by item key plus measure unit key, so the same item
                    // may appear once per measure unit.
                    if (item.Item.Key == PurchaseInvoicedetailSelected.Item.Key && item.MeasureUnit.MeasureUnit.Key == PurchaseInvoicedetailSelected.MeasureUnit.MeasureUnit.Key)
                    {
                        _services.DisplayMessage(Messages.ItemIsExist);
                        PurchaseInvoicedetailSelected = new PurchaseDetailGridrow();
                        return;
                    }
                }
            }
            // The unit price is derived from the line total: a line worth 120 for 4 units gives
            // Price 30 and TotelPrice 4 × 30 = 120.
            RecoveredInvoicedetails.Add(new PurchaseDetailGridrow
            {
                Item = PurchaseInvoicedetailSelected.Item,
                MeasureUnit = PurchaseInvoicedetailSelected.MeasureUnit,
                Price = PurchaseInvoicedetailSelected.TotelPriceLiby / PurchaseInvoicedetailSelected.Quantity,
                Quantity = PurchaseInvoicedetailSelected.Quantity,
                TotelPrice = PurchaseInvoicedetailSelected.Quantity * (PurchaseInvoicedetailSelected.TotelPriceLiby / PurchaseInvoicedetailSelected.Quantity),

                PurchaseInvoiceDetailId = PurchaseInvoicedetailSelected.PurchaseInvoiceDetailId,
            });
            TotelPrice += (PurchaseInvoicedetailSelected.Quantity) * (PurchaseInvoicedetailSelected.TotelPriceLiby / PurchaseInvoicedetailSelected.Quantity);
            await Task.CompletedTask;
            // Replacing the selection with an empty row lets the user pick the same purchase row
            // again to trigger another add.
            PurchaseInvoicedetailSelected = new PurchaseDetailGridrow();
        }

        /// <summary>
        /// Removes the selected returned row and subtracts its total. A row that already exists on
        /// the server is also queued so the next EditAsync deletes it.
        /// </summary>
        private async Task RemoveItemFromList()
        {
            if (RecoveredInvoicedetailSelected is not null)
            {
                if (RecoveredInvoicedetailSelected.Id != Guid.Empty)
                {
                    _removedRecoveredDetails.Add(RecoveredInvoicedetailSelected);
                }
                TotelPrice -= RecoveredInvoicedetailSelected.TotelPrice;
                RecoveredInvoicedetails.Remove(RecoveredInvoicedetailSelected);
            }
            else
            {
                _services.DisplayMessage(Messages.SelectItem);
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Sets a new quantity on the selected returned row if the quantity in base units does not
        /// exceed what was purchased on its source line, then reprices the row and corrects
        /// TotelPrice.
        /// </summary>
        public async Task ChangeItemQuantity()
        {
            if (RecoveredInvoicedetailSelected is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            PurchaseDetailGridrow? purchaseInvoiceDetails = PurchaseInvoicedetails.Where(p => p.PurchaseInvoiceDetailId == RecoveredInvoicedetailSelected.PurchaseInvoiceDetailId).FirstOrDefault();
            // Purchased amount in base units, e.g. 2 units of a measure whose factor is 12 gives
            // 24.
            decimal availableQuantity = purchaseInvoiceDetails.Quantity * purchaseInvoiceDetails.MeasureUnit.Quantity;
            // Zero or negative quantities are refused and IsEditQuantity is reset to false.
            if (EditQuantity <= 0)
            {
                _services.DisplayMessage(Messages.EditQuantityMostBeMoreThanZero);
                IsEditQuantity = false;
                return;
            }
            // With 24 available, an edit to 20 pieces of factor 1 passes (20 ≤ 24), while 3 boxes
            // of 12 (36) fail.
            if (EditQuantity * RecoveredInvoicedetailSelected.MeasureUnit.Quantity <= availableQuantity)
            {
                // The old row total is removed before repricing and the new one added after,
                // keeping TotelPrice equal to the sum of row totals.
                TotelPrice -= RecoveredInvoicedetailSelected.TotelPrice;
                RecoveredInvoicedetailSelected.Quantity = EditQuantity;
                RecoveredInvoicedetailSelected.TotelPrice = RecoveredInvoicedetailSelected.Price * RecoveredInvoicedetailSelected.Quantity;
                TotelPrice += RecoveredInvoicedetailSelected.TotelPrice;
            }
            else
            {
                _services.DisplayMessage(Messages.NewQyantityShouldLessThanPurchaseQuantity);
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Switches the selected returned row to another measure unit of its source purchase line,
        /// if the converted quantity still fits within what was purchased. It then reprices the row
        /// and adjusts TotelPrice by the difference.
        /// </summary>
        public async Task ChangeMeasureUnit()
        {
            if (RecoveredInvoicedetailSelected is null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            PurchaseDetailGridrow? purchaseInvoiceDetails = PurchaseInvoicedetails.Where(p => p.PurchaseInvoiceDetailId == RecoveredInvoicedetailSelected.PurchaseInvoiceDetailId).FirstOrDefault();
            // A line with a single measure unit, while the row already uses a factor of 1, has
            // nothing to switch to.
            if ((purchaseInvoiceDetails.MeasureUnits.Count()) == 1 && RecoveredInvoicedetailSelected.MeasureUnit.Quantity == 1)
            {
                _services.DisplayMessage(Messages.ItemNotHaveAnotherMeasueUnit);
                return;
            }
            // Takes the first unit whose key differs from the current one, so with two units each
            // call toggles between them.
            var model = purchaseInvoiceDetails.MeasureUnits.Where(i => i.MeasureUnit.Key != RecoveredInvoicedetailSelected.MeasureUnit.MeasureUnit.Key).Select(i => i).FirstOrDefault();
            // The current quantity is measured in the new unit; 2 rows switched to boxes of 12
            // need 24 base units available.
            if (RecoveredInvoicedetailSelected.Quantity * model.Quantity <= purchaseInvoiceDetails.Quantity * purchaseInvoiceDetails.MeasureUnit.Quantity)
            {
                TotelPrice -= RecoveredInvoicedetailSelected.TotelPrice;
                RecoveredInvoicedetailSelected.MeasureUnit = model;

                if (RecoveredInvoicedetailSelected.MeasureUnit.Quantity == 1)
                {
                    // Switching to the base unit divides the purchase price by the purchase unit
                    // factor: 36 per box of 12 becomes 3 each, and 5 units total 15.
                    RecoveredInvoicedetailSelected.Price = purchaseInvoiceDetails.Price / purchaseInvoiceDetails.MeasureUnit.Quantity;
                    RecoveredInvoicedetailSelected.TotelPrice = RecoveredInvoicedetailSelected.Quantity * model.Quantity * RecoveredInvoicedetailSelected.Price;
                }
                else
                {
                    // Switching to a larger unit scales the current price by that unit's factor: 3
                    // each becomes 36 per box of 12, and 2 boxes total 72.
                    RecoveredInvoicedetailSelected.Price *= model.Quantity;
                    RecoveredInvoicedetailSelected.TotelPrice = RecoveredInvoicedetailSelected.Quantity * RecoveredInvoicedetailSelected.Price;
                }

                TotelPrice += RecoveredInvoicedetailSelected.TotelPrice;
            }
            else
            {
                _services.DisplayMessage(Messages.NewQyantityShouldLessThanPurchaseQuantity);
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// Can-execute check shared by Save, Remove, GetPurchaseDetails and SelectAll; it depends
        /// only on the current user's create permission, not on CanExcute.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.Create_RecoveredPurchase);
        }
    }
}
