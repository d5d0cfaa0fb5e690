/*
 * Backs a form that creates a single exchange or receive transfer voucher. One of three loaders
 * fills the next number and account lists, and for a session or claim also a preset account and
 * amount. SaveCommand passes the current IdempotentId to SaveAsync, which validates the input and
 * sends an InputModel to the exchange or receive creator chosen by Type. After a successful create
 * the form may print a report, then resets itself through ClearAsync with a new key and number. It
 * adopts the returned session id when none is active, and raises SuccessCreate when
 * IsCloseAfterCreate is set. Value, Discount and Paid are coupled so that Paid follows Value minus
 * Discount.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.TransferVoucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

/// <summary>
/// Each instance owns an ERPServices bound to the window it was given, and takes the current user
/// from WpfCurrentUser.Shared.
/// </summary>
public class FormViewModel : NotifyPropertyChanged
{
    #region Properties

    private readonly ERPServices _services;
    private DateTime _date = DateTime.Now;
    private int _number = default;
    private VoucherType _type = default;
    private decimal _value = default;
    private decimal _paid = default;
    private decimal _discount = default;
    private string? _note;
    /// <summary>
    /// Used for the create permission check and as UserId on every saved voucher.
    /// </summary>
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private ObservableCollection<AccountCustomRow> _targetAccounts = [];
    private ObservableCollection<AccountCustomRow> _paymentAccounts = [];
    private ObservableCollection<KeyValuePair> _banks = [];
    private AccountCustomRow? _selectedTargetAccount;
    private AccountCustomRow? _selectedPaymentAccount;
    private string? _searchTargetAccount;
    private bool _isDisplayedBankAndCheck = default;
    /// <summary>
    /// Both print flags start from the stored settings and can then be toggled per form.
    /// </summary>
    private bool _isPrintExchange = ERPSettingProperty.PrintVoucherExchange;
    private bool _isPrintReceive = ERPSettingProperty.PrintVoucherReceive;
    /// <summary>
    /// Guid.Empty for a plain voucher, otherwise the session or claim the form was opened for. It
    /// feeds the session and claim preloads and is sent as TransfaredSessionId. ClearAsync resets
    /// it to empty, so later saves from the same form go out without it.
    /// </summary>
    public Guid _sessionOrClaimId;
    private bool _canExcute = true;
    private string? _imagePath;
    private string? _checkNumber;

    /// <summary>
    /// Starts as a no-op delegate, so OnSuccessCreate can raise it with no subscribers attached.
    /// </summary>
    public event Action SuccessCreate = () => { };

    /// <summary>
    /// Plain voucher form with no session or claim. Both commands are enabled only while the user
    /// holds the create permission.
    /// </summary>
    public FormViewModel(IWindow window, VoucherType type)
    {
        _sessionOrClaimId = Guid.Empty;
        _services = new ERPServices(window);
        Type = type;
        SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
        ClearCommand = new RelayCommand(ClearAsync, CanCreate);
        // Key for the one pending save. It is replaced only by ClearAsync, which runs after each
        // successful create.
        IdempotentId = Guid.NewGuid();
    }

    /// <summary>
    /// Form opened for a session or claim. The given id drives LoadFromSessionAsync or
    /// LoadFromClaimAsync.
    /// </summary>
    public FormViewModel(IWindow window, VoucherType type, Guid sessionId)
    {
        _sessionOrClaimId = sessionId;
        _services = new ERPServices(window);
        Type = type;
        SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
        ClearCommand = new RelayCommand(ClearAsync, CanCreate);
        IdempotentId = Guid.NewGuid();
    }

    public RelayCommand SaveCommand { get; }

    public RelayCommand ClearCommand { get; }

    public Guid IdempotentId { get; private set; } = default!;

    public bool IsPrintExchange
    {
        get => _isPrintExchange;
        set
        {
            _isPrintExchange = value;
            OnPropertyChange();
        }
    }

    public bool IsPrintReceive
    {
        get => _isPrintReceive;
        set
        {
            _isPrintReceive = value;
            OnPropertyChange();
        }
    }

    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange();
        }
    }

    public VoucherType Type
    {
        get => _type;
        set
        {
            _type = value;
            // Only StrType is announced, because the view shows the display name of the type.
            OnPropertyChange(nameof(StrType));
        }
    }

    public string StrType => ReflectionExtensions.DisplayName(Type);

    public DateTime Date
    {
        get => _date;
        set
        {
            _date = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Stores the absolute amount and recomputes Paid. For example, Value = -150 with Discount 20
    /// stores 150 and sets Paid to 130.
    /// </summary>
    public decimal Value
    {
        get => _value;
        set
        {
            _value = Math.Abs(value);
            Paid = _value - _discount;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Not clamped. It can be set directly and is overwritten whenever Value or Discount changes.
    /// </summary>
    public decimal Paid
    {
        get => _paid;
        set
        {
            _paid = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Stores the absolute discount and recomputes Paid. With Value 100, Discount = -30 stores 30
    /// and gives Paid 70. A discount above Value makes Paid negative, and SaveAsync rejects that
    /// case.
    /// </summary>
    public decimal Discount
    {
        get => _discount;
        set
        {
            _discount = Math.Abs(value);
            Paid = _value - _discount;
            OnPropertyChange();
        }
    }

    public string? Note
    {
        get => _note;
        set
        {
            _note = value;
            OnPropertyChange();
        }
    }
    public string? ImagePath
    {
        get => _imagePath;
        set
        {
            _imagePath = value;
            OnPropertyChange();
        }
    }

    public string? CheckNumber
    {
        get => _checkNumber;
        set
        {
            _checkNumber = value;
            OnPropertyChange();
        }
    }

    public AccountCustomRow? SelectedTargetAccount
    {
        get => _selectedTargetAccount;
        set
        {
            _selectedTargetAccount = value;
            OnPropertyChange();
        }
    }

    public AccountCustomRow? SelectedPaymentAccount
    {
        get => _selectedPaymentAccount;
        set
        {
            _selectedPaymentAccount = value;
            OnPropertyChange();

            // A cash account hides the bank and check fields, and any other account type shows
            // them. A null selection leaves the visibility as it was, so ClearAsync resets it
            // explicitly.
            if (SelectedPaymentAccount is not null)
            {
                if (SelectedPaymentAccount.Type == AccountType.Cash)
                {
                    IsDisplayedBankAndCheck = false;

                    return;
                }

                IsDisplayedBankAndCheck = true;
            }
        }
    }

    public ObservableCollection<AccountCustomRow> TargetAccounts
    {
        get => _targetAccounts;
        set
        {
            _targetAccounts = value;
            OnPropertyChange();
        }
    }

    public ObservableCollection<AccountCustomRow> PaymentAccounts
    {
        get => _paymentAccounts;
        set
        {
            _paymentAccounts = value;
            OnPropertyChange();
        }
    }

    public bool IsDisplayedBankAndCheck
    {
        get => _isDisplayedBankAndCheck;
        set
        {
            _isDisplayedBankAndCheck = value;
            OnPropertyChange();
        }
    }

    public string? SearchTargetAccount
    {
        get => _searchTargetAccount;
        set
        {
            _searchTargetAccount = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Set to false while SaveAsync runs and restored in its finally block, including on early
    /// validation returns.
    /// </summary>
    public bool CanExcute
    {
        get => _canExcute;
        set
        {
            _canExcute = value;
            OnPropertyChange();
        }
    }

    public bool IsCloseAfterCreate { get; set; } = false;

    /// <summary>
    /// The cash and bank accounts are hidden when the form is meant to close after creating.
    /// </summary>
    public bool CashAndBankAccountsVisibility => !IsCloseAfterCreate;

    protected virtual void OnSuccessCreate() => SuccessCreate();

    #endregion

    #region Public Methods

    /// <summary>
    /// Preload for a plain voucher. On an invalid response the message is shown and the form is
    /// left unchanged. Exceptions are logged and not rethrown.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var result = await app.TransferVoucher.PreloadAsync(Type);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            Number = result.Model.MaxNumber;
            PaymentAccounts.Replace(result.Model.PaymentAccounts.ToCustomGrids());
            // The target list is filled from the same PaymentAccounts data as the payment list.
            TargetAccounts.Replace(result.Model.PaymentAccounts.ToCustomGrids());
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(LoadAsync)}", null, ex);
        }
    }

    /// <summary>
    /// Session preload. It sets the number and payment accounts, selects the treasury account, and
    /// fills Value from the session total. The target list is left as it was.
    /// </summary>
    public async Task LoadFromSessionAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var result = await app.TransferVoucher.PreLoadSessionAsync(Type, _sessionOrClaimId);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            Number = result.Model.MaxNumber;
            PaymentAccounts.Replace(result.Model.PaymentAccounts.ToCustomGrids());
            // The result is null when the treasury account from settings is not in the list. The
            // setter then leaves the bank and check visibility unchanged.
            SelectedPaymentAccount = PaymentAccounts.Where(a => a.Id == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();
            // Rounded to three decimals, so 12.34567 becomes 12.346. Setting Value also recomputes
            // Paid from the current Discount.
            Value = decimal.Round(result.Model.Value, 3);
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(LoadFromSessionAsync)}", null, ex);
        }
    }

    /// <summary>
    /// Claim preload. Like the session preload, but it also fills the target list and preselects
    /// its first entry, or null if the list is empty.
    /// </summary>
    public async Task LoadFromClaimAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var result = await app.TransferVoucher.PreLoadClaimAsync(Type, _sessionOrClaimId);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            Number = result.Model.MaxNumber;
            PaymentAccounts.Replace(result.Model.PaymentAccounts.ToCustomGrids());
            SelectedPaymentAccount = PaymentAccounts.Where(a => a.Id == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();
            TargetAccounts.Replace(result.Model.PaymentAccounts.ToCustomGrids());
            SelectedTargetAccount = TargetAccounts.FirstOrDefault();
            Value = decimal.Round(result.Model.Value, 3);
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(LoadFromClaimAsync)}", null, ex);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Captures the key at click time. SaveAsync compares it with the current key, so a call
    /// carrying a key that ClearAsync has already replaced does nothing.
    /// </summary>
    private async Task SafeSaveAsync()
    {
        var idempotentId = IdempotentId;
        await _services.SafeExcuteAsync(SaveAsync, idempotentId);
    }

    /// <summary>
    /// Checks run in order: target account, then payment account, then distinct accounts, then
    /// discount not above value. The first failure shows its message and stops.
    /// </summary>
    private async Task SaveAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
        {
            return;
        }

        try
        {
            CanExcute = false;

            if (SelectedTargetAccount is null)
            {
                _services.DisplayMessage(Messages.SelectAccount);
                return;
            }

            if (SelectedPaymentAccount is null)
            {
                _services.DisplayMessage(Messages.SelectPaymentMethod);
                return;
            }

            if (SelectedTargetAccount.Id == SelectedPaymentAccount.Id)
            {
                _services.DisplayMessage(Messages.CanNotSameAccount);
                return;
            }

            // For example, Value 100 with Discount 120 is rejected. Discount equal to Value passes
            // and gives Paid 0.
            if (Discount > Value && Discount > decimal.Zero)
            {
                _services.DisplayMessage(Messages.DiscountMustBeSmallerThanValue);
                return;
            }

            // Discount itself is not sent, only Value and the derived Paid. SessionId comes from
            // the active session setting.
            var model = new InputModel
            {
                Number = Number,
                Type = Type,
                Date = Date,
                Value = Value,
                Paid = Paid,
                Note = Note,
                TargetAccountId = SelectedTargetAccount.Id,
                PaymentAccountId = SelectedPaymentAccount.Id,
                UserId = _currentUser.Id,
                SessionId = ERPSettingProperty.ActiveSessionId,
                TransfaredSessionId = _sessionOrClaimId
            };

            // Exchange goes to its own creator. Every other type is saved as a receive voucher.
            if (Type == VoucherType.Exchange)
            {
                await CreateExchangeAsync(model);
                return;
            }

            await CreateReceiveAsync(model);
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(SaveAsync)} ", null, ex);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// The response message is shown for success and failure alike. On success Item1 is passed to
    /// the report and Item2 is a session id.
    /// </summary>
    private async Task CreateExchangeAsync(InputModel model)
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.TransferVoucher.CreateExchangeAsync(model);
            _services.DisplayMessage(response);
            if (response.IsValid is false)
            {
                return;
            }

            if (IsPrintExchange)
            {
                // The report is opened before ClearAsync, so it receives this view model while it
                // still holds the saved values.
                new TransferVoucherReport(this, VoucherType.Exchange, response.Model.Item1).Show();
            }

            // Rotates IdempotentId and fetches the next number, so the next save counts as a new
            // voucher.
            await ClearAsync();

            // The returned session becomes active only when none is set yet, and only if it is
            // non-empty.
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
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(CreateExchangeAsync)}", model, ex);
        }
    }

    /// <summary>
    /// Same sequence as CreateExchangeAsync, using the receive endpoint and the IsPrintReceive
    /// flag.
    /// </summary>
    private async Task CreateReceiveAsync(InputModel model)
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.TransferVoucher.CreateReceiveAsync(model);
            _services.DisplayMessage(response);
            if (response.IsValid is false)
            {
                return;
            }

            if (IsPrintReceive)
            {
                new TransferVoucherReport(this, VoucherType.Receive, response.Model.Item1).Show();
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
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(CreateReceiveAsync)}", model, ex);
        }
    }

    /// <summary>
    /// Refreshes Number for the current Type. On failure the message is shown and the old number is
    /// kept.
    /// </summary>
    private async Task GetMaxTransferVoucherNumberAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var result = await app.TransferVoucher.GetTransferVoucherNumberAsync(Type);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            Number = result.Model;
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(FormViewModel)} / {nameof(GetMaxTransferVoucherNumberAsync)}", null, ex);
        }
    }

    /// <summary>
    /// Resets the inputs for the next voucher while keeping the account lists, print flags and
    /// Type. The order matters: Value = 0 first sets Paid to minus the old discount, then Discount
    /// = 0 brings Paid back to 0.
    /// </summary>
    private async Task ClearAsync()
    {
        IdempotentId = Guid.NewGuid();
        await GetMaxTransferVoucherNumberAsync();
        Date = DateTime.Now;
        Value = 0;
        Discount = 0;
        Paid = 0;
        Note = null;
        CheckNumber = null;
        SelectedTargetAccount = null;
        SelectedPaymentAccount = null;
        IsDisplayedBankAndCheck = false;
        _sessionOrClaimId = Guid.Empty;
        _services.ClearErrors();
    }

    /// <summary>
    /// Gates both SaveCommand and ClearCommand.
    /// </summary>
    private bool CanCreate() => _currentUser.HasPermission(EnumPermission.CreateTransferVoucher);

    #endregion
}
