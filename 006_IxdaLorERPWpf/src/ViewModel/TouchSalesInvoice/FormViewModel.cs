/*
 * Runs a touch-screen sales invoice form: it holds the invoice header (payment type, customer,
 * marketer, inventory, date, note), the grid of detail rows and the running totals, and sends the
 * invoice to the sales invoice services. Items reach the grid by barcode, weighted barcode, name
 * search, debounced advanced search or a fast menu. Each path checks stock in the selected
 * inventory, merges into a row with the same item and unit or adds a new row, then recomputes row
 * totals, the invoice total, each row's share of the invoice reduction and the net value, in that
 * order. While the invoice is not certified, added rows are saved as a draft: the first save
 * creates it and stores its id, and later saves edit that id. Cash and payment-method saves go
 * through an idempotency id that is renewed when the form is cleared after a successful create.
 */
using MediatR;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel;
using OutputModel = IxdaLor.ERP.Core.Models.FastMenus.OutputModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;
using IxdaLor.ERP.Core.Models.ItemComponent;

namespace IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;

public class FormViewModel : NotifyPropertyChanged, IMultiPaymentSource
{
    /// <summary>
    /// Built once per window in the constructor; every server call opens a disposable app from it
    /// with InitializeAsync inside a using block and releases it before the view model's state is
    /// updated.
    /// </summary>
    readonly ERPServices _services;
    readonly IMediator _mediator;
    /// <summary>
    /// Gives the user id written into every input and edit model, and the permission check that
    /// gates the create, payment, remove and edit commands.
    /// </summary>
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    /// <summary>
    /// Payment account used by cash saves and as the second choice for drafts; when it is
    /// Guid.Empty a cash save shows NoApprovedTreasury and stops.
    /// </summary>
    readonly Guid _treasuryAccountId = ERPSettingProperty.TreasuryAccountId;
    /// <summary>
    /// The commission settings are copied into fields when the view model is built, so every model
    /// this instance sends carries the values read at that moment, not later setting changes.
    /// </summary>
    readonly decimal _directSellingCommission = ERPSettingProperty.DirectSellingCommission;
    readonly decimal _ordersCommission = ERPSettingProperty.OrdersCommission;
    readonly decimal _jumletAljumlaCommission = ERPSettingProperty.JumletAljumlaCommission;
    readonly decimal _jumlaCommission = ERPSettingProperty.JumlaCommission;
    readonly decimal _sectoralCommission = ERPSettingProperty.SectoralCommission;
    /// <summary>
    /// Filled by LoadAsync from the preload default payment method, or Guid.Empty when there is
    /// none; it is the first choice of payment account for drafts.
    /// </summary>
    Guid _defaultPaymentAccountId;

    /// <summary>
    /// The setters of TotalValue and PaidValue round these to four decimal places; TotalReduction
    /// is also made non-negative first.
    /// </summary>
    decimal _totalValue, _totalReduction, _paidValue;
    /// <summary>
    /// Each new advanced search cancels and disposes the previous source before making its own, so
    /// only the newest search can finish and fill ItemRows.
    /// </summary>
    CancellationTokenSource? _advancedSearchCancellationTokenSource;



    #region Bindings properties
    /// <summary>
    /// Starts as cash, and ClearAsync sets it back to cash after each certified invoice.
    /// </summary>
    PaymentType _selectedType = PaymentType.cash;
    DateTime _date = DateTime.Now;
    string _note;

    ObservableCollection<KeyValuePair> _paymentAccounts = new ObservableCollection<KeyValuePair>();
    ObservableCollection<KeyValuePair> _paymentMethodAccounts = new ObservableCollection<KeyValuePair>();

    ObservableCollection<CustomerAccountModel> _targetAccounts = new ObservableCollection<CustomerAccountModel>();
    CustomerAccountModel _selectedTargetAccount;

    ObservableCollection<CustomerAccountModel> _marketerAccounts = new ObservableCollection<CustomerAccountModel>();
    CustomerAccountModel _selectedMarketerAccount;
    bool _isMarketerVisible;

    ObservableCollection<SalesModel> _itemRows = new ObservableCollection<SalesModel>();
    ObservableCollection<InputDetailGridRow> _salesDetailRows = new ObservableCollection<InputDetailGridRow>();

    /// <summary>
    /// When true, a successful create or edit builds a SalesInvoiceReport from this view model
    /// while Number, PaymentAccountName and the rows are still filled.
    /// </summary>
    bool _isPrint = ERPSettingProperty.PrintSalesInvoices;
    string _searchTargetAccount, _searchMarketerAccount, _searchNameOrBarcode;
    SalesModel _selectedItem;
    bool _isListBoxVisible;
    InputDetailGridRow _selectedSalesDetail;

    decimal _invoiceReduction, _netValue;
    decimal _newQuantity, _newPrice, _newDiscount;
    bool _isPaidValueEnable;
    decimal _invoiceReductionPercentage;

    ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
    /// <summary>
    /// Only the barcode flag is initialised to true here; the name flag starts false, matching the
    /// ByBarcode default of the search mode.
    /// </summary>
    bool _cmbNameVisibility, _cmbBarcodeVisibility = true;
    string _itemBarcode;

    ObservableCollection<InvSalesModel> _inventories = new ObservableCollection<InvSalesModel>();
    InvSalesModel _selectedInventory;
    bool _canChangeInventory = true;
    decimal _piceAvailableQuantity;
    int _boxAvailableQuantity;
    bool _isInventorySelected;

    string _searchItemName;
    bool _canDisplayItems, _includeZeroQuantities, _includeSpace, _anyWord, _isSearching;
    public int itemsCount;

    /// <summary>
    /// Guid.Empty until a draft is created or the constructor receives an id; AutoDraftAsync uses
    /// it to choose between creating and editing a draft, and CreateAsync uses it to certify an
    /// existing draft instead of creating a new invoice.
    /// </summary>
    public Guid _salesInvoceId = Guid.Empty;
    /// <summary>
    /// Text of the numeric keypad; KeyBoardHandel appends input to it and a measure unit change
    /// resets it to "0".
    /// </summary>
    string _strNewQuentity = "0";
    /// <summary>
    /// Completion source of the newest advanced search; when a newer search starts, the older one
    /// is completed with false so anyone waiting is released.
    /// </summary>
    TaskCompletionSource<bool>? _currentSearchCompletion;
    /// <summary>
    /// Available piece quantity of the item being added, fetched before add; zero sends the add to
    /// the group replacement offer.
    /// </summary>
    decimal _searchItemAvailableQuantity;
    /// <summary>
    /// Available piece quantity of the selected row's item; quantity and measure unit changes check
    /// against this after subtracting what other rows of the same item hold.
    /// </summary>
    decimal _selectedInvDetailAvailableQuantity;
    /// <summary>
    /// Set from the server response after a certified create or an edit, for the printed report.
    /// </summary>
    public string PaymentAccountName { get; set; }

    bool _isEditProcess;
    /// <summary>
    /// When true, cash and payment-method saves go to EditAsync instead of CreateAsync;
    /// VisibilityEditProcess is its negation and is notified with it.
    /// </summary>
    public bool IsEditProcess
    {
        get => _isEditProcess;
        set
        {
            _isEditProcess = value; OnPropertyChange(nameof(IsEditProcess));
            OnPropertyChange(nameof(VisibilityEditProcess));
        }
    }
    public bool VisibilityEditProcess => !IsEditProcess;
    /// <summary>
    /// Any row here switches IsMultiPaymentMode on, and then every create, draft and edit model
    /// carries these rows as its Payments list.
    /// </summary>
    public ObservableCollection<MultiPaymentRow> MultiPayments { get; } = new ObservableCollection<MultiPaymentRow>();

    bool _certified;
    /// <summary>
    /// Draft state: AutoDraftAsync does nothing while this is true. CreateAsync sets it true after
    /// a certified save and false again after clearing; IsDraft is notified together.
    /// </summary>
    public bool Certified { get => _certified; set { _certified = value; OnPropertyChange(nameof(Certified)); OnPropertyChange(nameof(IsDraft)); } }
    public bool IsDraft => !Certified;
    /// <summary>
    /// The invoice loaded by GetSalesInvoiceAsync, null for a new form; EditAsync takes the invoice
    /// id from it.
    /// </summary>
    ExtendOutputModel? _invoice = null;

    bool _canExcute = true;

    ObservableCollection<OutputModel> _fastMenus = new ObservableCollection<OutputModel>();
    ObservableCollection<SalesModel> _fastMenuItems = new ObservableCollection<SalesModel>();
    #endregion


    #region Events
    /// <summary>
    /// Each event starts with an empty delegate, so the On... helpers below can raise it without
    /// checking for subscribers.
    /// </summary>
    public event Action PaymentMethodLoaded = delegate { };
    public event Action RemoveSalesDetailRowComplete = delegate { };
    public event Action CreateInvoiceComplete = delegate { };
    public event Action SelectAndFoucsItemCmb = delegate { };
    public event Action FastMenuLoaded = delegate { };
    public event Action FastMenuItemsLoaded = delegate { };
    public event Action FastMenuItemsAdded = delegate { };
    /// <summary>
    /// Raised with null arguments whenever a non-null row becomes the selected detail row.
    /// </summary>
    public event EventHandler OnItemAdded = delegate { };
    public event EventHandler OnSearchSelectedItemChange = delegate { };
    /// <summary>
    /// Raised with the matching items as key/value pairs when a barcode matches several items and
    /// none has exactly the searched name.
    /// </summary>
    public event EventHandler<ObservableCollection<KeyValuePair>> OpenItemsSameBarcodeView = delegate { };
    /// <summary>
    /// Raised by EditAsync after the server accepts the edit and the message is shown.
    /// </summary>
    public event EventHandler OnEditeInvoiceSucceded = delegate { };




    /// <summary>
    /// These raisers are virtual, so a subclass can add work before or after the event is raised.
    /// </summary>
    protected virtual void OnPaymentMethodLoaded() => PaymentMethodLoaded();
    protected virtual void OnRemoveSalesDetailRowComplete() => RemoveSalesDetailRowComplete();
    protected virtual void OnCreateInvoiceComplete() => CreateInvoiceComplete();
    protected virtual void OnSelectAndFoucsItemCmb() => SelectAndFoucsItemCmb();
    protected virtual void OnFastMenuLoaded() => FastMenuLoaded();
    protected virtual void OnFastMenuItemsLoaded() => FastMenuItemsLoaded();
    protected virtual void OnFastMenuItemsAdded() => FastMenuItemsAdded();
    #endregion


    #region Commands
    /// <summary>
    /// Create, payment, remove and edit commands are enabled only while the current user has
    /// SalesInvoiceCreatePermission; the navigation and keypad commands have no guard.
    /// </summary>
    public RelayCommand RemoveSalesDetailRowCommand { get; }
    public RelayCommand CashCommand { get; }
    public RelayCommand<string> KeyBoardCommand { get; }
    public RelayCommand<Guid> PaymentMethodCommand { get; }
    public RelayCommand<bool> ChangeSelectedSalesDetailCommand { get; }
    public RelayCommand<decimal> ChangeSelectedSalesDetailQuantityCommand { get; }
    public RelayCommand ChangeInvoicePaymentTypeCommand { get; }
    public RelayCommand<SalesModel> AddFastMenuItemToInvoiceCommand { get; }
    public RelayCommand<Guid> EditCommand { get; }
    
    /// <summary>
    /// Each Safe... wrapper captures this value when the command starts and passes it along; the
    /// inner method returns without saving if the value changed. ClearAsync renews it after a
    /// successful create, so a second save started before the first finished and carrying the old
    /// id does nothing.
    /// </summary>
    public Guid IdempotentId { get; private set; }


    /// <summary>
    /// Sum of the values entered in the multi-payment rows.
    /// </summary>
    public decimal MultiPaymentsSum => MultiPayments.Sum(p => p.Value);

    /// <summary>
    /// Part of PaidValue not yet assigned to a payment row: PaidValue 100 with rows of 60 and 25
    /// leaves 15; it goes negative when the rows exceed PaidValue.
    /// </summary>
    public decimal MultiPaymentsRemaining => PaidValue - MultiPaymentsSum;

    public bool IsMultiPaymentMode => MultiPayments.Count > 0;

    #endregion


    #region Properties
    public bool IsPrint
    {
        get => _isPrint;
        set { _isPrint = value; OnPropertyChange(nameof(IsPrint)); }
    }
    /// <summary>
    /// Toggling this option reruns the advanced search when search text is present, otherwise it
    /// empties the result list and hides it.
    /// </summary>
    public bool IncludeZeroQuantities
    {
        get => _includeZeroQuantities;
        set
        {
            _includeZeroQuantities = value;
            OnPropertyChange(nameof(IncludeZeroQuantities));

            if (!string.IsNullOrWhiteSpace(SearchItemName))
                _ = AdvancedSearchItemAsync();
            else
            {
                ItemRows.Clear();
                CanDisplayItems = false;
            }
        }
    }

    /// <summary>
    /// Same rule as IncludeZeroQuantities: rerun the debounced advanced search when there is search
    /// text, else clear the results.
    /// </summary>
    public bool IncludeSpace
    {
        get => _includeSpace;
        set
        {
            _includeSpace = value;
            OnPropertyChange(nameof(IncludeSpace));
            if (!string.IsNullOrWhiteSpace(SearchItemName))
                _ = AdvancedSearchItemAsync();
            else
            {
                ItemRows.Clear();
                CanDisplayItems = false;
            }
        }
    }

    /// <summary>
    /// Same rule as the other search options; the three flags are passed together to
    /// AdvancedSearchItemMAsync.
    /// </summary>
    public bool AnyWord
    {
        get => _anyWord;
        set
        {
            _anyWord = value;
            OnPropertyChange(nameof(AnyWord));
            if (!string.IsNullOrWhiteSpace(SearchItemName))
                _ = AdvancedSearchItemAsync();
            else
            {
                ItemRows.Clear();
                CanDisplayItems = false;
            }
        }
    }
    /// <summary>
    /// The setter takes its value from ItemRows.Count, whatever is assigned, so callers assign it
    /// after ItemRows has been filled or cleared.
    /// </summary>
    public int ItemsCount
    {
        get => itemsCount;
        set
        {
            itemsCount = ItemRows.Count;
            OnPropertyChange(nameof(ItemsCount));
        }
    }

    /// <summary>
    /// Invoice number returned by the server for a certified or draft save; reset to 0 after a
    /// certified invoice is cleared.
    /// </summary>
    public int Number { get; set; }
    /// <summary>
    /// Switching payment type resets the paid amount: Delayed unlocks the paid box and sets
    /// PaidValue to 0, cash locks it and sets PaidValue to NetValue, so Return is 0 in cash mode.
    /// </summary>
    public PaymentType SelectedType
    {
        get => _selectedType;
        set
        {
            _selectedType = value;
            OnPropertyChange(nameof(SelectedType));
            OnPropertyChange(nameof(CheckedCustomer));

            if (SelectedType == PaymentType.Delayed)
            {
                IsPaidValueEnable = true;
                PaidValue = 0;
            }
            else
            {
                IsPaidValueEnable = false;
                PaidValue = NetValue;
            }
        }
    }

    /// <summary>
    /// Display text of the payment type; ChangeInvoicePaymentType notifies it because setting
    /// SelectedType does not.
    /// </summary>
    public string InvoicePaymenType => SelectedType.DisplayName();

    /// <summary>
    /// The "designated account" box: checked means the sale goes on the customer's account
    /// (deferred), unchecked means cash.
    /// </summary>
    public bool CheckedCustomer
    {
        get => SelectedType == PaymentType.Delayed;
        set => SelectedType = value ? PaymentType.Delayed : PaymentType.cash;
    }

    public decimal TotalValue
    {
        get => _totalValue;
        set
        {
            _totalValue = decimal.Round(value, 4);
            OnPropertyChange(nameof(TotalValue));
        }
    }

    /// <summary>
    /// Stored as an absolute value rounded to four places, so an input of -2.34567 becomes 2.3457.
    /// </summary>
    public decimal TotalReduction
    {
        get => _totalReduction;
        set
        {
            _totalReduction = decimal.Round(Math.Abs(value), 4);
            OnPropertyChange(nameof(TotalReduction));
        }
    }
    /// <summary>
    /// Setting NetValue resets PaidValue to it, except in Delayed mode, where the entered
    /// PaidValue is kept.
    /// </summary>
    public decimal NetValue
    {
        get => _netValue;
        set
        {
            // Rounded before PaidValue copies it, so in cash mode PaidValue equals NetValue
            // exactly and Return is 0.
            _netValue = decimal.Round(value, 4);
            OnPropertyChange(nameof(NetValue));
            if (SelectedType != PaymentType.Delayed)
                PaidValue = NetValue;
            else
                OnPropertyChange(nameof(Return));
        }
    }
    /// <summary>
    /// Every change also notifies Return, which is computed from NetValue and PaidValue.
    /// </summary>
    public decimal PaidValue
    {
        get => _paidValue;
        set
        {
            _paidValue = decimal.Round(value, 4);
            OnPropertyChange(nameof(PaidValue));
            OnPropertyChange(nameof(Return));
        }
    }

    /// <summary>
    /// What is left of the net value after the paid value. Setting NetValue either sets PaidValue
    /// or, in Delayed mode, notifies Return itself.
    /// </summary>
    public decimal Return => NetValue - PaidValue;

    /// <summary>
    /// The currency name of the invoice being edited, shown beside Return; empty for a new
    /// invoice.
    /// </summary>
    public string? ReturnCurrencyToString => _invoice?.CurrencyName;

    public bool IsPaidValueEnable
    {
        get => _isPaidValueEnable;
        set
        {
            _isPaidValueEnable = value;
            OnPropertyChange(nameof(IsPaidValueEnable));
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

    /// <summary>
    /// Assigning here only stores and notifies; it changes neither InvoiceReduction nor any row.
    /// The InvoiceReduction setter keeps this value in step by writing the backing field directly.
    /// </summary>
    public decimal InvoiceReductionPercentage
    {
        get => _invoiceReductionPercentage;
        set
        {
            _invoiceReductionPercentage = value;
            OnPropertyChange(nameof(InvoiceReductionPercentage));
        }
    }

    public decimal InvoiceReduction
    {
        get => _invoiceReduction;
        set
        {
            // An invoice reduction is accepted only while the invoice has a total; with TotalValue
            // 0 it is forced to 0.
            _invoiceReduction = TotalValue != 0 ? decimal.Round(Math.Abs(value), 4) : 0.0m;
            OnPropertyChange(nameof(InvoiceReduction));

            // The percentage follows from the amount: TotalValue 200 and a reduction of 15 give 15
            // / 200 * 100 = 7.5.
            _invoiceReductionPercentage = TotalValue != 0 ? _invoiceReduction / TotalValue * 100 : 0.0m;
            OnPropertyChange(nameof(InvoiceReductionPercentage));

            // Spreads the new amount over the rows, then recomputes TotalReduction and NetValue,
            // which in cash mode also resets PaidValue.
            OnInvoiceReductionChange();
        }
    }

    public ObservableCollection<KeyValuePair> PaymentAccounts
    {
        get => _paymentAccounts;
        set
        {
            _paymentAccounts = value;
            OnPropertyChange(nameof(PaymentAccounts));
        }
    }
    public ObservableCollection<KeyValuePair> PaymentMethodAccounts
    {
        get => _paymentMethodAccounts;
        set
        {
            _paymentMethodAccounts = value;
            OnPropertyChange(nameof(PaymentMethodAccounts));
        }
    }

    public ObservableCollection<CustomerAccountModel> TargetAccounts
    {
        get => _targetAccounts;
        set
        {
            _targetAccounts = value;
            OnPropertyChange(nameof(TargetAccounts));
        }
    }

    /// <summary>
    /// Setting null only stores and notifies; the marketer fields keep their state.
    /// </summary>
    public CustomerAccountModel SelectedTargetAccount
    {
        get => _selectedTargetAccount;
        set
        {
            _selectedTargetAccount = value;
            OnPropertyChange(nameof(SelectedTargetAccount));
            if (SelectedTargetAccount != null)
            {
                // Marketer and Target accounts show the marketer picker; any other account type
                // hides it and empties the marketer list, though SelectedMarketerAccount keeps its
                // value.
                if (SelectedTargetAccount.Type == AccountType.Marketer || SelectedTargetAccount.Type == AccountType.Target)
                    IsMarketerVisible = true;
                else
                {
                    IsMarketerVisible = false;
                    MarketerAccounts.Clear();
                }
            }
        }
    }

    public ObservableCollection<CustomerAccountModel> MarketerAccounts
    {
        get => _marketerAccounts;
        set
        {
            _marketerAccounts = value;
            OnPropertyChange(nameof(MarketerAccounts));
        }
    }
    public CustomerAccountModel SelectedMarketerAccount
    {
        get => _selectedMarketerAccount;
        set
        {
            _selectedMarketerAccount = value;
            OnPropertyChange(nameof(SelectedMarketerAccount));
        }
    }
    public bool IsMarketerVisible
    {
        get => _isMarketerVisible;
        set
        {
            _isMarketerVisible = value;
            OnPropertyChange(nameof(IsMarketerVisible));
        }
    }
    public ObservableCollection<InvSalesModel> Inventories
    {
        get => _inventories;
        set
        {
            _inventories = value;
            OnPropertyChange(nameof(Inventories));
        }
    }
    /// <summary>
    /// A non-null inventory marks IsInventorySelected and raises SelectAndFoucsItemCmb; null clears
    /// the flag.
    /// </summary>
    public InvSalesModel SelectedInventory
    {
        get => _selectedInventory;
        set
        {
            _selectedInventory = value;
            OnPropertyChange(nameof(SelectedInventory));
            if (SelectedInventory != null)
            {
                IsInventorySelected = true;
                OnSelectAndFoucsItemCmb();
            }
            else
                IsInventorySelected = false;
        }
    }

    /// <summary>
    /// CheckCanChangeInventory sets this false once the grid has any row and true when it is empty,
    /// so stock checks always refer to one inventory.
    /// </summary>
    public bool CanChangeInventory
    {
        get => _canChangeInventory;
        set
        {
            _canChangeInventory = value;
            OnPropertyChange(nameof(CanChangeInventory));
        }
    }

    public decimal PiceAvailableQuantity
    {
        get => _piceAvailableQuantity;
        set
        {
            _piceAvailableQuantity = value;
            OnPropertyChange(nameof(PiceAvailableQuantity));
        }
    }

    public int BoxAvailableQuantity
    {
        get => _boxAvailableQuantity;
        set
        {
            _boxAvailableQuantity = value;
            OnPropertyChange(nameof(BoxAvailableQuantity));
        }
    }

    public ObservableCollection<InputDetailGridRow> SalesDetailRows
    {
        get => _salesDetailRows;
        set
        {
            _salesDetailRows = value;
            OnPropertyChange(nameof(SalesDetailRows));
        }
    }

    /// <summary>
    /// Selecting a row copies its quantity, price and reduction into the editors, raises
    /// OnItemAdded and starts, without awaiting, the fetch of that item's stock; selecting null
    /// clears the cached stock figures.
    /// </summary>
    public InputDetailGridRow SelectedSalesDetail
    {
        get => _selectedSalesDetail;
        set
        {
            _selectedSalesDetail = value;
            OnPropertyChange(nameof(SelectedSalesDetail));
            // Both are computed from the selected row, so they must be notified whenever it
            // changes.
            OnPropertyChange(nameof(IsDecimalQuantityEnabled));
            OnPropertyChange(nameof(ChangeMeasureUniteBtnEnabled));

            if (SelectedSalesDetail != null)
            {
                NewQuantity = SelectedSalesDetail.Quantity;
                NewPrice = SelectedSalesDetail.Price;
                NewReduction = SelectedSalesDetail.Reduction;

                OnItemAdded?.Invoke(this, null!);
                // The stock fetch is not awaited, so PiceAvailableQuantity, BoxAvailableQuantity
                // and the check value for quantity changes arrive after the setter returns.
                _ = OnSelectedSalesDetailChange();
            }
            else
                _ = ClearItemQuantity();
        }
    }
    public ObservableCollection<SalesModel> ItemRows
    {
        get => _itemRows;
        set
        {
            _itemRows = value;
            OnPropertyChange(nameof(ItemRows));
        }
    }

    public SalesModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChange(nameof(SelectedItem));
        }
    }

    public bool IsListBoxVisible
    {
        get => _isListBoxVisible;
        set
        {
            _isListBoxVisible = value;
            OnPropertyChange(nameof(IsListBoxVisible));
        }
    }

    public bool IsInventorySelected
    {
        get => _isInventorySelected;
        set
        {
            _isInventorySelected = value;
            OnPropertyChange(nameof(IsInventorySelected));
        }
    }

    public bool CanDisplayItems
    {
        get => _canDisplayItems;
        set { _canDisplayItems = value; OnPropertyChange(nameof(CanDisplayItems)); }
    }

    public bool IsSearching
    {
        get { return _isSearching; }
        set { _isSearching = value; OnPropertyChange(nameof(IsSearching)); }
    }

    /// <summary>
    /// Non-blank text starts a server search that replaces TargetAccounts in place; blank text
    /// leaves the current list as it is.
    /// </summary>
    public string SearchTargetAccount
    {
        get => _searchTargetAccount;
        set
        {
            _searchTargetAccount = value;
            OnPropertyChange(nameof(SearchTargetAccount));
            if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
            {
                _ = OnSearchTargetAccountChange();
            }
        }
    }

    public string SearchMarketerAccount
    {
        get => _searchMarketerAccount;
        set
        {
            _searchMarketerAccount = value;
            OnPropertyChange(nameof(SearchMarketerAccount));
            if (!string.IsNullOrWhiteSpace(SearchMarketerAccount))
            {
                _ = OnSearchMarketerAccountChange();
            }
        }
    }

    /// <summary>
    /// Non-blank text starts the debounced advanced search; blank text empties the results and
    /// hides them at once.
    /// </summary>
    public string SearchItemName
    {
        get => _searchItemName;
        set
        {
            _searchItemName = value;
            OnPropertyChange(nameof(SearchItemName));

            if (!string.IsNullOrWhiteSpace(SearchItemName))
                _ = AdvancedSearchItemAsync();
            else
            {
                ItemRows.Clear();
                CanDisplayItems = false;
            }
        }
    }

    /// <summary>
    /// Searches only when the text is non-blank and differs from the selected item's name, so
    /// showing the chosen item's name does not trigger another search.
    /// </summary>
    public string SearchNameOrBarcode
    {
        get => _searchNameOrBarcode;
        set
        {
            _searchNameOrBarcode = value;
            OnPropertyChange(nameof(SearchNameOrBarcode));
            // Blank text clears the list and hides the list box; ClearItemRowsAsync relies on this
            // when it empties the text.
            if (!string.IsNullOrWhiteSpace(SearchNameOrBarcode) && SearchNameOrBarcode != SelectedItem?.Item.Value)
            {
                _ = OnSearchNameOrBarcodeChange();
            }
            else if (string.IsNullOrWhiteSpace(SearchNameOrBarcode))
            {
                ItemRows.Clear();
                IsListBoxVisible = false;
            }
        }
    }

    public string ItemBarcode
    {
        get => _itemBarcode;
        set
        {
            _itemBarcode = value;
            OnPropertyChange(nameof(ItemBarcode));
        }
    }

    /// <summary>
    /// Both branches swap which input is visible and raise CreateInvoiceComplete.
    /// </summary>
    public ProductSearch SelectedProductSearch
    {
        get => _selectedProductSearch;
        set
        {
            _selectedProductSearch = value;
            if (SelectedProductSearch == ProductSearch.ByBarcode)
            {
                CmbBarcodeVisibility = true;
                CmbNameVisibility = false;
                OnCreateInvoiceComplete();
            }
            else
            {
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
                OnCreateInvoiceComplete();
            }
        }
    }

    public bool CmbBarcodeVisibility
    {
        get => _cmbBarcodeVisibility;
        set
        {
            _cmbBarcodeVisibility = value;
            OnPropertyChange(nameof(CmbBarcodeVisibility));
        }
    }

    public bool CmbNameVisibility
    {
        get => _cmbNameVisibility;
        set
        {
            _cmbNameVisibility = value;
            OnPropertyChange(nameof(CmbNameVisibility));
        }
    }

    public string StrNewQuentity
    {
        get => _strNewQuentity;
        set
        {
            _strNewQuentity = value;
            OnPropertyChange(nameof(StrNewQuentity));
        }
    }

    /// <summary>
    /// Editor value only; the row changes when OnNewQuantityChange applies it after the stock
    /// check.
    /// </summary>
    public decimal NewQuantity
    {
        get => _newQuantity;
        set
        {
            _newQuantity = value;
            OnPropertyChange(nameof(NewQuantity));
        }
    }

    /// <summary>
    /// Stored as an absolute value, so an entry of -5 is kept as 5.
    /// </summary>
    public decimal NewPrice
    {
        get => _newPrice;
        set
        {
            _newPrice = Math.Abs(value);
            OnPropertyChange(nameof(NewPrice));
        }
    }

    /// <summary>
    /// Stored as entered; OnNewReductionChange rejects negative values before applying it to the
    /// row.
    /// </summary>
    public decimal NewReduction
    {
        get => _newDiscount;
        set
        {
            _newDiscount = value;
            OnPropertyChange(nameof(NewReduction));
        }
    }

    /// <summary>
    /// The getter reads the active session setting each time; the setter ignores its value and only
    /// notifies so the binding reads the setting again.
    /// </summary>
    public bool IsWindowEnable { get => ERPSettingProperty.ActiveSessionId != Guid.Empty; set => OnPropertyChange(nameof(IsWindowEnable)); }
    public bool CanExcute { get => _canExcute; set { _canExcute = value; OnPropertyChange(nameof(CanExcute)); } }
    /// <summary>
    /// Decimal quantities are allowed only when the row's current unit holds exactly one piece;
    /// First requires that unit to be in the row's own MeasureUnites list.
    /// </summary>
    public bool IsDecimalQuantityEnabled => SelectedSalesDetail is not null
        && SelectedSalesDetail.MeasureUnites.First(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).PiceQuantity == 1;
    /// <summary>
    /// The change-package button acts only on a line whose item has more than one unit.
    /// </summary>
    public bool ChangeMeasureUniteBtnEnabled => SelectedSalesDetail?.MeasureUnites?.Count() > 1;

    /// <summary>
    /// A non-null collection raises FastMenuLoaded before the property change is notified.
    /// </summary>
    public ObservableCollection<OutputModel> FastMenus
    {
        get { return _fastMenus; }
        set
        {
            _fastMenus = value;
            if (FastMenus != null)
            {
                OnFastMenuLoaded();
            }
            OnPropertyChange(nameof(FastMenus));
        }
    }

    public ObservableCollection<SalesModel> FastMenuItems
    {
        get { return _fastMenuItems; }
        set
        {
            _fastMenuItems = value;
            if (FastMenuItems != null)
            {
                OnFastMenuItemsLoaded();
            }
            OnPropertyChange(nameof(FastMenuItems));
        }
    }

    /// <summary>
    /// Both flags compare the stored fast menu display setting with the enum value, so at most one
    /// of them is true.
    /// </summary>
    public bool IsFastMenuBuiltIn => ERPSettingProperty.SelectedFastMenuType == (int)FastMenuDisplayType.BuiltIn;
    public bool IsFastMenuSeparate => ERPSettingProperty.SelectedFastMenuType == (int)FastMenuDisplayType.Separate;



    /// <summary>
    /// Edit models of rows taken out of the grid, sent as RemovedDetails with draft edits and
    /// edits. Loading an invoice and ClearAsync empty it, and the group replacement takes the last
    /// matching entry back out when it restores a row.
    /// </summary>
    readonly ICollection<Core.Models.SalesInvoiceDetail.EditModel> _removedInvoiceDetails = new List<Core.Models.SalesInvoiceDetail.EditModel>();
    #endregion


    #region Constructors
    /// <summary>
    /// Constructor for a new invoice: _salesInvoceId stays Guid.Empty, so the first added row
    /// creates a draft.
    /// </summary>
    public FormViewModel(IWindow window, IMediator mediator)
    {
        _services = new ERPServices(window);
        _mediator = mediator;
        RemoveSalesDetailRowCommand = new RelayCommand(RemoveSalesDetailRowAsync, CanCreate);
        CashCommand = new RelayCommand(SafeCreateWithCashAsync, CanCreate);
        PaymentMethodCommand = new RelayCommand<Guid>(SafeCreateWithPaymentMethodAsync, CanCreate);
        ChangeInvoicePaymentTypeCommand = new RelayCommand(ChangeInvoicePaymentType, () => true);
        ChangeSelectedSalesDetailCommand = new RelayCommand<bool>(ChangeSelectedSalesDetailAsync);
        ChangeSelectedSalesDetailQuantityCommand = new RelayCommand<decimal>(ChangeSelectedSalesDetailQuantityAsync);
        KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel);
        AddFastMenuItemToInvoiceCommand = new RelayCommand<SalesModel>(AddFastMenuItemToInvoice);
        EditCommand = new RelayCommand<Guid>(SafeEditAsync, CanCreate);
        // The first idempotency id of this form; CreateAsync renews it through ClearAsync after
        // each successful create.
        IdempotentId = Guid.NewGuid();
    }

    /// <summary>
    /// Constructor for an existing invoice: it does the same wiring and keeps the id, so
    /// AutoDraftAsync edits that invoice and, while Certified is false, CreateAsync certifies it
    /// instead of creating a new one.
    /// </summary>
    public FormViewModel(Guid salesInvoceId, IWindow window, IMediator mediator)
    {
        _services = new ERPServices(window);
        _mediator = mediator;
        RemoveSalesDetailRowCommand = new RelayCommand(RemoveSalesDetailRowAsync, CanCreate);
        CashCommand = new RelayCommand(SafeCreateWithCashAsync, CanCreate);
        PaymentMethodCommand = new RelayCommand<Guid>(SafeCreateWithPaymentMethodAsync, CanCreate);
        ChangeInvoicePaymentTypeCommand = new RelayCommand(ChangeInvoicePaymentType, () => true);
        ChangeSelectedSalesDetailCommand = new RelayCommand<bool>(ChangeSelectedSalesDetailAsync);
        ChangeSelectedSalesDetailQuantityCommand = new RelayCommand<decimal>(ChangeSelectedSalesDetailQuantityAsync);
        KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel);
        AddFastMenuItemToInvoiceCommand = new RelayCommand<SalesModel>(AddFastMenuItemToInvoice);
        EditCommand = new RelayCommand<Guid>(SafeEditAsync, CanCreate);
        _salesInvoceId = salesInvoceId;
        IdempotentId = Guid.NewGuid();
    }
    #endregion


    #region Methodes

    #region Get Methodes
    /// <summary>
    /// Initialize data
    /// </summary>
    public async Task LoadAsync()
    {
        // Without an open session nothing is loaded and the form keeps its empty collections.
        if (!_services.IsSessionOpen())
            return;

        try
        {
            Response<PreLoadModel> response;
            // The app is disposed as soon as the call returns; the view model is updated only
            // after that.
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.LoadAsync();

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            // The customer list starts with only the cash customer; selecting it runs the marketer
            // visibility rule of SelectedTargetAccount.
            TargetAccounts = new ObservableCollection<CustomerAccountModel>() { response.Model.CashCustomer };
            SelectedTargetAccount = TargetAccounts.FirstOrDefault();
            _defaultPaymentAccountId = response.Model.DefaultPaymentMethod?.Key ?? Guid.Empty;
            Inventories = new ObservableCollection<InvSalesModel>(response.Model.Inventories);
            // The inventory flagged as default is chosen; with none flagged SelectedInventory is
            // null and IsInventorySelected stays false.
            SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();
            // Assigning a new collection raises FastMenuLoaded through the FastMenus setter.
            FastMenus = new ObservableCollection<OutputModel>(response.Model.FastMenus);

            // On a fresh form there are no rows, so this selects null and clears the cached stock
            // figures.
            SelectedSalesDetail = SalesDetailRows.LastOrDefault(); // set default
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / LoadAsync", null, e);
        }
    }

    /// <summary>
    /// Loads the preload data and the stored invoice in one app scope, then copies the invoice into
    /// the form. Both responses are checked before any field changes, so an invalid one leaves the
    /// form as it was.
    /// </summary>
    public async Task GetSalesInvoiceAsync()
    {
        try
        {
            Response<PreLoadModel> response;
            Response<ExtendOutputModel> salesInvoiceResponse;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.LoadAsync();
                salesInvoiceResponse = await app.SalesInvoices.GetSalesInvoiceAsync(_salesInvoceId);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            if (!salesInvoiceResponse.IsValid)
            {
                _services.DisplayMessage(salesInvoiceResponse);
                return;
            }

            _invoice = salesInvoiceResponse.Model;
            OnPropertyChange(nameof(ReturnCurrencyToString));
            var invoice = salesInvoiceResponse.Model;
            // Certified is set before any rows are touched, so a certified invoice never triggers
            // a draft save while loading.
            Certified = invoice.IsCertified;
            Inventories = new ObservableCollection<InvSalesModel>(response.Model.Inventories);
            SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();

            // SelectedType is set before the totals because its setter resets PaidValue; assigning
            // PaidValue last restores the stored paid amount.
            SelectedType = invoice.SelectedType;
            Date = invoice.Date;
            Note = invoice.Note;

            TargetAccounts = new ObservableCollection<CustomerAccountModel>() { invoice.SelectedTargetAccount };
            SelectedTargetAccount = TargetAccounts.FirstOrDefault();
            if (invoice.SelectedMarketerAccount is not null)
            {
                MarketerAccounts = new ObservableCollection<CustomerAccountModel>() { invoice.SelectedMarketerAccount };
                SelectedMarketerAccount = MarketerAccounts.FirstOrDefault();
            }

            TotalValue = invoice.TotalValue;
            TotalReduction = invoice.TotalReduction;
            NetValue = invoice.NetValue;
            PaidValue = invoice.PaidValue;

            // Each row gets a fresh KeyValuePair for its unit, so later unit changes on a row do
            // not touch the loaded model's unit object.
            SalesDetailRows = new ObservableCollection<InputDetailGridRow>(invoice.InvoiceDetails.Select
                (sd => new InputDetailGridRow
                {
                    Id = sd.Id,
                    Item = sd.Item,
                    MeasureUnites = sd.MeasureUnites,
                    MeasureUnit = new Core.Shared.KeyValuePair()
                    {
                        Key = sd.MeasureUnit.Key,
                        Value = sd.MeasureUnit.Value
                    },
                    Quantity = sd.Quantity,
                    Price = sd.Price,
                    TotalPrice = sd.TotalPrice,
                    Reduction = sd.Reduction,
                    InvoicePercentageReduction = sd.InvoicePercentageReduction,
                    NetValue = sd.NetValue,
                }).ToList());

            // Selecting the last row fetches its item's stock and fills the editors.
            SelectedSalesDetail = SalesDetailRows.LastOrDefault(); // set default

            // The stored TotalReduction includes the row reductions, so the invoice-level part is
            // the difference: total 20 with row reductions 5 and 3 gives 12. The InvoiceReduction
            // setter then spreads it over the rows and recomputes TotalReduction and NetValue from
            // them.
            var detailsReduction = SalesDetailRows.Sum(sd => sd.Reduction);
            InvoiceReduction = TotalReduction - detailsReduction;

            // The load itself removed nothing, so the removal list starts empty for this invoice.
            ClearEditeLists();
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetSalesInvoiceAsync ", null, e);
        }
    }

    #endregion

    #region Save Methodes
    /// <summary>
    /// The id is captured at click time, before SafeExcuteAsync runs the save, so a click made
    /// before a finished create cleared the form carries the old id.
    /// </summary>
    private async Task SafeCreateWithCashAsync()
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync<Guid>(CreateWithCashAsync, id);
    }

    /// <summary>
    /// Create new SalesInvoice
    /// </summary>
    private async Task CreateWithCashAsync(Guid idempotentId)
    {
        // A stale id means the form was already saved and cleared since this click, so nothing is
        // saved again.
        if (idempotentId != IdempotentId)
            return;

        if (_treasuryAccountId != Guid.Empty)
        {
            // Disabled here because CreateAsync validates before it disables anything; the finally
            // blocks of CreateAsync and EditAsync turn it back on.
            CanExcute = false;

            // In edit mode, EditAsync runs with the treasury account. Otherwise CreateAsync runs
            // with it.
            if (IsEditProcess)
                await EditAsync(idempotentId, _treasuryAccountId);
            else
                await CreateAsync(_treasuryAccountId);
        }
        else
            _services.DisplayMessage(Messages.NoApprovedTreasury);
    }

    /// <summary>
    /// In edit mode the chosen payment method goes to EditAsync; otherwise it creates the invoice
    /// with that method as payment account.
    /// </summary>
    private async Task SafeCreateWithPaymentMethodAsync(Guid paymentMethodId)
    {
        var id = IdempotentId;

        if (IsEditProcess)
        {
            await _services.SafeExcuteAsync<Guid>(EditAsync, id, paymentMethodId);
        }
        else
        {
            await _services.SafeExcuteAsync<Guid>(CreateWithPaymentMethodAsync, id, paymentMethodId);
        }
    }

    /// <summary>
    /// Create new SalesInvoice
    /// </summary>
    private async Task CreateWithPaymentMethodAsync(Guid idempotentId, Guid paymentMethodId)
    {
        if (idempotentId != IdempotentId)
            return;

        CanExcute = false;
        await CreateAsync(paymentMethodId);
        // These events are raised after CreateAsync returns, whether it saved, failed validation
        // or logged an error.
        OnCreateInvoiceComplete();
        OnRemoveSalesDetailRowComplete();
    }

    /// <summary>
    /// Validates the form, builds the input model and either certifies the current draft or creates
    /// a new invoice; on success it may print, clears the form for the next invoice and shows the
    /// server message.
    /// </summary>
    async Task CreateAsync(Guid paymentAccountId)
    {
        var model = new InputModel();
        try
        {

            // Each failed check shows one message and returns before anything is sent; the finally
            // block still re-enables the commands.
            if (!_services.IsSessionOpen())
                return;

            if (SelectedTargetAccount == null)
            {
                _services.DisplayMessage(Messages.SelectTargetAccount);
                return;
            }

            if (SalesDetailRows.Count == 0)
            {
                _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
                return;
            }

            // A reduction larger than the total is rejected: total 100 with reduction 120 would
            // leave a net value of -20.
            if (TotalReduction > TotalValue)
            {
                _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
                return;
            }

            if (NetValue < 0)
            {
                _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
                return;
            }

            if (PaidValue < 0)
            {
                _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                return;
            }

            // Paid amount must lie between 0 and NetValue, so Return is never negative on a saved
            // invoice.
            if (PaidValue > NetValue)
            {
                _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue);
                return;
            }

            model.Type = SelectedType;
            model.Date = Date;
            model.Note = Note;
            model.TargetAccount = SelectedTargetAccount;
            model.PaymentAccountId = paymentAccountId;
            model.InventoryId = SelectedInventory.Id;
            model.MarketerAccount = SelectedMarketerAccount;
            model.UserId = _currentUser.Id;
            model.TotalValue = TotalValue;
            model.TotalReduction = TotalReduction;
            model.NetValue = NetValue;
            model.PaidValue = PaidValue;
            // ToModels converts the grid rows into the detail models the service expects.
            model.InvoiceDetails = SalesDetailRows.ToModels();
            model.DirectSellingCommission = _directSellingCommission;
            model.OrdersCommission = _ordersCommission;
            model.JumletAljumlaCommission = _jumletAljumlaCommission;
            model.JumlaCommission = _jumlaCommission;
            model.SectoralCommission = _sectoralCommission;
            model.SessionId = ERPSettingProperty.ActiveSessionId;
            // The stored setting is cast to int and then to the core enum, so both enums must keep
            // the same numeric values.
            model.CommissionCalculationType = (CommissionCalculationType)(int)ERPSettingProperty.CommissionCalculationType;
            model.IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater;

            // With multi-payment rows, the per-account split travels beside the single
            // PaymentAccountId.
            if (IsMultiPaymentMode)
            {
                model.Payments = MultiPayments
                    .Select(p => new PaymentInputModel { PaymentAccountId = p.PaymentAccountId, Value = p.Value })
                    .ToList();
            }

            Response<KeyValuePair<int, string>> response;
            using (var app = await _services.InitializeAsync())
            {
                // An uncertified form with a draft id certifies that draft with the full model;
                // otherwise a new invoice is created.
                if (!Certified && _salesInvoceId != Guid.Empty)
                {
                    response = await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId);
                }
                else
                    response = await app.SalesInvoices.CreateAsync(model);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // The server returns the invoice number as Key and the payment account name as Value.
            Number = response.Model.Key;
            PaymentAccountName = response.Model.Value;

            // Set before printing so the report sees a certified invoice; it is reset to false
            // after ClearAsync for the next invoice.
            Certified = true;

            if (IsPrint)
                new SalesInvoiceReport(this);

            // Clearing also renews IdempotentId, so a queued save carrying the old id returns
            // without saving.
            await ClearAsync();
            _salesInvoceId = Guid.Empty;
            Certified = false;
            Number = 0;
            _services.DisplayMessage(response.Message);
            OnRemoveSalesDetailRowComplete();
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / TouchFormViewModel / CreateAsync", model, er);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// Called after rows are added; row edits, quantity changes and removals do not call it
    /// themselves.
    /// </summary>
    async Task AutoDraftAsync()
    {
        // A certified invoice is never saved as a draft, so its totals change only through a full
        // save.
        if (Certified) return;
        if (_salesInvoceId == Guid.Empty)
            await CreateUncertifiedAsync();
        else
            await EditUncertifiedAsync();
    }
    /// <summary>
    /// Builds the same input model that CreateAsync fills field by field; CreateUncertifiedAsync
    /// uses it for drafts.
    /// </summary>
    private InputModel BuildInputModel(Guid paymentAccountId)
    {
        var model = new InputModel
        {
            Type = SelectedType,
            Date = Date,
            Note = Note,
            TargetAccount = SelectedTargetAccount,
            PaymentAccountId = paymentAccountId,
            InventoryId = SelectedInventory.Id,
            MarketerAccount = SelectedMarketerAccount,
            UserId = _currentUser.Id,
            TotalValue = TotalValue,
            TotalReduction = TotalReduction,
            NetValue = NetValue,
            PaidValue = PaidValue,
            InvoiceDetails = SalesDetailRows.ToModels(),
            DirectSellingCommission = _directSellingCommission,
            OrdersCommission = _ordersCommission,
            JumletAljumlaCommission = _jumletAljumlaCommission,
            JumlaCommission = _jumlaCommission,
            SectoralCommission = _sectoralCommission,
            SessionId = ERPSettingProperty.ActiveSessionId,
            CommissionCalculationType = (CommissionCalculationType)(int)ERPSettingProperty.CommissionCalculationType,
            IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater,
        };

        if (IsMultiPaymentMode)
        {
            model.Payments = MultiPayments
                .Select(p => new PaymentInputModel { PaymentAccountId = p.PaymentAccountId, Value = p.Value })
                .ToList();
        }

        return model;
    }

    /// <summary>
    /// Draft creation stays silent: each unmet condition returns without a message, because it runs
    /// on every added row.
    /// </summary>
    private async Task CreateUncertifiedAsync()
    {
        if (SelectedTargetAccount is null) return;
        if (SalesDetailRows.Count == 0) return;
        if (SelectedInventory is null) return;
        if (TotalReduction > TotalValue) return;

        // The draft's payment account falls back from the default payment method to the treasury
        // account, and to Guid.Empty when neither is set.
        var paymentAccountId = _defaultPaymentAccountId != Guid.Empty ? _defaultPaymentAccountId
            : _treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty;

        var model = BuildInputModel(paymentAccountId);

        try
        {
            CanExcute = false;
            Response<KeyValuePair<int, Guid>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.CreateUncertifiedAsync(model);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            Number = response.Model.Key;
            // Storing the returned id makes the next AutoDraftAsync call edit this draft instead
            // of creating another.
            _salesInvoceId = response.Model.Value;
            Certified = false;
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / TouchFormViewModel / CreateUncertifiedAsync", model, er);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// Saves the current grid over the existing draft, including the removed rows, with the same
    /// silent checks and payment account fallback as draft creation.
    /// </summary>
    private async Task EditUncertifiedAsync()
    {
        if (_salesInvoceId == Guid.Empty) return;
        if (SelectedTargetAccount is null) return;
        if (SalesDetailRows.Count == 0) return;
        if (SelectedInventory is null) return;
        if (TotalReduction > TotalValue) return;

        var paymentAccountId = _defaultPaymentAccountId != Guid.Empty ? _defaultPaymentAccountId
            : 
            _treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty;

        // Unlike CreateUncertifiedAsync, the id comes from _salesInvoceId and the removed rows are
        // included.
        var model = new EditModel
        {
            Id = _salesInvoceId,
            TargetAccount = SelectedTargetAccount,
            InventoryId = SelectedInventory.Id,
            UserId = _currentUser.Id,
            TotalValue = TotalValue,
            TotalReduction = TotalReduction,
            NetValue = NetValue,
            PaidValue = PaidValue,
            InvoiceDetails = SalesDetailRows.ToEditModels(),
            RemovedDetails = _removedInvoiceDetails,
            DirectSellingCommission = _directSellingCommission,
            OrdersCommission = _ordersCommission,
            JumletAljumlaCommission = _jumletAljumlaCommission,
            JumlaCommission = _jumlaCommission,
            SectoralCommission = _sectoralCommission,
            Date = Date,
            SessionId = ERPSettingProperty.ActiveSessionId,
            CommissionCalculationType = (CommissionCalculationType)(int)ERPSettingProperty.CommissionCalculationType,
            Note = Note,
            Type = SelectedType,
            PaymentAccountId = paymentAccountId
        };

        if (IsMultiPaymentMode)
        {
            model.Payments = MultiPayments
                .Select(p => new PaymentInputModel { PaymentAccountId = p.PaymentAccountId, Value = p.Value })
                .ToList();
        }


        try
        {
            CanExcute = false;
            Response<Guid> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.EditUncertifiedAsync(model);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / TouchFormViewModel / EditUncertifiedAsync", model, er);
        }
        finally
        {
            CanExcute = true;
        }
    }

    #endregion

    /// <summary>
    /// Replaces the list contents in place, so the bound collection instance stays the same, then
    /// raises PaymentMethodLoaded.
    /// </summary>
    public async Task GetPaymentMethodAsync()
    {
        try
        {
            Response<IEnumerable<KeyValuePair>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetPaymentMethodAsync();

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // Replace keeps the bound collection instance, so the view sees the new items without
            // a PropertyChanged for PaymentAccounts.
            PaymentAccounts.Replace(response.Model);
            OnPaymentMethodLoaded();
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetPaymentMethodAsync", null, e);
        }
    }

    /// <summary>
    /// Fills the separate payment-method list and raises the same PaymentMethodLoaded event as
    /// GetPaymentMethodAsync.
    /// </summary>
    public async Task GetPaymentMethodsOnlyAsync()
    {
        try
        {
            Response<IEnumerable<KeyValuePair>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetPaymentMethodsOnlyAsync();

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            PaymentMethodAccounts.Replace(response.Model);
            OnPaymentMethodLoaded();
        }
        catch (Exception e)
        {
            _services.LogError("TouchSalesInvoice / FormViewModel / GetPaymentMethodsOnlyAsync", null, e);
        }
    }

    /// <summary>
    /// The id is captured at click time, like the create wrappers, and the chosen payment method
    /// becomes the edit's payment account.
    /// </summary>
    private async Task SafeEditAsync(Guid paymentMethodId)
    {
        var id = IdempotentId;
        await _services.SafeExcuteAsync<Guid>(EditAsync, id, paymentMethodId);
    }


    /// <summary>
    /// Runs the same validation as CreateAsync, then sends the edited invoice with its removed
    /// rows; on success it may print, shows the server message and raises OnEditeInvoiceSucceded.
    /// The form is not cleared and the idempotency id is not renewed.
    /// </summary>
    async Task EditAsync(Guid idempotentId, Guid paymentMethodId)
    {
        if (idempotentId != IdempotentId)
            return;

        var model = new EditModel();
        try
        {
            // Disabled before validation, so the finally block re-enables the commands on every
            // early return too.
            CanExcute = false;

            if (!_services.IsSessionOpen())
                return;

            if (SelectedTargetAccount == null)
            {
                _services.DisplayMessage(Messages.SelectTargetAccount);
                return;
            }

            if (SalesDetailRows.Count == 0)
            {
                _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
                return;
            }

            if (TotalReduction > TotalValue)
            {
                _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
                return;
            }

            if (NetValue < 0)
            {
                _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
                return;
            }

            if (PaidValue < 0)
            {
                _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                return;
            }

            if (PaidValue > NetValue)
            {
                _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue);
                return;
            }

            // The id comes from the invoice loaded by GetSalesInvoiceAsync, so that load has to
            // run before an edit.
            model.Id = _invoice.Id;
            model.TargetAccount = SelectedTargetAccount;
            model.InventoryId = SelectedInventory.Id;
            model.UserId = _currentUser.Id;
            model.TotalValue = TotalValue;
            model.TotalReduction = TotalReduction;
            model.NetValue = NetValue;
            model.PaidValue = PaidValue;
            model.InvoiceDetails = SalesDetailRows.ToEditModels();
            // Rows removed since the load are sent so the server can delete them.
            model.RemovedDetails = _removedInvoiceDetails;
            model.DirectSellingCommission = _directSellingCommission;
            model.OrdersCommission = _ordersCommission;
            model.JumletAljumlaCommission = _jumletAljumlaCommission;
            model.JumlaCommission = _jumlaCommission;
            model.SectoralCommission = _sectoralCommission;
            model.Date = Date;
            model.SessionId = ERPSettingProperty.ActiveSessionId;
            model.CommissionCalculationType = (CommissionCalculationType)(int)ERPSettingProperty.CommissionCalculationType;
            model.Type = SelectedType;
            model.Note = Note;
            model.PaymentAccountId = paymentMethodId;

            if (IsMultiPaymentMode)
            {
                model.Payments = MultiPayments
                    .Select(p => new PaymentInputModel { PaymentAccountId = p.PaymentAccountId, Value = p.Value })
                    .ToList();
            }


            Response<string> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.EditAsync(model);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // The edit response carries only the payment account name, kept for the report.
            PaymentAccountName = response.Model;

            if (IsPrint)
                new SalesInvoiceReport(this);

            _services.DisplayMessage(response.Message);
            OnEditeInvoiceSucceded(this, new EventArgs());
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / FormViewModel / EditAsync", model, er);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// Replaces TargetAccounts with the matches for the current search text; a failed response
    /// shows its message and keeps the old list.
    /// </summary>
    private async Task OnSearchTargetAccountChange()
    {
        try
        {
            Response<IEnumerable<CustomerAccountModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.SearchAccountsAsync(SearchTargetAccount);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            TargetAccounts.Replace(response.Model);
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, e);
        }
    }

    /// <summary>
    /// Same as the customer search, but fills MarketerAccounts from the marketer account search.
    /// </summary>
    private async Task OnSearchMarketerAccountChange()
    {
        try
        {
            Response<IEnumerable<CustomerAccountModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.SearchMarketerAccountsAsync(SearchMarketerAccount);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            MarketerAccounts.Replace(response.Model);
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchMarketerAccountChange ", SearchMarketerAccount, e);
        }
    }

    /// <summary>
    /// Returns true when the scan was handled (added, replaced, shown as a choice list, or reported
    /// as an error) and false when no item was found. Text starting with the configured weight
    /// barcode prefix goes to the weight path, which decodes ItemBarcode instead.
    /// </summary>
    public async Task<bool> GetItemByBarCodeAsync()
    {
        if (!SearchItemName.StartsWith(ERPSettingProperty.BeginningNumberOfBarcode.ToString()))
        {
            try
            {
                IsSearching = true;
                // Cleared first so a failed or empty lookup never adds the previously selected
                // item.
                SelectedItem = null;

                Response<IEnumerable<SalesModel>> response;
                using (var app = await _services.InitializeAsync())
                    response = await app.SalesInvoices.GetItemByBarCodeAsync(SearchItemName, SelectedInventory.Id);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return true;
                }

                // One match is used directly; several matches use the one whose name equals the
                // text, ignoring case and surrounding spaces.
                if (response.Model.Count() == 1)
                    SelectedItem = response.Model.FirstOrDefault();
                else if (response.Model.Count() > 1)
                {
                    var exactMatch = response.Model.FirstOrDefault(m =>
                        string.Equals(m.Item.Value?.Trim(), SearchItemName?.Trim(), StringComparison.OrdinalIgnoreCase));

                    if (exactMatch is not null)
                        SelectedItem = exactMatch;
                    else
                    {
                        // With several matches and no exact name, the list is kept in ItemRows so
                        // SetSelectedItem can find the user's choice there.
                        ItemRows.Replace(response.Model);
                        OpenItemsSameBarcodeView(this, response.Model.ConverSalesModelToKeyValuePair());
                        return true;
                    }
                }

                if (SelectedItem != null)
                {
                    await OnSelectedItemChange();
                    return true;
                }
                // False only when the barcode matched no item.
                return false;
            }
            catch (Exception er)
            {
                _services.LogError("SalesInvoice / FormViewModel / GetItemByBarCodeAsync ", SearchItemName, er);
                return true;
            }
            finally
            {
                IsSearching = false;
            }
        }
        else
            return await HandelWeightItemAsync();
    }

    /// <summary>
    /// Reads the item barcode and the weighed quantity from the scanned code, then adds that
    /// quantity to the row with the same item and piece unit, or adds a new row; it returns false
    /// only when exactly one item does not match.
    /// </summary>
    private async Task<bool> HandelWeightItemAsync()
    {
        (bool isValid, string barcode, decimal quantity, string message) = Helpers.BarcodeReader.ReadWeightItemBarcode(ItemBarcode);

        // An unreadable weight barcode shows the reader's message and counts as handled.
        if (!isValid)
        {
            _services.DisplayMessage(message);
            OnSelectAndFoucsItemCmb();
            return true;
        }

        try
        {
            Response<IEnumerable<SalesModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetItemByBarCodeAsync(barcode, SelectedInventory.Id);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return true;
            }

            // SelectedItem is set only when exactly one item matches. With several matches,
            // no item is selected.
            SelectedItem = response.Model.Count() == 1 ? response.Model.FirstOrDefault() : null;

            if (SelectedItem == null)
                return false;

            var salesDetailRow = CreateWeightSalesDetailRowBySelectedItem(quantity);

            // The new row uses the piece unit, so the match is a row of the same item in pieces:
            // 0.5 already there plus a scanned 0.75 gives 1.25.
            if (IsDetailRowExist(salesDetailRow))
            {
                var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();

                detailRow.Quantity += quantity;

                // Order matters: the row total feeds TotalValue, each row's share of the invoice
                // reduction divides by TotalValue, and the net values need those shares.
                CalculateRowTotalPrice(detailRow);
                CalculateInvoiceTotalValue();
                DistributionInvoiceDiscountOnSalesDetailRows();
                CalculateRowNetValue(detailRow);
                CalculateInvoiceNetValue();
                SelectedSalesDetail = detailRow;
                await ClearItemRowsAsync();
                return true;
            }
            else
            {
                // Batch picks are attached before the row enters the grid, for the row's full
                // quantity.
                await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                SalesDetailRows.Add(salesDetailRow);
                CalculateInvoiceTotalValue();
                DistributionInvoiceDiscountOnSalesDetailRows();
                CalculateInvoiceNetValue();
                SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();
                await ClearItemRowsAsync();
                DisplayNotifyRow();
                CheckCanChangeInventory();
                // Only a new row saves a draft; a merged weight quantity waits for the next saved
                // change.
                await AutoDraftAsync();
                return true;
            }
        }
        catch (Exception er)
        {
            _services.LogError("TouchSalesInvoice / FormViewModel / HandelWeightItemAsync ", ItemBarcode, er);
            return true;
        }
    }


    /// <summary>
    /// Used after the user picks from the same-barcode list; the item is looked up in ItemRows,
    /// which GetItemByBarCodeAsync filled with the matches.
    /// </summary>
    public async Task SetSelectedItem(KeyValuePair item)
    {
        SelectedItem = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
        await OnSelectedItemChange();
    }

    /// <summary>
    /// Searches by name or barcode in the selected inventory, passing Guid.Empty when none is
    /// selected, and shows the list box only when something was found.
    /// </summary>
    private async Task OnSearchNameOrBarcodeChange()
    {
        try
        {
            Response<IEnumerable<SalesModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.SearchItemAsync(SearchNameOrBarcode, SelectedInventory?.Id ?? Guid.Empty);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            ItemRows.Replace(response.Model);

            if (ItemRows.Count > 0)
            {
                IsListBoxVisible = true;
            }
            else
            {
                IsListBoxVisible = false;
            }
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchNameOrBarcodeChange ", SearchNameOrBarcode, e);
        }
    }

    /// <summary>
    /// Debounced search: each call cancels the previous one, waits 350 ms, clears the results,
    /// queries the server and shows the matches with the first one selected.
    /// </summary>
    private async Task AdvancedSearchItemAsync()
    {
        // Cancelling the old token makes a pending delay or request of the previous search end
        // with a cancellation exception, which the catch ignores.
        _advancedSearchCancellationTokenSource?.Cancel();
        _advancedSearchCancellationTokenSource?.Dispose();
        _advancedSearchCancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _advancedSearchCancellationTokenSource.Token;

        // Releases anyone waiting on the superseded search with false before this search becomes
        // the current one.
        _currentSearchCompletion?.TrySetResult(false);
        var myCompletion = new TaskCompletionSource<bool>();
        _currentSearchCompletion = myCompletion;

        try
        {
            // If another keystroke arrives within 350 ms this delay is cancelled, so only the last
            // text in a burst reaches the server.
            await Task.Delay(350, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            IsSearching = true;
            // Results are cleared before the query, so the list is empty while the request runs.
            ItemRows.Clear();
            ItemsCount = 0;
            if (cancellationToken.IsCancellationRequested) return;

            Response<IEnumerable<SalesModel>> response;
            using (var app = await _services.InitializeAsync())
            {
                response = await app.SalesInvoices.AdvancedSearchItemMAsync(SearchItemName, SelectedInventory.Id, IncludeZeroQuantities, IncludeSpace, AnyWord, cancellationToken);
                // Checked again after the request, so a result that arrives after a newer search
                // started is dropped instead of overwriting the newer list.
                cancellationToken.ThrowIfCancellationRequested();
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            ItemRows.Replace(response.Model);

            if (response.Model.Count() > 0)
            {
                // The first match is preselected, so confirming right away adds it.
                SelectedItem = response.Model.FirstOrDefault();
                ItemsCount = ItemRows.Count;
                CanDisplayItems = true;
            }
            else
            {
                ItemsCount = 0;
                CanDisplayItems = false;
            }
        }
        catch (Exception e)
        {
            // Cancellation caused by a newer search is expected and is not logged.
            if (IsCancellationError(e))
                return;
            _services.LogError("SalesInvoice / FormViewModel / AdvancedSearchItemAsync ", SearchItemName, e);
        }
        finally
        {
            // A cancelled search leaves IsSearching alone, because the newer search that cancelled
            // it owns the indicator.
            if (!cancellationToken.IsCancellationRequested)
                IsSearching = false;

            // This search's completion is always set, so WaitForCurrentSearchAsync never hangs,
            // even after an error.
            myCompletion.TrySetResult(true);
        }
    }

    /// <summary>
    /// Returns the task of the newest advanced search, or a completed task when none has started;
    /// the result is false for a search that was superseded.
    /// </summary>
    public Task WaitForCurrentSearchAsync()
    {
        return _currentSearchCompletion?.Task ?? Task.CompletedTask;
    }

    /// <summary>
    /// Adds the selected item as one piece after a stock check. No stock, or a stock already used
    /// up by rows of the same item, leads to the offer to replace it with another item of its
    /// group.
    /// </summary>
    public async Task OnSelectedItemChange()
    {
        try
        {
            await GetItemAvailableQuantityBeforeAddAsync();

            // The fetch stores its result in a field, so this test reads the value just fetched
            // for SelectedItem.
            if (_searchItemAvailableQuantity == 0)
            {
                await GetOtherItemsInGroupBeforeAddAsync();
                return;
            }

            var salesDetailRow = CreateSalesDetailRowBySelectedItem();

            if (IsDetailRowExist(salesDetailRow))
            {
                // TryGetExistItemQuantity counts pieces across all rows of the item in any unit:
                // with 10 available and rows of one box of 6 plus 4 pieces, 10 >= 10 and the
                // replacement offer opens.
                if (TryGetExistItemQuantity(salesDetailRow.Item.Key) >= _searchItemAvailableQuantity)
                {
                    await GetOtherItemsInGroupBeforeAddAsync();
                    return;
                }

                // The candidate row uses the piece unit, so the matched row is the item's piece
                // row and the quantity below grows by one piece.
                var detailRow = SalesDetailRows
                            .Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key)
                            .FirstOrDefault();

                decimal currentSelectedItemQuantity = 1;
                if (!CheckRequiredQuantityIsAvailable(currentSelectedItemQuantity, _searchItemAvailableQuantity,
                    Messages.RequiredQuantityGreatherThanAvailable, salesDetailRow.Item.Value))
                    return;

                detailRow.Quantity += 1;

                CalculateRowTotalPrice(detailRow);
                CalculateInvoiceTotalValue();
                DistributionInvoiceDiscountOnSalesDetailRows();
                CalculateRowNetValue(detailRow);
                CalculateInvoiceNetValue();
                SelectedSalesDetail = detailRow;
                await ClearItemRowsAsync();
            }
            else
            {

                if (TryGetExistItemQuantity(salesDetailRow.Item.Key) >= _searchItemAvailableQuantity)
                {
                    await GetOtherItemsInGroupBeforeAddAsync();
                    return;
                }

                // A new row gets its batch picks attached before it enters the grid.
                await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                SalesDetailRows.Add(salesDetailRow);
                CalculateInvoiceTotalValue();
                DistributionInvoiceDiscountOnSalesDetailRows();
                CalculateInvoiceNetValue();
                SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();
                await ClearItemRowsAsync();
                CheckCanChangeInventory();
                DisplayNotifyRow();
                await AutoDraftAsync();
            }
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSelectedItemChange ", SelectedItem, e);
        }
    }

    /// <summary>
    /// Builds a one-piece row for SelectedItem in the unit holding one piece, priced by
    /// CommissionHelper for the selected customer; it returns null when no item is selected.
    /// </summary>
    private InputDetailGridRow CreateSalesDetailRowBySelectedItem()
    {
        if (SelectedItem == null)
            return null;

        // The first unit with PiceQuantity 1 is the item's piece unit; the rows built here always
        // start in that unit.
        var smallMeasureUnit = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();

        var salePrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, smallMeasureUnit.Price, smallMeasureUnit);
        return new InputDetailGridRow
        {
            Item = SelectedItem.Item,
            MeasureUnit = new Core.Shared.KeyValuePair()
            {
                Key = smallMeasureUnit.Id,
                Value = smallMeasureUnit.Name
            },
            Quantity = 1,
            Price = salePrice,
            TotalPrice = salePrice,
            Reduction = 0m,
            InvoicePercentageReduction = 0m,
            NetValue = salePrice,
            MeasureUnites = SelectedItem.MeasureUnites,
            IsAlertInSale = SelectedItem.IsAlertInSale
        };
    }

    /// <summary>
    /// Like the one-piece row, but with the weighed quantity: price 8 and quantity 1.25 give a
    /// total and net of 10.
    /// </summary>
    private InputDetailGridRow CreateWeightSalesDetailRowBySelectedItem(decimal quantity)
    {
        var smallMeasureUnit = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();

        var salePrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, smallMeasureUnit.Price, smallMeasureUnit);
        return new InputDetailGridRow
        {
            Item = SelectedItem.Item,
            MeasureUnit = new Core.Shared.KeyValuePair()
            {
                Key = smallMeasureUnit.Id,
                Value = smallMeasureUnit.Name
            },
            Quantity = quantity,
            Price = salePrice,
            TotalPrice = salePrice * quantity,
            Reduction = 0m,
            InvoicePercentageReduction = 0m,
            NetValue = salePrice * quantity,
            MeasureUnites = SelectedItem.MeasureUnites,
            IsAlertInSale = SelectedItem.IsAlertInSale
        };
    }

    /// <summary>
    /// Builds a one-piece row for a group item returned by the server; IsAlertInSale is not copied,
    /// so it keeps its default.
    /// </summary>
    private InputDetailGridRow CreateSalesDetailRowByModel(GroupItemSalesModel model)
    {
        var smallMeasureUnit = model.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();

        var salePrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, smallMeasureUnit.Price, smallMeasureUnit);
        return new InputDetailGridRow
        {
            Item = model.Item,
            MeasureUnit = new Core.Shared.KeyValuePair()
            {
                Key = smallMeasureUnit.Id,
                Value = smallMeasureUnit.Name
            },
            Quantity = 1,
            Price = salePrice,
            TotalPrice = salePrice,
            Reduction = 0m,
            InvoicePercentageReduction = 0m,
            NetValue = salePrice,
            MeasureUnites = model.MeasureUnites
        };
    }

    /// <summary>
    /// Builds a one-box row using the first unit whose PiceQuantity is not 1.
    /// </summary>
    private InputDetailGridRow CreateSalesDetailRowByModelInBoxUnit(GroupItemSalesModel model)
    {
        var unit = model.MeasureUnites.Where(m => m.PiceQuantity != 1).FirstOrDefault();

        var salePrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, unit.Price, unit);

        return new InputDetailGridRow
        {
            Item = model.Item,
            MeasureUnit = new Core.Shared.KeyValuePair()
            {
                Key = unit.Id,
                Value = unit.Name
            },
            Quantity = 1,
            Price = salePrice,
            TotalPrice = salePrice,
            Reduction = 0m,
            InvoicePercentageReduction = 0m,
            NetValue = salePrice,
            MeasureUnites = model.MeasureUnites
        };
    }

    /// <summary>
    /// Refreshes the stock figures for the newly selected row.
    /// </summary>
    private async Task OnSelectedSalesDetailChange()
    {
        await GetItemAvailableQuantityAsync();
    }

    /// <summary>
    /// Fetches the available quantity of SelectedItem in the selected inventory; without an
    /// inventory it shows SelectInventory and leaves the previous value in place.
    /// </summary>
    private async Task GetItemAvailableQuantityBeforeAddAsync()
    {
        if (SelectedInventory is null)
        {
            _services.DisplayMessage(Messages.SelectInventory);
            return;
        }
        try
        {
            Response<ItemQuantityModel> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedItem.Item.Key);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            _searchItemAvailableQuantity = response.Model.AvailableQuantity;

        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetItemAvailableQuantityBeforeAddAsync ",
                new { Inventory = SelectedInventory, Item = SelectedItem }, er);
        }
    }

    /// <summary>
    /// Fetches stock for the selected row's item: the total kept for quantity checks, plus the
    /// piece and box figures shown on screen.
    /// </summary>
    private async Task GetItemAvailableQuantityAsync()
    {
        if (SelectedInventory is null)
        {
            _services.DisplayMessage(Messages.SelectInventory);
            return;
        }
        try
        {
            Response<ItemQuantityModel> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedSalesDetail.Item.Key);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            _selectedInvDetailAvailableQuantity = response.Model.AvailableQuantity;
            PiceAvailableQuantity = response.Model.PiceQuantity;
            BoxAvailableQuantity = response.Model.BoxQuantity;

        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetItemAvailableQuantityAsync ",
                new { Inventory = SelectedInventory, Item = SelectedItem }, er);
        }
    }
    /// <summary>
    /// After the user confirms, asks the server for other items of the same group and adds one
    /// piece of the first usable one: an item already in the invoice with stock to spare gets one
    /// more piece, an item not in the invoice gets a new row.
    /// </summary>
    private async Task GetOtherItemsInGroupBeforeAddAsync()
    {
        if (!_services.Confirm(string.Format(Messages.ProductNotAvailableDoYouWantToReplace, SelectedItem.Item.Value)))
        {
            OnSelectAndFoucsItemCmb();
            return;
        }

        try
        {
            Response<List<GroupItemSalesModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetOtherItemsInGroupAsync(SelectedInventory.Id, SelectedItem.Item);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                OnSelectAndFoucsItemCmb();
                return;
            }

            // Stays 1 only when the loop picks nothing, for an empty list or when every item is
            // already used up.
            var errorCount = 1;

            foreach (var item in response.Model)
            {
                var existItemQuantity = TryGetExistItemQuantity(item.Item.Key);

                if (existItemQuantity > 0)
                {
                    // Spare stock is the server's available quantity minus pieces already in the
                    // invoice: available 5 with 5 in rows leaves none, and the loop moves to the
                    // next item.
                    if (item.AvailableQuantity - existItemQuantity > 0)
                    {
                        // Looks for the item's row in its piece unit; when the item appears only
                        // in a box unit, a new piece row is added instead.
                        var existSalesDetailRow = SalesDetailRows
                            .Where(sd => sd.Item.Key == item.Item.Key && sd.MeasureUnites.Any(mu => mu.Id == sd.MeasureUnit.Key && mu.PiceQuantity == 1))
                            .FirstOrDefault();

                        if (existSalesDetailRow != null)
                        {
                            existSalesDetailRow.Quantity += 1;

                            CalculateRowTotalPrice(existSalesDetailRow);
                            CalculateInvoiceTotalValue();
                            DistributionInvoiceDiscountOnSalesDetailRows();
                            CalculateRowNetValue(existSalesDetailRow);
                            CalculateInvoiceNetValue();
                            SelectedSalesDetail = existSalesDetailRow;
                            errorCount = 0;
                            break;
                        }
                        else
                        {
                            var newSalesDetailRow = CreateSalesDetailRowByModel(item);
                            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSalesDetailRow, newSalesDetailRow.Quantity);
                            SalesDetailRows.Add(newSalesDetailRow);
                            CalculateInvoiceTotalValue();
                            DistributionInvoiceDiscountOnSalesDetailRows();
                            CalculateInvoiceNetValue();
                            SelectedSalesDetail = SalesDetailRows.Where(sd => sd == newSalesDetailRow).FirstOrDefault();
                        }
                        errorCount = 0;
                        break;
                    }
                    else
                        continue;
                }
                else
                {
                    // An item not yet in the invoice is added as a one-piece row without comparing
                    // its AvailableQuantity.
                    var newSalesDetailRow = CreateSalesDetailRowByModel(item);
                    await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSalesDetailRow, newSalesDetailRow.Quantity);
                    SalesDetailRows.Add(newSalesDetailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == newSalesDetailRow).FirstOrDefault();
                }
                errorCount = 0;
                break;
            }

            // Shown only when no group item could be used.
            if (errorCount > 0)
                _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));

            // The search is cleared and a draft saved even when nothing was added.
            await ClearItemRowsAsync();
            OnSelectAndFoucsItemCmb();
            await AutoDraftAsync();
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetOtherItemsInGroupBeforeAddAsync ",
                 new { Inventory = SelectedInventory, Item = SelectedItem }, er);
        }

    }

    /// <summary>
    /// when change exist quantity this Methode will call
    /// </summary>
    private async Task<bool> GetAllItemsInGroupOnChangeQuantityAsync()
    {
        // Runs when a quantity change exceeds stock. After the user confirms, it removes the
        // selected row and refills the requested pieces from the item and the rest of its group,
        // in the row's unit and then in pieces. It returns true when the rows were replaced and
        // false when it put the original row back.
        if (!_services.Confirm(string.Format(Messages.ProductNotAvailableDoYouWantToReplace, SelectedSalesDetail.Item.Value)))
        {
            OnSelectAndFoucsItemCmb();
            return false;
        }

        // Holds the removed row while it is out of the grid, so the catch block can put it back.
        InputDetailGridRow removedSalesDetail = null;
        try
        {
            Response<List<GroupItemSalesModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetAllItemsInGroupAsync(SelectedInventory.Id, SelectedSalesDetail.Item);

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                OnSelectAndFoucsItemCmb();
                return false;
            }

            var temporarySalesDetails = new List<InputDetailGridRow>();

            var items = response.Model;

            // Pieces per unit of the selected row, so a request in boxes becomes pieces:
            // NewQuantity 3 with 12 per box asks for 36.
            var piceQuantity = SelectedSalesDetail.MeasureUnites
                .Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();

            var requiredQuantity = NewQuantity * piceQuantity;

            var selectedSaleDetailItem = items.Where(p => p.Item.Key == SelectedSalesDetail.Item.Key).FirstOrDefault();

            var currentItemName = SelectedSalesDetail.Item.Value;

            var oldSelectedSalesDetail = SelectedSalesDetail;

            var oldNewQuantity = NewQuantity;

            // The check covers the whole group in pieces, before anything is removed from the
            // grid.
            var itemsAvailableQuantity = items.Sum(i => i.AvailableQuantity);

            if (requiredQuantity > itemsAvailableQuantity)
            {
                _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                return false;
            }

            // From here on the original row is out of SalesDetailRows. Every failure path below,
            // and the catch, must put oldSelectedSalesDetail back through AddSalesDetailRowAsync.
            await RemoveSalesDetailRowAsync();
            removedSalesDetail = oldSelectedSalesDetail;

            // Piece-unit rows: the row's own item is used first, then the other group items, each
            // after subtracting what other rows already hold.
            if (piceQuantity == 1)
            {
                if (selectedSaleDetailItem != null)
                {
                    var saleDetailRow = CreateSalesDetailRowByModel(selectedSaleDetailItem);

                    var existItemQuantity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);

                    // The removed row no longer counts, so only other rows of the item reduce its
                    // stock.
                    selectedSaleDetailItem.AvailableQuantity -= existItemQuantity;

                    // Enough of the same item means one replacement row with the full quantity,
                    // added directly without the staging list.
                    if (selectedSaleDetailItem.AvailableQuantity >= requiredQuantity)
                    {
                        saleDetailRow.Quantity = requiredQuantity;

                        await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, saleDetailRow, saleDetailRow.Quantity);
                        SalesDetailRows.Add(saleDetailRow);
                        removedSalesDetail = null;

                        CalculateRowTotalPrice(saleDetailRow);
                        CalculateInvoiceTotalValue();
                        DistributionInvoiceDiscountOnSalesDetailRows();
                        CalculateRowNetValue(saleDetailRow);
                        CalculateInvoiceNetValue();
                        SelectedSalesDetail = saleDetailRow;
                        await AutoDraftAsync();

                        return true;
                    }
                    else
                    {
                        // Partial stock is staged: requiring 10 with 6 available stages 6 pieces,
                        // leaves 4 to find, and takes the item out of the list so the loop below
                        // skips it.
                        if (selectedSaleDetailItem.AvailableQuantity > 0)
                        {
                            saleDetailRow.Quantity = selectedSaleDetailItem.AvailableQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity -= selectedSaleDetailItem.AvailableQuantity;
                            items.Remove(selectedSaleDetailItem);
                        }
                        else if (selectedSaleDetailItem.AvailableQuantity <= 0)
                            items.Remove(selectedSaleDetailItem);
                    }
                }

                // Fills what is left in list order; each item gives all of its stock or just what
                // is still needed.
                foreach (var item in items)
                {
                    var existItemQuantity = TryGetExistItemQuantity(item.Item.Key);

                    item.AvailableQuantity -= existItemQuantity;

                    var saleDetailRow = CreateSalesDetailRowByModel(item);

                    if (item.AvailableQuantity >= requiredQuantity)
                    {
                        saleDetailRow.Quantity = requiredQuantity;
                        temporarySalesDetails.Add(saleDetailRow);
                        requiredQuantity = 0;
                        break;
                    }
                    else
                    {
                        if (item.AvailableQuantity > 0)
                        {
                            saleDetailRow.Quantity = item.AvailableQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity -= item.AvailableQuantity;
                        }
                    }
                }
            }
            else
            {
                // Removing the row changed the selection, which reset NewQuantity from the newly
                // selected row, so the requested box count is restored here.
                NewQuantity = oldNewQuantity;
                if (selectedSaleDetailItem != null)
                {
                    var saleDetailRow = CreateSalesDetailRowByModelInBoxUnit(selectedSaleDetailItem);

                    var existItemQuantity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);

                    selectedSaleDetailItem.AvailableQuantity -= existItemQuantity;

                    // Only whole boxes count. Example: 30 pieces with 12 per box gives 2 boxes; the
                    // 6 pieces left are used by the piece pass below.
                    var availableQuantityBoxUnit = GetAvailableQuantityInBoxUnit(selectedSaleDetailItem.AvailableQuantity, piceQuantity);

                    // Enough whole boxes of the same item replace the row directly.
                    if (availableQuantityBoxUnit >= NewQuantity)
                    {
                        saleDetailRow.Quantity = NewQuantity;
                        await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, saleDetailRow, saleDetailRow.Quantity);
                        SalesDetailRows.Add(saleDetailRow);
                        removedSalesDetail = null;
                        CalculateRowTotalPrice(saleDetailRow);
                        CalculateInvoiceTotalValue();
                        DistributionInvoiceDiscountOnSalesDetailRows();
                        CalculateRowNetValue(saleDetailRow);
                        CalculateInvoiceNetValue();
                        SelectedSalesDetail = saleDetailRow;
                        await AutoDraftAsync();

                        return true;
                    }
                    else
                    {
                        // Partial boxes are staged and their pieces taken off: 3 boxes of 12 with
                        // 30 available stages 2 boxes, leaves 12 pieces and 1 box still needed,
                        // and 6 pieces stay on the item for the piece pass.
                        if (availableQuantityBoxUnit > 0)
                        {
                            saleDetailRow.Quantity = availableQuantityBoxUnit;
                            temporarySalesDetails.Add(saleDetailRow);
                            var existItemQuantityPiceUnit = availableQuantityBoxUnit * piceQuantity;
                            requiredQuantity -= existItemQuantityPiceUnit;
                            selectedSaleDetailItem.AvailableQuantity -= existItemQuantityPiceUnit;
                            NewQuantity -= availableQuantityBoxUnit;
                        }
                        else if (selectedSaleDetailItem.AvailableQuantity <= 0)
                            items.Remove(selectedSaleDetailItem);
                    }
                }

                // Fills the remaining boxes from each item in list order, including the selected
                // item with what is left of it.
                foreach (var item in items)
                {
                    // The selected item already had the invoice's rows subtracted above, so
                    // subtracting them again would count them twice.
                    var existItemQuantity = item == selectedSaleDetailItem ? 0 : TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity -= existItemQuantity;
                    var saleDetailRow = CreateSalesDetailRowByModelInBoxUnit(item);

                    var availableQuantityBoxUnit = GetAvailableQuantityInBoxUnit(item.AvailableQuantity, piceQuantity);

                    if (availableQuantityBoxUnit >= NewQuantity)
                    {
                        saleDetailRow.Quantity = NewQuantity;
                        temporarySalesDetails.Add(saleDetailRow);
                        requiredQuantity = 0;
                        break;
                    }
                    else
                    {
                        if (availableQuantityBoxUnit > 0)
                        {
                            saleDetailRow.Quantity = availableQuantityBoxUnit;
                            temporarySalesDetails.Add(saleDetailRow);
                            var existItemQuantityPiceUnit = availableQuantityBoxUnit * piceQuantity;
                            requiredQuantity -= existItemQuantityPiceUnit;
                            item.AvailableQuantity -= existItemQuantityPiceUnit;
                            NewQuantity -= availableQuantityBoxUnit;
                        }
                    }
                }

                // Boxes that could not be filled are still owed as pieces, taken from whatever
                // loose pieces the items have left.
                if (requiredQuantity > 0)
                {
                    var availableQuantity = items.Sum(i => i.AvailableQuantity);

                    // Not enough loose pieces means the original row goes back into the grid and
                    // its entry leaves the removal list, so the invoice is as it was before the
                    // change.
                    if (requiredQuantity > availableQuantity)
                    {
                        _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                        await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                        _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                        return false;
                    }

                    foreach (var item in items)
                    {
                        var saleDetailRow = CreateSalesDetailRowByModel(item);
                        if (item.AvailableQuantity >= requiredQuantity)
                        {
                            saleDetailRow.Quantity = requiredQuantity;
                            temporarySalesDetails.Add(saleDetailRow);
                            requiredQuantity = 0;
                            break;
                        }
                        else
                        {
                            if (item.AvailableQuantity > 0)
                            {
                                saleDetailRow.Quantity = item.AvailableQuantity;
                                temporarySalesDetails.Add(saleDetailRow);
                                requiredQuantity -= item.AvailableQuantity;
                            }
                        }
                    }
                }
            }

            // Shortfall after the piece-unit pass or the box pass: the original row is put back
            // and the group is reported as unavailable.
            if (requiredQuantity > 0)
            {
                _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                _services.DisplayMessage(string.Format(Messages.ItemGroupItemsNotAvailable, currentItemName));
                return false;
            }

            // From here the staged rows replace the original, so the catch block no longer
            // restores it.
            removedSalesDetail = null;
            // Each staged row merges into a row with the same item and unit or is added as a new
            // one; each of these paths saves a draft.
            foreach (var item in temporarySalesDetails)
            {
                if (IsDetailRowExist(item))
                    await AddExistSalesDetailRowAsync(item);
                else
                    await AddSalesDetailRowAsync(item);
            }
            OnSelectAndFoucsItemCmb();
            return true;
        }
        catch (Exception er)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetAllItemsInGroupOnChangeQuantityAsync ",
                 new { Inventory = SelectedInventory, Item = SelectedItem }, er);
            // If an error happened while the original row was out of the grid, it is put back and
            // taken off the removal list.
            if (removedSalesDetail != null && !SalesDetailRows.Contains(removedSalesDetail))
            {
                _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == removedSalesDetail.Id));
                await AddSalesDetailRowAsync(removedSalesDetail);
            }
            return false;
        }
    }

    /// <summary>
    /// Loads the items of one fast menu; assigning the new collection raises FastMenuItemsLoaded.
    /// </summary>
    public async Task GetItemsByFastMenuIdAsync(Guid fastMenueId)
    {
        try
        {
            Response<List<SalesModel>> response;
            using (var app = await _services.InitializeAsync())
                response = await app.SalesInvoices.GetItemsByFastMenuIdAsync(fastMenueId);

            FastMenuItems = new ObservableCollection<SalesModel>(response.Model);
        }
        catch (Exception e)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetItemsByFastMenuIdAsync ", null, e);
        }
    }

    /// <summary>
    /// A fast menu button adds its item through the same stock-checked path as a searched item,
    /// then raises the fast menu and focus events.
    /// </summary>
    public async Task AddFastMenuItemToInvoice(SalesModel item)
    {
        await Task.CompletedTask;

        SelectedItem = item;
        await OnSelectedItemChange();
        OnFastMenuItemsAdded();
        OnCreateInvoiceComplete();
    }

    /// <summary>
    /// Whole boxes only, rounded down. No zero check is done, so piceQuantity must be non-zero.
    /// </summary>
    private decimal GetAvailableQuantityInBoxUnit(decimal quantity, decimal piceQuantity)
    {
        // Example: 30 pieces with 12 per box gives 2.5, floored to 2 boxes.
        return Math.Floor(quantity / piceQuantity);
    }

    /// <summary>
    /// A row matches only on both item and unit, so the same item in boxes and in pieces gives two
    /// separate rows.
    /// </summary>
    private bool IsDetailRowExist(InputDetailGridRow salesDetailRow)
    {
        return SalesDetailRows.Any(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key);
    }

    /// <summary>
    /// Also recomputes the row's net value, but callers recompute it again after distributing the
    /// invoice reduction, because that changes the row's share.
    /// </summary>
    private void CalculateRowTotalPrice(InputDetailGridRow salesDetailRow)
    {
        salesDetailRow.TotalPrice = salesDetailRow.Quantity * salesDetailRow.Price;
        CalculateRowNetValue(salesDetailRow);
    }

    private void CalculateRowNetValue(InputDetailGridRow salesDetailRow)
    {
        // Net value takes both reductions: total 50, row reduction 5 and invoice share 2 give 43,
        // and 45 without the invoice share.
        salesDetailRow.NetValue = salesDetailRow.TotalPrice - salesDetailRow.Reduction - salesDetailRow.InvoicePercentageReduction;
        salesDetailRow.NetValueWithoutInvoiceReduction = salesDetailRow.TotalPrice - salesDetailRow.Reduction;
    }

    /// <summary>
    /// Every row's share is recomputed, because any change to one row's total changes TotalValue
    /// and so every other row's share.
    /// </summary>
    private void DistributionInvoiceDiscountOnSalesDetailRows()
    {
        foreach (var salesDetailRow in SalesDetailRows)
        {
            salesDetailRow.InvoicePercentageReduction = CalculateItemPercentageFromInvoiceTotalValue(salesDetailRow.TotalPrice);
            CalculateRowNetValue(salesDetailRow);
        }
    }

    /// <summary>
    /// A row's share is its part of the total times the invoice reduction: rows of 60 and 40 with a
    /// reduction of 10 get 6 and 4.
    /// </summary>
    private decimal CalculateItemPercentageFromInvoiceTotalValue(decimal value)
    {
        // With a zero total every share is 0, which also avoids dividing by zero.
        if (TotalValue > 0)
            return (value / TotalValue) * InvoiceReduction;
        else
            return 0m;
    }

    private void CalculateInvoiceTotalValue()
    {
        // Sum of row totals before any reduction.
        TotalValue = SalesDetailRows.Sum(s => s.TotalPrice);
    }

    private void CalculateInvoiceReduction()
    {
        // TotalReduction is the row reductions plus the invoice reduction, so it is recomputed
        // after any row reduction changes or a row is removed.
        TotalReduction = SalesDetailRows.Sum(s => s.Reduction);
        TotalReduction += InvoiceReduction;
    }

    private void CalculateInvoiceNetValue()
    {
        // Sum of row net values; in cash mode this also resets PaidValue through the NetValue
        // setter.
        NetValue = SalesDetailRows.Sum(s => s.NetValue);
    }

    /// <summary>
    /// Distribution comes first because TotalReduction and NetValue are built from the rows' new
    /// shares.
    /// </summary>
    private void OnInvoiceReductionChange()
    {
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateInvoiceReduction();
        CalculateInvoiceNetValue();
    }

    /// <summary>
    /// Applies NewQuantity to the selected row after a stock check. It returns false only for no
    /// selection or a quantity of zero or less; when stock is short it runs the group replacement
    /// and still returns true.
    /// </summary>
    public async Task<bool> OnNewQuantityChange()
    {
        if (SelectedSalesDetail == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return false;
        }

        if (NewQuantity <= 0)
        {
            _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
            return false;
        }

        // The quantity is in the row's unit; multiplying by its pieces per unit compares it with
        // stock counted in pieces.
        var selectedMeasureUnite = SelectedSalesDetail.MeasureUnites.Where(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();

        var quantityPic = NewQuantity * selectedMeasureUnite.PiceQuantity;

        // Stock left for this row is the item's stock minus what other rows of the item hold: 20
        // available with another row of one box of 12 leaves 8, so 9 pieces fail.
        var currentItemTotalQuantityExceptSelectedSalesDetails = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);

        var itemAvailableQuantity = _selectedInvDetailAvailableQuantity;

        itemAvailableQuantity -= currentItemTotalQuantityExceptSelectedSalesDetails;

        if (!await CheckRequiredQuantityIsAvailableOnNewQuantityChange(quantityPic, itemAvailableQuantity))
        {
            CheckCanChangeInventory();
            // After a failed check the editor shows the selected row's quantity, which may now be
            // a replacement row, or 1 when nothing is selected.
            NewQuantity = SelectedSalesDetail != null ? SelectedSalesDetail.Quantity : 1;
            return true;
        }

        // Applied only after the check, so a rejected quantity never reaches the row.
        SelectedSalesDetail.Quantity = NewQuantity;

        CalculateRowTotalPrice(SelectedSalesDetail);
        CalculateInvoiceTotalValue();
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateRowNetValue(SelectedSalesDetail);
        CalculateInvoiceNetValue();
        CheckCanChangeInventory();
        return true;
    }

    /// <summary>
    /// Applies NewPrice to the selected row and recomputes totals and every row's share of the
    /// invoice reduction.
    /// </summary>
    public void OnNewPriceChange()
    {
        if (SelectedSalesDetail == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (NewPrice < 0)
        {
            _services.DisplayMessage(Messages.PriceShouldBeZeroOrMore);
            return;
        }

        SelectedSalesDetail.Price = NewPrice;
        CalculateRowTotalPrice(SelectedSalesDetail);
        CalculateInvoiceTotalValue();
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateRowNetValue(SelectedSalesDetail);
        CalculateInvoiceNetValue();
    }

    /// <summary>
    /// A row reduction does not change totals before reduction, so only this row's net value,
    /// TotalReduction and NetValue are recomputed.
    /// </summary>
    public void OnNewReductionChange()
    {
        if (SelectedSalesDetail == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (NewReduction < 0)
        {
            _services.DisplayMessage(Messages.DiscountShouldBeZeroOrMore);
            return;
        }

        SelectedSalesDetail.Reduction = NewReduction;
        CalculateRowNetValue(SelectedSalesDetail);
        CalculateInvoiceReduction();
        CalculateInvoiceNetValue();
    }

    public void OnTotalValueChange()
    {

    }

    /// <summary>
    /// Switches the selected row to another unit after checking stock in pieces, then reprices the
    /// row for the new unit.
    /// </summary>
    public void ChangeSelectedSalesDetailMeasureUnite()
    {
        if (SelectedSalesDetail == null)
        {
            _services.DisplayMessage(Messages.SelectItem);
            return;
        }

        if (SelectedSalesDetail.MeasureUnites.Count() > 1)
        {
            // The first unit other than the current one is chosen, so an item with two units
            // toggles between them.
            var nextSelectedMeasureUnite = SelectedSalesDetail.MeasureUnites.Where(m => m.Id != SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();

            // The quantity is kept in the new unit: 3 pieces switched to boxes of 12 ask for 36
            // pieces.
            var nextSelectedMeasureUnitePic = SelectedSalesDetail.Quantity * nextSelectedMeasureUnite.PiceQuantity;

            var totalExistItemQuantityExceptSelectedSalesDetails = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);

            var availablePicItemQuantity = _selectedInvDetailAvailableQuantity;
            availablePicItemQuantity -= totalExistItemQuantityExceptSelectedSalesDetails;

            if (!CheckRequiredQuantityIsAvailable(nextSelectedMeasureUnitePic, availablePicItemQuantity,
                Messages.RequiredQuantityGreatherThanAvailable, SelectedSalesDetail.Item.Value))
                return;

            SelectedSalesDetail.MeasureUnit = new KeyValuePair() { Key = nextSelectedMeasureUnite.Id, Value = nextSelectedMeasureUnite.Name };
            // This sets the unit's sale price through CommissionHelper, like the rows created
            // when an item is added.
            NewPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, nextSelectedMeasureUnite.Price, nextSelectedMeasureUnite);

            // Moving to a unit of several pieces floors the quantity to whole units, so 2.5
            // becomes 2.
            if (nextSelectedMeasureUnite.PiceQuantity > 1)
                SelectedSalesDetail.Quantity = Math.Floor(SelectedSalesDetail.Quantity);

            // Applies the new price with the floored quantity and recomputes all totals.
            OnNewPriceChange();
            OnPropertyChange(nameof(IsDecimalQuantityEnabled));
            // Resets the keypad text after the unit change.
            StrNewQuentity = "0";
        }
    }

    /// <summary>
    /// Removes the selected row, records it for the edit models, moves the selection to the row
    /// above (or the new first row), and recomputes the totals including TotalReduction.
    /// </summary>
    public async Task RemoveSalesDetailRowAsync()
    {
        if (SelectedSalesDetail is null)
        {
            OnRemoveSalesDetailRowComplete();
            return;
        }

        var index = SalesDetailRows.IndexOf(SelectedSalesDetail);

        // Recorded before removal so a later edit or draft save can tell the server which stored
        // row to delete.
        _removedInvoiceDetails.Add(SelectedSalesDetail.ToEditModel());

        SalesDetailRows.Remove(SelectedSalesDetail);

        // Removing index 2 selects index 1; removing index 0 selects the new first row, or null
        // when the grid is empty, which clears the stock figures.
        if (index != 0)
            SelectedSalesDetail = SalesDetailRows[index - 1];
        else
            SelectedSalesDetail = SalesDetailRows.FirstOrDefault();

        // TotalReduction is recomputed here too, because the removed row's own reduction is no
        // longer part of it.
        CalculateInvoiceTotalValue();
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateInvoiceReduction();
        CalculateInvoiceNetValue();
        OnRemoveSalesDetailRowComplete();
        CheckCanChangeInventory();

        await Task.CompletedTask;
    }

    /// <summary>
    /// Adds a row with its batch picks, recomputes all totals, selects it and saves a draft; the
    /// group replacement also uses it to put back a removed row.
    /// </summary>
    public async Task AddSalesDetailRowAsync(InputDetailGridRow newSelectedSalesDetail)
    {
        await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, newSelectedSalesDetail, newSelectedSalesDetail.Quantity);
        SalesDetailRows.Add(newSelectedSalesDetail);
        CalculateRowTotalPrice(newSelectedSalesDetail);
        CalculateInvoiceTotalValue();
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateRowNetValue(newSelectedSalesDetail);
        CalculateInvoiceNetValue();
        SelectedSalesDetail = newSelectedSalesDetail;
        await AutoDraftAsync();
    }

    /// <summary>
    /// Merges a staged row's quantity into the row with the same item and unit; callers check that
    /// such a row exists first.
    /// </summary>
    public async Task AddExistSalesDetailRowAsync(InputDetailGridRow salesDetailRow)
    {
        var existSalesDetailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
        existSalesDetailRow.Quantity += salesDetailRow.Quantity;
        CalculateRowTotalPrice(existSalesDetailRow);
        CalculateInvoiceTotalValue();
        DistributionInvoiceDiscountOnSalesDetailRows();
        CalculateRowNetValue(existSalesDetailRow);
        CalculateInvoiceNetValue();
        SelectedSalesDetail = existSalesDetailRow;
        await AutoDraftAsync();
    }

    //helper methodes
    private async Task ChangeInvoicePaymentType()
    {
        // Toggles between cash and Delayed; the SelectedType setter resets PaidValue for the new
        // mode.
        if (SelectedType == PaymentType.cash)
            SelectedType = PaymentType.Delayed;
        else
            SelectedType = PaymentType.cash;

        OnPropertyChange(nameof(InvoicePaymenType));
        OnSelectAndFoucsItemCmb();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Moves the selection one row up or down, staying put at either end of the grid.
    /// </summary>
    private async Task ChangeSelectedSalesDetailAsync(bool moveUp)
    {
        if (SelectedSalesDetail != null)
        {
            var index = SalesDetailRows.IndexOf(SelectedSalesDetail);

            if (moveUp)
            {
                if (index != 0)
                    SelectedSalesDetail = SalesDetailRows[index - 1];
            }
            else
            {
                var maxIndex = SalesDetailRows.Count - 1;
                if (index != maxIndex)
                    SelectedSalesDetail = SalesDetailRows[index + 1];
            }
        }
        OnSelectAndFoucsItemCmb();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Changes the selected row's quantity by a step through the stock-checked path. A negative
    /// step is skipped when the quantity is exactly 1; from 1.5 a step of -1 gives 0.5, and from
    /// 0.5 the result -0.5 is rejected by OnNewQuantityChange.
    /// </summary>
    private async Task ChangeSelectedSalesDetailQuantityAsync(decimal quantity)
    {
        if (SelectedSalesDetail != null)
        {
            if (quantity > 0)
            {
                NewQuantity = SelectedSalesDetail.Quantity + quantity;
                await OnNewQuantityChange();
            }
            else if (quantity < 0 && SelectedSalesDetail.Quantity != 1)
            {
                NewQuantity = SelectedSalesDetail.Quantity + quantity;
                await OnNewQuantityChange();
            }
        }
        OnSelectAndFoucsItemCmb();
    }

    /// <summary>
    /// Moves the highlight in the search results up or down, stopping at the ends, and raises
    /// OnSearchSelectedItemChange when an item was selected.
    /// </summary>
    public void ChangeSelectedItem(bool moveUp)
    {
        if (SelectedItem != null)
        {
            var index = ItemRows.IndexOf(SelectedItem);

            if (moveUp)
            {
                if (index != 0)
                    SelectedItem = ItemRows[index - 1];
            }
            else
            {
                var maxIndex = ItemRows.Count - 1;
                if (index != maxIndex)
                    SelectedItem = ItemRows[index + 1];
            }
            OnSearchSelectedItemChange?.Invoke(this, null!);
        }
        OnSelectAndFoucsItemCmb();
    }

    private async Task KeyBoardHandel(string input)
    {
        // The helper merges the key press into the current text; the last argument is passed as
        // true.
        StrNewQuentity = NumericScreenHelper.AddNewInput(StrNewQuentity, input, true);
        OnSelectAndFoucsItemCmb();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Resets every search input and result after an item is added; emptying the text through the
    /// setters also hides the list box.
    /// </summary>
    private async Task ClearItemRowsAsync()
    {
        SearchNameOrBarcode = string.Empty;
        ItemBarcode = string.Empty;
        ItemRows.Clear();
        SelectedItem = null;
        IsListBoxVisible = false;
        SearchItemName = string.Empty;
        CanDisplayItems = false;
        await Task.CompletedTask;
    }

    private async Task ClearAsync()
    {
        // A new idempotency id first, so a queued save carrying the old id does nothing once the
        // form is empty.
        IdempotentId = Guid.NewGuid();
        SelectedType = PaymentType.cash;
        Date = DateTime.Now;
        Note = string.Empty;
        // The invoice reduction is zeroed while the rows still exist, so its distribution clears
        // their shares before the rows go.
        InvoiceReduction = 0.0m;
        SearchNameOrBarcode = null;
        ItemBarcode = null!;
        SalesDetailRows.Clear();
        ClearEditeLists();
        MultiPayments.Clear();
        CheckCanChangeInventory();
        TotalValue = 0;
        TotalReduction = 0;
        // NetValue is zeroed last; in cash mode this also sets PaidValue to 0. The customer,
        // marketer and inventory selections are kept for the next invoice.
        NetValue = 0;
        _services.ClearErrors();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Zeroes the cached stock figures when no row is selected.
    /// </summary>
    private async Task ClearItemQuantity()
    {
        _searchItemAvailableQuantity = 0;
        _selectedInvDetailAvailableQuantity = 0;
        PiceAvailableQuantity = 0;
        BoxAvailableQuantity = 0;
        await Task.CompletedTask;
    }

    private void ClearEditeLists()
    {
        _removedInvoiceDetails.Clear();
    }

    /// <summary>
    /// Inventory can be changed only while the grid is empty.
    /// </summary>
    private void CheckCanChangeInventory()
    {
        if (SalesDetailRows.Count == 0)
        {
            CanChangeInventory = true;
            return;
        }
        CanChangeInventory = false;
    }

    /// <summary>
    /// Take been existed item quantity from current sale invoice details rows
    /// </summary>
    private decimal TryGetExistItemQuantity(Guid itemId)
    {
        // Counts the item's pieces across every row in any unit: 2 boxes of 12 plus 5 pieces gives
        // 29. A row whose unit is missing from its list counts as 0.
        decimal existItemQuantity = 0;
        foreach (var itemRow in SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList())
        {
            var itemRowMeasureUnitPicQuantity = itemRow.MeasureUnites.Where(mu => mu.Id == itemRow.MeasureUnit.Key)
                   .Select(mu => mu.PiceQuantity).FirstOrDefault();

            var itemPicQuantity = itemRow.Quantity * itemRowMeasureUnitPicQuantity;
            existItemQuantity += itemPicQuantity;
        }
        return existItemQuantity;
    }

    /// <summary>
    /// Same piece count as TryGetExistItemQuantity minus the selected row's pieces, so it gives
    /// what other rows hold when the id is the selected row's item.
    /// </summary>
    private decimal TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(Guid itemId)
    {
        var selectedSaleDetailRowMeasureUnitPicQuantity = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key)
                                                                          .Select(mu => mu.PiceQuantity).FirstOrDefault();
        var selectedSaleDetailRowItemPicQuantity = SelectedSalesDetail.Quantity * selectedSaleDetailRowMeasureUnitPicQuantity;

        decimal totalExistItemQuantity = 0;

        foreach (var itemRow in SalesDetailRows.Where(sd => sd.Item.Key == itemId).ToList())
        {

            var itemMeasureUnitPicQuantity = itemRow.MeasureUnites.Where(mu => mu.Id == itemRow.MeasureUnit.Key)
                   .Select(mu => mu.PiceQuantity).FirstOrDefault();

            var itemPicQuantity = itemRow.Quantity * itemMeasureUnitPicQuantity;
            totalExistItemQuantity += itemPicQuantity;
        }

        // Example: rows of 1 box of 12 and 3 selected pieces give 15 - 3 = 12.
        return totalExistItemQuantity - selectedSaleDetailRowItemPicQuantity;
    }

    /// <summary>
    /// Passes when available covers required; otherwise it shows the message formatted with the
    /// product name, moves focus to the item input and fails.
    /// </summary>
    private bool CheckRequiredQuantityIsAvailable(decimal requiredQuantity, decimal availableQuantity, string message, string productName)
    {
        if (availableQuantity >= requiredQuantity)
            return true;

        _services.DisplayMessage(string.Format(message, productName));
        OnSelectAndFoucsItemCmb();
        return false;
    }

    private async Task<bool> CheckRequiredQuantityIsAvailableOnNewQuantityChange(decimal requiredQuantity, decimal availableQuantity)
    {
        if (availableQuantity >= requiredQuantity)
            return true;

        // A shortage opens the group replacement offer; the result is false whatever the
        // replacement did, so the caller restores its editor value.
        await GetAllItemsInGroupOnChangeQuantityAsync();
        OnSelectAndFoucsItemCmb();
        return false;
    }

    /// <summary>
    /// Colours the selected row only when its item is flagged for sale alerts and the row is in the
    /// piece unit, then moves focus to the item input.
    /// </summary>
    private void DisplayNotifyRow()
    {
        if (SelectedSalesDetail != null)
        {
            var smallMeasureUnit = SelectedSalesDetail.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();

            // The row's unit is compared with the item's first unit holding one piece.
            if (SelectedSalesDetail.IsAlertInSale && SelectedSalesDetail.MeasureUnit.Key == smallMeasureUnit.Id)

                SelectedSalesDetail.SetNotifyRowColor();

            OnSelectAndFoucsItemCmb();
        }
    }

    //---------- Permissions -------------

    bool CanCreate() => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceCreatePermission);

    /// <summary>
    /// This overload matches the Guid parameter of the payment and edit commands and applies the
    /// same permission check.
    /// </summary>
    bool CanCreate(Guid id) => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceCreatePermission);

    /// <summary>
    /// Treats an exception as a cancellation when it is a cancellation type, its message contains
    /// one of the listed phrases in any case, or any inner exception qualifies.
    /// </summary>
    private static bool IsCancellationError(Exception ex)
    {
        if (ex == null) return false;

        var cancellationMessages = new[]
        {
            "batch is aborted",
            "Operation cancelled",
            "abort signal",
            "cancelled by user"
        };

        // Recursion through InnerException finds a cancellation wrapped by a data access or
        // service layer.
        return ex is OperationCanceledException ||
               ex is TaskCanceledException ||
               (ex.Message != null && cancellationMessages.Any(msg =>
                   ex.Message.Contains(msg, StringComparison.OrdinalIgnoreCase))) ||
               (ex.InnerException != null && IsCancellationError(ex.InnerException));
    }
    #endregion

}
