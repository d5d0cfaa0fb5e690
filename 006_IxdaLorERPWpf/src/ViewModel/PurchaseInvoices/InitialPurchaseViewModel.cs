/*
 * View model for a purchase-invoice screen that lists invoices and moves the selected one through
 * the Shipped, PortProcedure and received stages. Selecting a row loads its status and detail
 * lines and seeds the purchase total and paid value from the row's TotelLiby. Expenses are
 * collected in memory, each converted by the chosen currency's exchange rate, and their running
 * sum drives the totals until the received step sends them with the payment and inventory choices.
 * Each stage change goes through a Safe wrapper that captures IdempotentId, and ClearAsync issues
 * a new id after every successful change. Each service call opens its own disposable session from
 * _services and either shows the returned message or logs the exception.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Wpf.Validations.PurchaseInvoice;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core;
using Shared = IxdaLor.ERP.Core.Shared;
using OutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.FilterModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

/// <summary>
/// Bound to the invoice screen; raises change notifications through OnPropertyChange so the view
/// refreshes after each setter.
/// </summary>
public class InitialPurchaseViewModel : NotifyPropertyChanged
{
    private ObservableCollection<PurchaseInvoiceGridRow> _purchaseInvoiceGridRows = new();
    private PurchaseInvoiceGridRow _purchaseInvoiceSelectedRow;
    private int _policyNumber;
    private ObservableCollection<PurchaseInvoiceDetailsRow> _purchaseInvoiceDetailGridRows = new();
    private InvoiceStatus invoiceStatus;
    private int _searchNumber;
    private string _searchAccountName;
    private string _searchSupplierInvoiceNumber;
    /// <summary>
    /// Search dates start at today's date with no time part, the same values ClearSearchAsync
    /// restores.
    /// </summary>
    private DateTime _searchDateFrom = DateTime.Now.Date;
    private DateTime _searchDateTo = DateTime.Now.Date;
    private decimal _totelExpenses;
    private decimal _totelPurchaseInvoice;
    private decimal _paidValue;
    private bool _isEnabled;
    /// <summary>
    /// Created once per window in the constructor; every load, save, message, confirm and log call
    /// goes through this instance.
    /// </summary>
    private ERPServices _services;
    /// <summary>
    /// Shared current-user instance; CanView, CanCreate and the UserId sent with a received invoice
    /// all read it.
    /// </summary>
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    /// <summary>
    /// Checks each new expense row in AddExpenseToList; its Response holds the message shown when a
    /// row fails.
    /// </summary>
    private PurchaseInvoiceValidation _validation;
    private ObservableCollection<KeyValuePair> _expenseClassificationRows = new();
    private ObservableCollection<KeyValuePair> _expenseRows = new();
    private ObservableCollection<OutputModel> _expenseCurrencieRows = new();
    private OutputModel _expenseCurrencieSelectedRow;
    /// <summary>
    /// Running sum of the listed expense rows after each was multiplied by its own currency's
    /// exchange rate.
    /// </summary>
    private decimal _totelExchangeExpenses;
    private ObservableCollection<PurchaseExpenseGridRow> _purchaseExpenseGridRows = new();
    private PurchaseExpenseGridRow _purchaseExpenseSelectedRow;
    private KeyValuePair _expenseSelectedRow;
    private decimal _value;
    private OutputModel _currencieSelectedRow;
    private ExtendOutputModel _purchaseInvoice;
    /// <summary>
    /// Starts as cash, so the paid value follows the purchase total until another payment type is
    /// chosen.
    /// </summary>
    private PaymentType _type = PaymentType.cash;
    private bool _isPaidValue;
    private ObservableCollection<AccountCustomRow> _paymentMethodRows = new();
    private AccountCustomRow _paymentMethodSelectedRow;
    private ObservableCollection<KeyValuePair> _inventoryRows = new();
    private KeyValuePair _inventorySelectedRow;

    public InitialPurchaseViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        _validation = new PurchaseInvoiceValidation();

        // View commands require the ManagePurchaseInvoice permission; the expense and stage
        // commands require CreatePurchaseInvoice.
        SearchCommand = new RelayCommand(SearchAsync, CanView);
        ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
        ExpenseCommand = new RelayCommand(ExpenseLoadAsync, CanCreate);
        AddExpenseCommand = new RelayCommand(AddExpenseToList, CanCreate);
        ShippedCommand = new RelayCommand(SafeModifyInvoiceToShippedAsync, CanCreate);
        PortProcedureCommand = new RelayCommand(SafeModifyInvoiceToPortProcedureAsync, CanCreate);
        ReceivedCommand = new RelayCommand(SafeModifyInvoiceToReceivedAsync, CanCreate);
        RemoveFromExpenseCommand = new RelayCommand(RemoveExpense, CanCreate);
        PrintInvoiceCommand = new RelayCommand(PrintInvoice, CanView);
        // First token for the stage-change methods; ClearAsync replaces it after every successful
        // change.
        IdempotentId = Guid.NewGuid();
    }
    /// <summary>
    /// Compared by each Modify method against the id captured when its command started; a call
    /// carrying an older id returns without doing anything.
    /// </summary>
    public Guid IdempotentId { get; private set; }
    /// <summary>
    /// Raised after a successful stage change, before the screen state is cleared.
    /// </summary>
    public event EventHandler? CloseFrom;
    public RelayCommand ClearSearchCommand { get; }
    public RelayCommand SearchCommand { get; }
    public RelayCommand ShippedCommand { get; }
    public RelayCommand PortProcedureCommand { get; }
    public RelayCommand ReceivedCommand { get; }
    public RelayCommand ExpenseCommand { get; }
    public RelayCommand AddExpenseCommand { get; }
    public RelayCommand RemoveFromExpenseCommand { get; }
    public RelayCommand PrintInvoiceCommand { get; }
    public Guid Id { get; set; }
    public ObservableCollection<PurchaseInvoiceGridRow> PurchaseInvoiceGridRows
    {
        get { return _purchaseInvoiceGridRows; }
        set
        {
            _purchaseInvoiceGridRows = value;
            OnPropertyChange(this, nameof(PurchaseInvoiceGridRows));
        }
    }
    public PurchaseInvoiceGridRow PurchaseInvoiceSelectedRow
    {
        get { return _purchaseInvoiceSelectedRow; }
        set
        {
            _purchaseInvoiceSelectedRow = value;
            OnPropertyChange(this, nameof(PurchaseInvoiceSelectedRow));

            // The status and detail loads are started without being awaited, so this setter
            // returns while they are still running. OnSelectedChange fills the totals at once from
            // the row's own TotelLiby value.
            if (PurchaseInvoiceSelectedRow != null)
            {
                GetInvoiceStatusAsync();
                GetPurchaseDetailsById();
                OnSelectedChange();
                // IsEnabled follows whether a row is selected, including when ClearAsync sets the
                // row to null.
                IsEnabled = true;
            }
            else
                IsEnabled = false;
        }

    }
    private DateTime _expectedArravalDate = DateTime.Now;
    public DateTime ExpectedArravalDate
    {
        get { return _expectedArravalDate; }
        set
        {
            _expectedArravalDate = value;
            OnPropertyChange(this, nameof(ExpectedArravalDate));
        }
    }
    public int PolicyNumber
    {
        get { return _policyNumber; }
        set
        {
            _policyNumber = value;
            OnPropertyChange(this, nameof(PolicyNumber));
        }
    }
    /// <summary>
    /// Set by GetInvoiceStatusAsync and raises no change notification, unlike most properties here.
    /// </summary>
    public InvoiceStatus InvoiceStatus
    {
        get { return invoiceStatus; }
        set { invoiceStatus = value; }
    }

    private DateTime _expectedExitDate = DateTime.Now;
    public DateTime ExpectedExitDate
    {
        get { return _expectedExitDate; }
        set
        {
            _expectedExitDate = value;
            OnPropertyChange(this, nameof(ExpectedExitDate));
        }
    }
    /// <summary>
    /// Filled by GetPurchaseWithDetailsById and raises no change notification.
    /// </summary>
    public ExtendOutputModel PurchaseInvoice
    {
        get { return _purchaseInvoice; }
        set { _purchaseInvoice = value; }
    }
    public decimal TotelPurchaseInvoice
    {
        get { return _totelPurchaseInvoice; }
        set
        {
            _totelPurchaseInvoice = value;
            OnPropertyChange(this, nameof(TotelPurchaseInvoice));
        }
    }
    public decimal PaidValue
    {
        get { return _paidValue; }
        set
        {
            _paidValue = value;
            OnPropertyChange(this, nameof(PaidValue));
        }
    }
    public PaymentType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            OnPropertyChange(this, nameof(Type));

            // Cash payment locks the paid value to the full purchase total. For example, with a
            // total of 1,200, switching to cash sets PaidValue to 1,200 and IsPaidValue to false.
            // Any other type sets the flag to true and leaves PaidValue as it is.
            if (Type == PaymentType.cash)
            {
                IsPaidValue = false;
                PaidValue = TotelPurchaseInvoice;
            }
            else
                IsPaidValue = true;
        }
    }
    public bool IsPaidValue
    {
        get { return _isPaidValue; }
        set
        {
            _isPaidValue = value;
            OnPropertyChange(this, nameof(IsPaidValue));
        }
    }
    public int SearchNumber
    {
        get { return _searchNumber; }
        set
        {
            _searchNumber = value;
            OnPropertyChange(this, nameof(SearchNumber));
        }
    }
    public string SearchAccountName
    {
        get { return _searchAccountName; }
        set
        {
            _searchAccountName = value;
            OnPropertyChange(this, nameof(SearchAccountName));
        }
    }
    public string SearchSupplierInvoiceNumber
    {
        get { return _searchSupplierInvoiceNumber; }
        set
        {
            _searchSupplierInvoiceNumber = value;
            OnPropertyChange(this, nameof(SearchSupplierInvoiceNumber));
        }
    }
    public DateTime SearchDateFrom
    {
        get { return _searchDateFrom; }
        set
        {
            _searchDateFrom = value;
            OnPropertyChange(this, nameof(SearchDateFrom));
        }
    }
    public DateTime SearchDateTo
    {
        get { return _searchDateTo; }
        set
        {
            _searchDateTo = value;
            OnPropertyChange(this, nameof(SearchDateTo));
        }
    }

    #region Expense

    public decimal TotelExpenses
    {
        get { return _totelExpenses; }
        set
        {
            _totelExpenses = value;
            OnPropertyChange(this, nameof(TotelExpenses));
        }
    }

    public KeyValuePair ExpenseSelectedRow
    {
        get { return _expenseSelectedRow; }
        set
        {
            _expenseSelectedRow = value;
            OnPropertyChange(this, nameof(ExpenseSelectedRow));
        }
    }
    public ObservableCollection<PurchaseExpenseGridRow> PurchaseExpenseGridRows
    {
        get { return _purchaseExpenseGridRows; }
        set
        {
            _purchaseExpenseGridRows = value;
            OnPropertyChange(this, nameof(PurchaseExpenseGridRows));
        }
    }
    public PurchaseExpenseGridRow PurchaseExpenseSelectedRow
    {
        get { return _purchaseExpenseSelectedRow; }
        set
        {
            _purchaseExpenseSelectedRow = value;
            OnPropertyChange(this, nameof(PurchaseExpenseSelectedRow));
        }
    }
    public decimal TotelExchangeExpenses
    {
        get { return _totelExchangeExpenses; }
        set
        {
            _totelExchangeExpenses = value;
            OnPropertyChange(this, nameof(TotelExchangeExpenses));
            // Every change to the expense sum resets TotelPurchaseInvoice and PaidValue from the
            // selected row, so an earlier PaidValue edit is overwritten. The returned task is not
            // awaited.
            Recalculition();
        }
    }
    public ObservableCollection<KeyValuePair> ExpenseRows
    {
        get { return _expenseRows; }
        set
        {
            _expenseRows = value;
            OnPropertyChange(this, nameof(ExpenseRows));
        }
    }
    public ObservableCollection<OutputModel> ExpenseCurrencieRows
    {
        get { return _expenseCurrencieRows; }
        set
        {
            _expenseCurrencieRows = value;
            OnPropertyChange(this, nameof(ExpenseCurrencieRows));
        }
    }
    public OutputModel ExpenseCurrencieSelectedRow
    {
        get { return _expenseCurrencieSelectedRow; }
        set
        {
            _expenseCurrencieSelectedRow = value;
            OnPropertyChange(this, nameof(ExpenseCurrencieSelectedRow));
        }
    }
    public decimal Value
    {
        get { return _value; }
        set
        {
            _value = value;
            OnPropertyChange(this, nameof(Value));
        }
    }
    public OutputModel CurrencieSelectedRow
    {
        get { return _currencieSelectedRow; }
        set
        {
            _currencieSelectedRow = value;
            OnPropertyChange(this, nameof(CurrencieSelectedRow));

            // The converted total is recomputed only when a currency is picked. A later change to
            // TotelExchangeExpenses does not redo it until a currency is selected again.
            if (CurrencieSelectedRow != null)
                ConvertTotelExchangeExpenses();
        }
    }
    #endregion

    #region Payment
    public ObservableCollection<AccountCustomRow> PaymentMethodsRows
    {
        get { return _paymentMethodRows; }
        set
        {
            _paymentMethodRows = value;
            OnPropertyChange(this, nameof(PaymentMethodsRows));
        }
    }
    public ObservableCollection<KeyValuePair> InventoryRows
    {
        get { return _inventoryRows; }
        set
        {
            _inventoryRows = value;
            OnPropertyChange(this, nameof(InventoryRows));
        }
    }
    public AccountCustomRow PaymentMethodSelectedRow
    {
        get { return _paymentMethodSelectedRow; }
        set
        {
            _paymentMethodSelectedRow = value;
            OnPropertyChange(this, nameof(PaymentMethodSelectedRow));
        }
    }
    public KeyValuePair InventorySelectedRow
    {
        get { return _inventorySelectedRow; }
        set
        {
            _inventorySelectedRow = value;
            OnPropertyChange(this, nameof(InventorySelectedRow));
        }
    }
    #endregion

    public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailGridRows
    {
        get { return _purchaseInvoiceDetailGridRows; }
        set
        {
            _purchaseInvoiceDetailGridRows = value;
            OnPropertyChange(this, nameof(PurchaseInvoiceDetailGridRows));
        }
    }
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            OnPropertyChange(this, nameof(IsEnabled));
        }
    }
    /// <summary>
    /// Fills the invoice grid with the unfiltered initial index; on an invalid result it shows the
    /// message and leaves the grid unchanged.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseInvoice.InitialIndexAsync();

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            // Replace swaps the bound collection's contents in place, so the view keeps the same
            // collection instance.
            PurchaseInvoiceGridRows.Replace(result.Model.ToGrid());
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / LoadAsync ", null, ex);
        }
    }
    /// <summary>
    /// Loads the lookup lists the expense and receive step needs, in this order: payment methods,
    /// inventories, expense types through GetExpensesAsync with its own session, then currencies.
    /// An invalid preload result stops before any list is touched.
    /// </summary>
    public async Task ExpenseLoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseExpense.PreloadAsync();

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            // Payment-method accounts are mapped to custom rows; PaymentMethodSelectedRow.Id is
            // later sent as PaymentMethodId.
            PaymentMethodsRows.Replace(result.Model.PaymentMethods.ToCustomGrids());
            InventoryRows.Replace(result.Model.Inventorys);

            await GetExpensesAsync();

            ExpenseCurrencieRows.Replace(result.Model.Currencies);
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / ExpenseLoadAsync ", null, ex);
        }
    }

    /// <summary>
    /// Replaces the expense-type list; an invalid result shows its message and leaves the old list
    /// in place.
    /// </summary>
    public async Task GetExpensesAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseExpense.GetExpensesAsync();

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            ExpenseRows.Replace(result.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / GetExpensesByClassification ", null, ex);
        }
    }
    /// <summary>
    /// Converts the local expense sum back into the selected currency. For example, 500 in local
    /// terms at an exchange rate of 5 gives TotelExpenses = 100. Decimal division by a zero rate
    /// throws DivideByZeroException.
    /// </summary>
    private void ConvertTotelExchangeExpenses()
    {
        TotelExpenses = TotelExchangeExpenses /(CurrencieSelectedRow).ExchangeRate;
    }
    /// <summary>
    /// Captures the current id before running; the id travels with the method into SafeExcuteAsync.
    /// </summary>
    private async Task SafeModifyInvoiceToShippedAsync()
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync(ModifyInvoiceToShippedAsync, id);
    }
    public async Task ModifyInvoiceToShippedAsync(Guid idempotentId)
    {
        // A stale id means the screen was cleared after the call began, so the call does nothing.
        if (idempotentId != IdempotentId)
            return;

        if (this.PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectPurchaseInvoice); return;
        }

        // Policy numbers below 1, including the default 0 left by ClearAsync, are rejected before
        // any model is built.
        if (PolicyNumber <1)
        {  _services.DisplayMessage(Messages.PolicyNumberMostBeIntered); ; return;}
        

        var model = new ShippedEditModel
        {
            Id = PurchaseInvoiceSelectedRow.Id,
            PolicyNumber = PolicyNumber,
            ExpectedArravalDate = ExpectedArravalDate,
        };

        try
        {
            using (var app = await _services.InitializeAsync())
            {
                var result = await app.PurchaseInvoice.ModifyPurchaseToShipped(model);
                // The result message is shown for both success and failure.
                _services.DisplayMessage(result);

                if (!result.IsValid)
                    return;

                // The grid row is updated in place, so the list shows the new stage without
                // reloading.
                this.PurchaseInvoiceSelectedRow.Status = InvoiceStatus.Shipped;
                this.PurchaseInvoiceSelectedRow.PolicyNumber = model.PolicyNumber;
                this.PurchaseInvoiceSelectedRow.ExpectedArravalDate = model.ExpectedArravalDate;
                // Flags an arrival date that has already passed. For example, yesterday gives
                // true, while a future date or DateTime.MinValue gives false.
                PurchaseInvoiceSelectedRow.IsExpectedArravalDate = model.ExpectedArravalDate < DateTime.Now && model.ExpectedArravalDate != DateTime.MinValue ? true : false;
            }

            // Closing and clearing happen only after a valid result, since an invalid one returns
            // inside the using block.
            CloseFrom?.Invoke(this, null);
            // ClearAsync issues a new IdempotentId, so a second call still carrying the old id
            // stops at the id check.
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / ModifyInvoiceToShipped ", this.PurchaseInvoiceSelectedRow, ex);
        }
    }
    /// <summary>
    /// Same capture-and-forward pattern as the shipped stage, for the port-procedure step.
    /// </summary>
    private async Task SafeModifyInvoiceToPortProcedureAsync()
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync(ModifyInvoiceToPortProcedureAsync, id);
    }
    /// <summary>
    /// Only the expected exit date is sent with the invoice id; there is no policy-number check at
    /// this stage.
    /// </summary>
    public async Task ModifyInvoiceToPortProcedureAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
            return;

        if (this.PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectPurchaseInvoice); return;
        }

        var model = new ProcedureEditModel
        {
            Id = PurchaseInvoiceSelectedRow.Id,
            ExpectedExitDate = ExpectedExitDate,

        };

        try
        {
            using (var app = await _services.InitializeAsync())
            {
                var result = await app.PurchaseInvoice.ModifyPurchaseToPortProcedure(model);
                _services.DisplayMessage(result);

                if (!result.IsValid)
                    return;

                this.PurchaseInvoiceSelectedRow.Status = InvoiceStatus.PortProcedure;
                this.PurchaseInvoiceSelectedRow.ExpectedExitDate = model.ExpectedExitDate;
                // True only when the exit date lies in the past and is not DateTime.MinValue, as
                // with the arrival flag.
                PurchaseInvoiceSelectedRow.IsExpectedExitDate = model.ExpectedExitDate < DateTime.Now && model.ExpectedExitDate != DateTime.MinValue ? true : false;
            }

            CloseFrom?.Invoke(this, null);
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / ModifyInvoiceToPortProcedure ", this.PurchaseInvoiceSelectedRow, ex);
        }
    }
    private async Task SafeModifyInvoiceToReceivedAsync()
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync(ModifyInvoiceToReceivedAsync, id);
    }
    /// <summary>
    /// Final stage: checks the invoice, inventory and payment method in that order, then sends the
    /// collected expenses and payment data in one update.
    /// </summary>
    public async Task ModifyInvoiceToReceivedAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
            return;

        if (this.PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectPurchaseInvoice); return;
        }

        if (InventorySelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectInventory); return;
        }

        if (PaymentMethodSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectPaymentMethod); return;
        }

        // The expense list is converted to models, and TotelExpenses carries the local-currency
        // sum, not the currency-converted TotelExpenses property.
        var model = new ReceivedEditModel
        {
            PurchaseExpenses = PurchaseExpenseGridRows.ToModels(),
            TotelExpenses = TotelExchangeExpenses,
            UserId = _currentUser.Id,
            PaidValue = PaidValue,
            TotelPurchaseInvoice = TotelPurchaseInvoice,
            Type = Type,
            NewExchangeRate = TotelPurchaseInvoice,
            TotalPurchaseLiby = TotelPurchaseInvoice,
            InventoryId = InventorySelectedRow.Key,
            PaymentMethodId = PaymentMethodSelectedRow.Id,
        };

        try
        {
            using (var app = await _services.InitializeAsync())
            {
                var result = await app.PurchaseInvoice.UpdateAsync(PurchaseInvoiceSelectedRow.Id, model);
                _services.DisplayMessage(result);

                if (!result.IsValid)
                    return;

                // A received invoice leaves this screen's list, and its detail lines are cleared
                // along with it.
                PurchaseInvoiceGridRows.Remove(PurchaseInvoiceSelectedRow);
                PurchaseInvoiceDetailGridRows.Clear();
            }
            
            CloseFrom?.Invoke(this, null);
            await ClearAsync();
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / ModifyInvoiceToReceived ", this.PurchaseInvoiceSelectedRow, ex);
        }
    }
    /// <summary>
    /// Reads the stored status of the selected invoice into InvoiceStatus; errors are logged rather
    /// than thrown to the setter that started it.
    /// </summary>
    private async Task GetInvoiceStatusAsync()
    {
        if (this.PurchaseInvoiceSelectedRow is null)
            _services.DisplayMessage(Messages.SelectPurchaseInvoice);

        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseInvoice.GetInvoiceStatusAsync(PurchaseInvoiceSelectedRow.Id);

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            InvoiceStatus = result.Model;
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / GetInvoiceStatusAsync ", null, ex);
        }
    }
    /// <summary>
    /// Loads the selected invoice's detail lines into the detail grid, mapping each result through
    /// ToOutputModel.
    /// </summary>
    private async Task GetPurchaseDetailsById()
    {
        if (this.PurchaseInvoiceSelectedRow is null)
            _services.DisplayMessage(Messages.SelectPurchaseInvoice);

        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseInvoice.GetPurchaseDetailsById(PurchaseInvoiceSelectedRow.Id);

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            this.PurchaseInvoiceDetailGridRows.Replace(result.Model.ToOutputModel());
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / GetPurchaseDetailsById ", null, ex);
        }
    }
    /// <summary>
    /// Builds a filter from the search fields, always restricted to the PurchaseInvoice
    /// classification, and reuses InitialIndexAsync with that filter.
    /// </summary>
    public async Task SearchAsync()
    {
        var model = new FilterModel
        {
            TargetAccountName = SearchAccountName,
            Number = SearchNumber,
            SupplierInvoiceNumber = SearchSupplierInvoiceNumber,
            DateFrom = SearchDateFrom,
            DateTo = SearchDateTo,
            Classification = InvoiceClassification.PurchaseInvoice
        };

        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseInvoice.InitialIndexAsync(model);

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            // An empty result both shows a no-results message and clears the grid, so old rows do
            // not stay visible.
            if (result.Model.Count < 1)
            {
                _services.DisplayMessage(Messages.NoResultFound);
                this.PurchaseInvoiceGridRows.Clear();
                return;
            }

            PurchaseInvoiceGridRows.Replace(result.Model.ToGrid());
        }
        catch (Exception ex)
        {
            // The filter model is passed to the log so the failing search criteria are recorded.
            _services.LogError("InitialPurchaseViewModel / IndexViewModel / SearchAsync ", model, ex);
        }
    }
    /// <summary>
    /// Resets each filter to its starting value, then searches again, so the grid shows today's
    /// invoices with no name or number filter.
    /// </summary>
    public async Task ClearSearchAsync()
    {
        SearchAccountName = null;
        SearchNumber = 0;
        SearchSupplierInvoiceNumber = null;
        SearchDateFrom = DateTime.Now.Date;
        SearchDateTo = DateTime.Now.Date;
        await SearchAsync();
    }
    /// <summary>
    /// Resets the stage inputs after a successful change. Assigning a null row runs the selection
    /// setter, which sets IsEnabled to false and skips the detail loads.
    /// </summary>
    public async Task ClearAsync()
    {
        IdempotentId = Guid.NewGuid();
        PurchaseInvoiceSelectedRow = null;
        PolicyNumber = 0;
        ExpectedArravalDate = DateTime.Now;
        ExpectedExitDate = DateTime.Now;
        await Task.CompletedTask;
    }
    /// <summary>
    /// Seeds both the purchase total and the paid value from the selected row's TotelLiby. Only the
    /// selection setter calls it, after it has checked the row is not null.
    /// </summary>
    public async Task OnSelectedChange()
    {
        var TotelLiby = this.PurchaseInvoiceSelectedRow.TotelLiby;

        TotelPurchaseInvoice = TotelLiby;
        PaidValue = TotelLiby;

        await Task.CompletedTask;
    }
    /// <summary>
    /// Same assignments as OnSelectedChange; it runs on every change to TotelExchangeExpenses and
    /// reads the selected row.
    /// </summary>
    public async Task Recalculition()
    {
        var TotelLiby = this.PurchaseInvoiceSelectedRow.TotelLiby;

        TotelPurchaseInvoice = TotelLiby;
        PaidValue = TotelLiby;

        await Task.CompletedTask;
    }
    /// <summary>
    /// Adds one expense in local-currency terms. For example, a Value of 100 in a currency with
    /// rate 5 becomes a row worth 500 and adds 500 to TotelExchangeExpenses. Currency and expense
    /// type must be chosen first, and the validator must accept the row.
    /// </summary>
    public async Task AddExpenseToList()
    {
        if (ExpenseCurrencieSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectCurrencies);
            return;
        }

        if (ExpenseSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectExpense);
            return;
        }

        var outputModel = new PurchaseExpenseGridRow
        {
            Value = Value * ExpenseCurrencieSelectedRow.ExchangeRate,
            Expense = ExpenseSelectedRow,
        };



        if (!await _validation.IsCorrectAsync(outputModel))
        {
            _services.DisplayMessage(_validation.Response);
            return;
        }

        // At most one row per expense key: a matching key asks to replace, subtracts the old value
        // and adds the new one. For example, replacing 500 with 300 lowers the sum by 200.
        foreach (var item in PurchaseExpenseGridRows)
        {
            if (item.Expense.Key == outputModel.Expense.Key)
            {
                if (!_services.Confirm(Messages.ReplaceExpenseInList))
                    return;

                TotelExchangeExpenses -= item.Value;
                PurchaseExpenseGridRows.Remove(item);
                PurchaseExpenseGridRows.Add(outputModel);
                TotelExchangeExpenses += outputModel.Value;

                await ClearNewPurchaseExpenseAsync();
                // The return right after changing the collection ends the foreach, which would
                // otherwise fail on an ObservableCollection modified during enumeration.
                return;
            }
        }


        PurchaseExpenseGridRows.Add(outputModel);

        TotelExchangeExpenses += outputModel.Value;

        await ClearNewPurchaseExpenseAsync();
    }
    /// <summary>
    /// Removes the selected expense after confirmation and subtracts its value from the running
    /// sum, which in turn resets the totals through Recalculition.
    /// </summary>
    public async Task RemoveExpense()
    {
        if (PurchaseExpenseSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectExpense);
            return;
        }

        if (!_services.Confirm(Messages.RemoveExpenseList))
            return;


        TotelExchangeExpenses -= PurchaseExpenseSelectedRow.Value;

        PurchaseExpenseGridRows.Remove(PurchaseExpenseSelectedRow);

        await ClearNewPurchaseExpenseAsync();
    }
    /// <summary>
    /// Opens the report window with this view model as its data; nothing opens until an invoice is
    /// selected.
    /// </summary>
    public async Task PrintInvoice()
    {
        if (PurchaseInvoiceSelectedRow == null)
        {
            _services.DisplayMessage(Messages.SelectPurchaseInvoice);
            return;
        }
        new InitialPurchaseInvoiceReport(this).Show();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Empties the new-expense inputs so the next entry starts with no value, expense type or
    /// currency.
    /// </summary>
    public async Task ClearNewPurchaseExpenseAsync()
    {
        Value = 0;
        ExpenseSelectedRow = null;
        ExpenseCurrencieSelectedRow = null;
        await Task.CompletedTask;
    }
    /// <summary>
    /// Loads the full invoice with its details into PurchaseInvoice for the selected row's id;
    /// failures are logged with the selected row.
    /// </summary>
    public async Task GetPurchaseWithDetailsById()
    {
        if (this.PurchaseInvoiceSelectedRow is null)
            _services.DisplayMessage(Messages.SelectPurchaseInvoice);

        try
        {
            using var app = await _services.InitializeAsync();

            var result = await app.PurchaseInvoice.GetPurchaseWithDetailsById(PurchaseInvoiceSelectedRow.Id);

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }

            PurchaseInvoice = result.Model;
        }
        catch (Exception ex)
        {
            _services.LogError("InitialPurchaseViewModel / GetPurchaseWithDetailsById ", this.PurchaseInvoiceSelectedRow, ex);
        }

    }
    #region NavigationCommand
    /// <summary>
    /// Permission gates used as the commands' can-execute checks, evaluated against the shared
    /// current user.
    /// </summary>
    private bool CanView()
       => _currentUser.HasPermission(EnumPermission.ManagePurchaseInvoice);

    private bool CanCreate()
        => _currentUser.HasPermission(EnumPermission.CreatePurchaseInvoice);
    #endregion

}
