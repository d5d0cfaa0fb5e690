/*
 * Backs a WPF form that creates or edits a receive or exchange voucher. One of the load methods
 * fills the form first: LoadAsync for a new voucher, LoadEditAsync for the Id given to the
 * constructor, or LoadFromSessionAsync and LoadFromClaimAsync for the id passed as sessionId. Each
 * load opens a service scope, reads a response and copies its model into bindable properties.
 * SaveCommand routes to SaveAsync or EditAsync depending on whether Id is empty; both validate the
 * selections, build an InputModel, and send it through one of four calls chosen by voucher type.
 * After a valid response the form may open a report, resets itself through ClearAsync, may adopt a
 * new active session id and may raise SuccessCreate, while IdempotentId is renewed on each reset
 * so that a stale save request is dropped.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using InputModel = IxdaLor.ERP.Core.Models.Voucher.InputModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Vouchers
{
    public class FormViewModel : NotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Created per form from the window given to the constructor. Every load and save call goes
        /// through it, and each request takes a new app scope from it and disposes that scope at
        /// the end of the request.
        /// </summary>
        private readonly ERPServices _services;
        private int _number;
        /// <summary>
        /// Holds the session id or claim id passed to the third constructor. LoadFromSessionAsync
        /// and LoadFromClaimAsync send it to their preload calls, both save paths send it as
        /// TransfaredSessionId, and ClearAsync resets it to empty so later vouchers from the same
        /// form carry no such link.
        /// </summary>
        public Guid _sessionOrClaimId = Guid.Empty;
        private VoucherType _type;
        /// <summary>
        /// Defaults to the current date and time; ClearAsync resets it the same way, while
        /// LoadEditAsync sets only the date part of the stored voucher.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private decimal _value;
        private decimal _paid;
        private decimal _discount;
        private string? _note;
        /// <summary>
        /// Taken from the shared current user; it supplies UserId on save and the permission check
        /// behind both commands.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private string? _imagePath;
        private string? _checkNumber;
        /// <summary>
        /// Starts with an empty handler so OnSuccessCreate can invoke it without a null check even
        /// when nothing subscribed.
        /// </summary>
        public event Action SuccessCreate = () => { };
        private ObservableCollection<CustomModel> _targetAccounts = new ObservableCollection<CustomModel>();
        private CustomModel? _selectedTargetAccount;
        private ObservableCollection<AccountCustomRow> _paymentAccounts = new ObservableCollection<AccountCustomRow>();
        private AccountCustomRow? _selectedPaymentAccount;
        private ObservableCollection<ERP.Core.Shared.KeyValuePair> _banks = new ObservableCollection<ERP.Core.Shared.KeyValuePair>();
        private ERP.Core.Shared.KeyValuePair? _selectedBank;
        /// <summary>
        /// Both print flags start from the settings and can then be changed per form; they decide
        /// whether a report window opens after a valid create or edit.
        /// </summary>
        private bool _isPrintExchange = ERPSettingProperty.PrintVoucherExchange;
        private bool _isPrintReceive = ERPSettingProperty.PrintVoucherReceive;
        private bool _isDisplayedBankAndCheck;
        private bool _isReserved;
        private string? _searchTargetAccount;
        /// <summary>
        /// Set to false while SaveAsync or EditAsync run and back to true in their finally blocks,
        /// including after a validation message.
        /// </summary>
        private bool _canExcute = true;
        #endregion

        #region Constructor

        /// <summary>
        /// For a new voucher: Id stays empty, so IsReserveVisible depends on Type alone and
        /// SaveCommand routes to SaveAsync.
        /// </summary>
        public FormViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window, VoucherType type)
        {
            _services = new ERPServices(window);
            Type = type;
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            ClearCommand = new RelayCommand(ClearAsync, CanCreate);
            // Each form starts with a fresh token; SafeSaveAsync hands it along and the save
            // handlers drop any call whose token no longer matches.
            IdempotentId = Guid.NewGuid();
        }
        /// <summary>
        /// For an existing voucher: Id is set before Type, so the IsReserveVisible notification
        /// raised by the Type setter already sees a non-empty Id and reports false. LoadEditAsync
        /// reads this Id.
        /// </summary>
        public FormViewModel(Guid id, IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window, VoucherType type)
        {
            _services = new ERPServices(window);
            Id = id;
            Type = type;
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            ClearCommand = new RelayCommand(ClearAsync, CanCreate);
            IdempotentId = Guid.NewGuid();
        }
        /// <summary>
        /// For a voucher prefilled from a session or claim; the id is kept in _sessionOrClaimId for
        /// the matching load method.
        /// </summary>
        public FormViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window, VoucherType type, Guid sessionId)
        {
            _sessionOrClaimId = sessionId;
            _services = new ERPServices(window);
            Type = type;
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            ClearCommand = new RelayCommand(ClearAsync, CanCreate);
            IdempotentId = Guid.NewGuid();
        }
        #endregion

        #region Properties
        public RelayCommand SaveCommand { get; }
        public RelayCommand ClearCommand { get; }
        public Guid Id { get; set; }
        /// <summary>
        /// Replaced only by the constructors and ClearAsync, so it changes once per completed save
        /// cycle.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        public bool IsPrintExchange
        {
            get => _isPrintExchange;
            set { _isPrintExchange = value; OnPropertyChange(); }
        }
        public bool IsPrintReceive
        {
            get => _isPrintReceive;
            set { _isPrintReceive = value; OnPropertyChange(); }
        }
        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChange(); }
        }
        public VoucherType Type
        {
            get => _type;
            // Type raises no notification of its own name; it raises the properties derived from
            // it, StrType and IsReserveVisible.
            set { _type = value; OnPropertyChange(nameof(StrType)); OnPropertyChange(nameof(IsReserveVisible)); }
        }

        public string StrType => _type.DisplayName();
        public DateTime Date{
            get => _date;
            set { _date = value; OnPropertyChange(); }
        }
        public decimal Value
        {
            get => _value;
            // The entered amount is stored as its absolute value, and Paid is recomputed from it
            // and the current discount. For example, entering -150 with a discount of 20 gives
            // Value 150 and Paid 130.
            set {
                _value = Math.Abs(value);
                Paid = _value - _discount;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Paid can also be set directly, which overrides the derived amount until Value or
        /// Discount changes again; LoadEditAsync uses this to keep the stored figure.
        /// </summary>
        public decimal Paid { 
            get => _paid;
            set { _paid = value; OnPropertyChange(); }
        }
        public decimal Discount { 
            get => _discount;
            set {
                // Same rule as Value: the discount is made positive and Paid is recalculated, so
                // with Value 150, entering 30 gives Paid 120. A discount larger than Value yields
                // a negative Paid here; the save handlers refuse that case.
                _discount = Math.Abs(value);
                Paid = _value - _discount;
                OnPropertyChange(); 
            } 
        }
        public string? Note
        {
            get => _note;
            set { _note = value; OnPropertyChange(); }
        }
        public string? ImagePath
        {
            get => _imagePath;
            set { _imagePath = value; OnPropertyChange(); }
        }
        public string? CheckNumber
        {
            get => _checkNumber;
            set { _checkNumber = value; OnPropertyChange(); }
        }
        public CustomModel? SelectedTargetAccount
        {
            get => _selectedTargetAccount;
            set { _selectedTargetAccount = value; OnPropertyChange(); }
        }
        public AccountCustomRow? SelectedPaymentAccount
        {
            get => _selectedPaymentAccount;
            set
            {
                _selectedPaymentAccount = value;
                OnPropertyChange();
                // A null selection, as set by ClearAsync, leaves IsDisplayedBankAndCheck as it
                // was. A treasury account hides the bank and check fields, and any other account
                // type shows them.
                if (SelectedPaymentAccount != null)
                {
                    if (SelectedPaymentAccount.Type == AccountType.Treasury)
                    {
                        IsDisplayedBankAndCheck = false;
                    }
                    else
                    {
                        IsDisplayedBankAndCheck = true;
                    }
                }
            }
        }
        public ERP.Core.Shared.KeyValuePair? SelectedBank
        {
            get => _selectedBank;
            set { _selectedBank = value; OnPropertyChange(); }
        }
        public ObservableCollection<CustomModel> TargetAccounts
        {
            get => _targetAccounts;
            set { _targetAccounts = value; OnPropertyChange(); }
        }

        public ObservableCollection<AccountCustomRow> PaymentAccounts
        {
            get => _paymentAccounts;
            set { _paymentAccounts = value; OnPropertyChange(); }
        }
        public ObservableCollection<ERP.Core.Shared.KeyValuePair> Banks
        {
            get => _banks;
            set { _banks = value; OnPropertyChange(); }
        }
        public bool IsDisplayedBankAndCheck
        {
            get => _isDisplayedBankAndCheck;
            set { _isDisplayedBankAndCheck = value; OnPropertyChange(); }
        }
        public bool IsReserved
        {
            get => _isReserved;
            set
            {
                _isReserved = value;
                // Reserving forces the bank and check fields visible; clearing the flag leaves
                // them as they are.
                if (value)
                {
                    IsDisplayedBankAndCheck = true;
                }
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Reservation is offered only on new receive vouchers. Id raises no notification, so
        /// ClearAsync raises this property itself after resetting Id, and the Type setter raises it
        /// on type changes.
        /// </summary>
        public bool IsReserveVisible => Type == VoucherType.Receive && Id == Guid.Empty;
        public string? SearchTargetAccount
        {
            get => _searchTargetAccount;
            set
            {
                _searchTargetAccount = value;
                OnPropertyChange();
                // Non-blank search text starts the account lookup without awaiting it, so the
                // setter returns at once and TargetAccounts is replaced when the request finishes.
                // Blank text leaves the current list untouched.
                if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
                {
                    OnSearchTargetAccountChange().GetAwaiter();
                    OnPropertyChange();
                }
            }
        }
        public bool CanExcute
        {
            get => _canExcute;
            set { _canExcute = value; OnPropertyChange(); }
        }
        public bool IsCloseAfterCreate { get; set; } = false;
        /// <summary>
        /// IsCloseAfterCreate raises no change notification, so a binding on this derived flag sees
        /// the value from when it last read it. When IsCloseAfterCreate is set, a successful save
        /// raises SuccessCreate.
        /// </summary>
        public bool CashAndBankAccountsVisibility => !IsCloseAfterCreate;
        #endregion

        #region Methods
        /// <summary>
        /// On Success Create
        /// </summary>
        protected virtual void OnSuccessCreate() => SuccessCreate();
        /// <summary>
        /// Load Voucher data
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                // The scope is disposed when the method ends, after the response has been copied
                // into the form.
                using var app = await _services.InitializeAsync(false);
                var response = await app.Vouchers.PreloadAsync(Type);
                // On an invalid response the message is shown, and the form keeps its current
                // number and lists.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Number is prefilled with MaxNumber from the preload for the current Type;
                // ClearAsync later refreshes it through GetMaxVoucherNumberAsync.
                Number = response.Model.MaxNumber;
                // The existing collections are passed to Replace rather than assigned anew through
                // the setters, so no property change is raised for PaymentAccounts or Banks
                // themselves.
                PaymentAccounts.Replace(response.Model.PaymentAccounts.ToCustomGrids());
                Banks.Replace(response.Model.Banks);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers awaiting this task do not see
                // the failure.
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(LoadAsync), null, ex);
            }
        }
        /// <summary>
        /// Load Voucher data to edit
        /// </summary>
        public async Task LoadEditAsync()
        {
            // Lists are loaded first so the stored payment account and bank can be looked up in
            // them below. A failure inside LoadAsync is logged there, and this method still
            // continues.
            await LoadAsync();
            try
            {
                using var app = await _services.InitializeAsync(false);
                // Fetches the voucher for the Id given to the constructor.
                var response = await app.Vouchers.LoadEditAsync(Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    
                    return;
                }
                if (response.Model.BankId != null)
                {
                    // The stored bank is added to Banks so the SelectedBank lookup below can find
                    // it even when the preload list did not include it.
                    Banks.Add(new ERP.Core.Shared.KeyValuePair() { Key = response.Model.BankId.Value, Value = response.Model.BankName });
                }

                // The voucher's own target account is appended, as the list holds only searched
                // accounts. If the stored payment account is not in its list, the selection becomes
                // null; the same applies to the bank.
                TargetAccounts.Add(new CustomModel() { Id = response.Model.TargetAccountId, Name = response.Model.TargetAccountName });
                SelectedPaymentAccount = PaymentAccounts.FirstOrDefault(p => p.Id == response.Model.PaymentAccountId);
                SelectedTargetAccount = TargetAccounts.FirstOrDefault(p => p.Id == response.Model.TargetAccountId);
                SelectedBank = Banks.FirstOrDefault(p => p.Key == response.Model.BankId);
                // Value and Discount each recompute Paid, and then Paid is overwritten with the
                // stored amount. For example, stored Value 150, Discount 30 and Paid 100 end with
                // Paid 100, not 120.
                Value = response.Model.Value;
                Discount = response.Model.Discount;
                CheckNumber = response.Model.CheckNumber;
                // The time of day is dropped from the stored date.
                Date = response.Model.Date.Date;
                Note = response.Model.Note;
                Paid = response.Model.Paid;
                // Type and Number from the stored voucher replace the constructor's type and the
                // MaxNumber set by LoadAsync.
                Type = response.Model.Type;
                Number = response.Model.Number;
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(LoadAsync), null, ex);
            }
        }

        /// <summary>
        /// Load Voucher data from session
        /// </summary>
        public async Task LoadFromSessionAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                // The session id kept by the third constructor selects what to prefill for this
                // type.
                var receivableResponse = await app.Vouchers.PreLoadSessionAsync(Type, _sessionOrClaimId);
                if (!receivableResponse.IsValid)
                {
                    _services.DisplayMessage(receivableResponse);
                    return;
                }
                Number = receivableResponse.Model.MaxNumber;

                PaymentAccounts.Replace(receivableResponse.Model.PaymentAccounts.ToCustomGrids());
                // The treasury account from the settings is preselected. If it is not in the
                // returned list, the selection is null and the bank and check visibility stays
                // unchanged.
                SelectedPaymentAccount = PaymentAccounts.Where(a => a.Id == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();
                // The amount is rounded to three decimal places before the Value setter applies
                // its sign and Paid rules. For example, 12.34567 becomes 12.346, and with no
                // discount Paid is 12.346 too.
                Value = Math.Round(receivableResponse.Model.Value, 3);
                Banks.Replace(receivableResponse.Model.Banks);
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(LoadFromSessionAsync), null, ex);
            }
        }
        /// <summary>
        /// Load Voucher data from claim
        /// </summary>
        public async Task LoadFromClaimAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var receivableResponse = await app.Vouchers.PreLoadClaimAsync(Type, _sessionOrClaimId);
                if (!receivableResponse.IsValid)
                {
                    _services.DisplayMessage(receivableResponse);
                    return;
                }
                Number = receivableResponse.Model.MaxNumber;

                PaymentAccounts.Replace(receivableResponse.Model.PaymentAccounts.ToCustomGrids());
                SelectedPaymentAccount = PaymentAccounts.Where(a => a.Id == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();

                // The claim's target account data is added to the list, and then the first entry
                // is selected; that is the added entry when the list was empty before.
                TargetAccounts.Add(receivableResponse.Model.targetAccounts);
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                Value = Math.Round(receivableResponse.Model.Value, 3);
                Banks.Replace(receivableResponse.Model.Banks);
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(LoadFromClaimAsync), null, ex);
            }
        }
        /// <summary>
        /// Save safe asynchronously
        /// </summary>
        private async Task SafeSaveAsync()
        {
            // The token is read once before dispatch. The chosen handler compares the Guid it
            // receives with IdempotentId and returns if a reset happened in between.
            var id = IdempotentId;
            // An empty Id means create; otherwise the loaded voucher is edited. ClearAsync sets Id
            // back to empty, so after an edit completes, the same form goes on creating new
            // vouchers.
            if (Id == Guid.Empty)
            {
                await _services.SafeExcuteAsync(SaveAsync, id);
            }
            else
            {
                await _services.SafeExcuteAsync(EditAsync, id);
            }
        }
        /// <summary>
        /// save Voucher data to save
        /// </summary>
        private async Task SaveAsync(Guid idempotentId)
        {
            // A token from an earlier cycle means ClearAsync has already renewed it after a
            // completed save, so nothing is sent again.
            if (idempotentId != IdempotentId)
                return;
            try
            {
                // Disabled before validation; each early return below still passes through finally
                // and re-enables it.
                CanExcute = false;
                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectAccount);
                    return;
                }
                if (SelectedPaymentAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }
                // Posting between an account and itself is refused.
                if (SelectedTargetAccount.Id == SelectedPaymentAccount.Id)
                {
                    _services.DisplayMessage(Messages.CanNotSameAccount);
                    return;
                }
                // A discount above the amount is refused, for example Value 100 with Discount 120.
                // Equal amounts pass and leave Paid at 0.
                if (Discount > Value && Discount > 0)
                {
                    _services.DisplayMessage(Messages.DiscountMustBeSmallerThanValue);
                    return;
                }
                // BankId is optional and sent as null when none is chosen. SessionId is the
                // currently active session from the settings, while TransfaredSessionId is the
                // session or claim this form was opened from, or empty.
                var model = new InputModel()
                {
                    Number = Number,
                    Type = Type,
                    Date = Date,
                    Value = Value,
                    Paid = Paid,
                    Discount = Discount,
                    Note = Note,
                    ImagePath = ImagePath,
                    CheckNumber = CheckNumber,
                    TargetAccountId = SelectedTargetAccount.Id,
                    PaymentAccountId = SelectedPaymentAccount.Id,
                    UserId = _currentUser.Id,
                    BankId = SelectedBank?.Key,
                    SessionId = ERPSettingProperty.ActiveSessionId,
                    TransfaredSessionId = _sessionOrClaimId,
                    IsReserved = IsReserved
                };
                // Every type other than Exchange is sent as a receive voucher.
                if (Type == VoucherType.Exchange)
                {
                    await CreateExchangeAsync(model);
                }
                else
                {
                    await CreateReceiveAsync(model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(SaveAsync) + " ", null, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// save Voucher data to edit
        /// </summary>
        private async Task EditAsync(Guid idempotentId)
        {
            // Same token check and validation as SaveAsync; the model then goes to the edit calls
            // together with the loaded Id.
            if (idempotentId != IdempotentId)
                return;
            try
            {
                CanExcute = false;
                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectAccount);
                    return;
                }
                if (SelectedPaymentAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectPaymentMethod);
                    return;
                }
                if (SelectedTargetAccount.Id == SelectedPaymentAccount.Id)
                {
                    _services.DisplayMessage(Messages.CanNotSameAccount);
                    return;
                }
                if (Discount > Value && Discount > 0)
                {
                    _services.DisplayMessage(Messages.DiscountMustBeSmallerThanValue);
                    return;
                }
                var model = new InputModel()
                {
                    Number = Number,
                    Type = Type,
                    Date = Date,
                    Value = Value,
                    Paid = Paid,
                    Discount = Discount,
                    Note = Note,
                    ImagePath = ImagePath,
                    CheckNumber = CheckNumber,
                    TargetAccountId = SelectedTargetAccount.Id,
                    PaymentAccountId = SelectedPaymentAccount.Id,
                    UserId = _currentUser.Id,
                    BankId = SelectedBank?.Key,
                    SessionId = ERPSettingProperty.ActiveSessionId,
                    TransfaredSessionId = _sessionOrClaimId
                };
                if (Type == VoucherType.Exchange)
                {
                    await EditExchangeAsync(model);
                }
                else
                {
                    await EditReceiveAsync(model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(SaveAsync) + " ", null, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        /// <summary>
        /// save Exchange data to save async
        /// </summary>
        private async Task CreateExchangeAsync(InputModel model)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Vouchers.CreateExchangeAsync(model);
                // The response message is shown whether or not the response is valid; only a valid
                // response continues.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrintExchange)
                {
                    // The report gets this view model and the first item of the response model.
                    // ClearAsync runs right after Show, so the form's fields are reset while the
                    // report is open.
                    var windows = new VoucherReport(this, VoucherType.Exchange, response.Model.Item1);
                    windows.Show();
                }
                // Clearing renews IdempotentId, so a queued save holding the old token is dropped,
                // and it fetches the next number.
                await ClearAsync();
                // The session returned by the service becomes the active one only when none is
                // active yet and the service returned one; an existing active session is not
                // replaced here.
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model.Item2 != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = response.Model.Item2;
                }
                // With IsCloseAfterCreate, the host is told through SuccessCreate after the form
                // has already been cleared.
                if (IsCloseAfterCreate)
                {
                    OnSuccessCreate();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(CreateExchangeAsync), model, ex);
            }
        }
        /// <summary>
        /// save Exchange data to edit async
        /// </summary>
        private async Task EditExchangeAsync(InputModel model)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                // Sends the edit for the Id loaded into the form; the rest of the flow matches
                // CreateExchangeAsync.
                var response = await app.Vouchers.EditExchangeAsync(Id, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrintExchange)
                {
                    var windows = new VoucherReport(this, VoucherType.Exchange, response.Model.Item1);
                    windows.Show();
                }
                await ClearAsync();
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model.Item2 != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = response.Model.Item2;
                }
                if (IsCloseAfterCreate)
                {
                    OnSuccessCreate();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(CreateExchangeAsync), model, ex);
            }
        }
        /// <summary>
        /// save Receive data to save async
        /// </summary>
        private async Task CreateReceiveAsync(InputModel model)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Vouchers.CreateReceiveAsync(model);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }
                // Receive vouchers follow IsPrintReceive instead of IsPrintExchange; otherwise the
                // flow matches the exchange path.
                if (IsPrintReceive)
                {
                    var windows = new VoucherReport(this,VoucherType.Receive, response.Model.Item1);
                    windows.Show();
                }

                await ClearAsync();

                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model.Item2 != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = response.Model.Item2;
                }
                if (IsCloseAfterCreate)
                {
                    OnSuccessCreate();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(CreateReceiveAsync), model, ex);
            }
        }
        /// <summary>
        /// save Receive data to edit async
        /// </summary>
        private async Task EditReceiveAsync(InputModel model)
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                // Edits the loaded receive voucher. After success, ClearAsync resets Id, so the
                // next save on this form creates a new voucher.
                var response = await app.Vouchers.EditReceiveAsync(Id, model);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }
                if (IsPrintReceive)
                {
                    var windows = new VoucherReport(this, VoucherType.Receive, response.Model.Item1);
                    windows.Show();
                }

                await ClearAsync();
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model.Item2 != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = response.Model.Item2;
                }
                if (IsCloseAfterCreate)
                {
                    OnSuccessCreate();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(CreateReceiveAsync), model, ex);
            }
        }
        /// <summary>
        /// get max number of Voucher
        /// </summary>
        private async Task GetMaxVoucherNumberAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                // Asks for the next number for the current Type; on an invalid response the
                // message is shown and Number keeps its old value.
                var response = await app.Vouchers.GetVoucherNumberAsync(Type);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                Number = response.Model;
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(GetMaxVoucherNumberAsync), null, ex);
            }
        }
        /// <summary>
        /// On Search Target Account Change
        /// </summary>
        private async Task OnSearchTargetAccountChange()
        {
            try
            {
                Response<IEnumerable<CustomModel>> response;
                // The scope is disposed before the list is touched. The returned accounts replace
                // TargetAccounts, dropping the previous entries, including any account added by
                // LoadEditAsync or LoadFromClaimAsync.
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.Vouchers.SearchAccountsMAsync(SearchTargetAccount);
                }
                TargetAccounts.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / " + nameof(FormViewModel) + " / " + nameof(OnSearchTargetAccountChange) + " ", null, ex);
            }
        }
        /// <summary>
        /// clear Voucher data
        /// </summary>
        private async Task ClearAsync()
        {
            // A new token comes first, so any save still holding the old one is dropped by the
            // token check.
            IdempotentId = Guid.NewGuid();
            Id = Guid.Empty;
            // Id raises no notification, so the derived visibility is raised here after Id
            // changes.
            OnPropertyChange(nameof(IsReserveVisible));
            // The next number is fetched before the fields are reset; on failure, Number keeps its
            // last value.
            await GetMaxVoucherNumberAsync();
            Date = DateTime.Now;
            // Value is reset before Discount, so Paid briefly becomes minus the old discount (for
            // example -20 after a discount of 20) until Discount = 0 and the explicit Paid = 0
            // bring it to zero.
            Value = 0;
            Discount = 0;
            Paid = 0;
            Note = null;
            CheckNumber = null;
            SelectedTargetAccount = null;
            // Setting the payment account to null does not touch the bank and check flag, which is
            // why the flag is reset explicitly below. IsReserved is cleared after that, which
            // leaves the flag false.
            SelectedPaymentAccount = null;
            SelectedBank = null;
            IsDisplayedBankAndCheck = false;
            IsReserved = false;
            _sessionOrClaimId = Guid.Empty;
            _services.ClearErrors();
        }
        /// <summary>
        /// Can Create
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.VouchersCreate);
        #endregion
    }
}
