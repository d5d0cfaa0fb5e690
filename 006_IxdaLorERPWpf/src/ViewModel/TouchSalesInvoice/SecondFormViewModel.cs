/*
 * Drives a touch-screen sales invoice. Items arrive from barcode scans, weight barcodes, name
 * searches and fast-menu buttons, are checked against the stock of the selected inventory, and
 * become rows of SalesDetailRows. The Calculate methods then recompute each row and the invoice
 * totals, spreading the invoice-level discount over the rows in proportion to their totals. While
 * rows are added and the invoice is not certified, AutoDraftAsync keeps a draft on the server in
 * step, and _salesInvoceId holds that draft's id. CashCommand, PaymentMethodCommand and
 * EditCommand then certify, create or edit the invoice, guarded by IdempotentId, which ClearAsync
 * renews after each created invoice. LoadAsync, or GetSalesInvoiceAsync for an existing invoice,
 * must run first, because the item and save paths read SelectedInventory and
 * SelectedTargetAccount.
 */
using MediatR;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Collections.ObjectModel;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice
{
    public class SecondFormViewModel: NotifyPropertyChanged, IMultiPaymentSource
    {
        #region Proprtiy

        #region Payment Methods
        /// <summary>
        /// Raised after either payment-method list is refilled. Like every event here it starts
        /// with an empty delegate, so the On… raisers can call Invoke without a null check.
        /// </summary>
        public event Action PaymentMethodLoaded = delegate { };
        /// <summary>
        /// Current user from the shared WPF service. Its Id goes into every save model, and its
        /// AddSaleInvoice permission decides whether the save and remove commands can run.
        /// </summary>
        public readonly ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;
        /// <summary>
        /// Treasury account read from settings when the instance is built. CreateWithCashAsync
        /// refuses to save while it is Guid.Empty, and drafts fall back to it when LoadAsync found
        /// no default payment method.
        /// </summary>
        private readonly Guid _treasuryAccountId = ERPSettingProperty.TreasuryAccountId;
        /// <summary>
        /// The five commission rates are value copies taken from settings at construction, so a
        /// later settings change reaches only view models created afterwards. Every create, draft
        /// and edit model carries all five.
        /// </summary>
        private readonly decimal _directSellingCommission = ERPSettingProperty.DirectSellingCommission;
        private readonly decimal _ordersCommission = ERPSettingProperty.OrdersCommission;
        private readonly decimal _jumletAljumlaCommission = ERPSettingProperty.JumletAljumlaCommission;
        private readonly decimal _jumlaCommission = ERPSettingProperty.JumlaCommission;
        private readonly decimal _sectoralCommission = ERPSettingProperty.SectoralCommission;
        /// <summary>
        /// Default payment method from LoadAsync, or Guid.Empty when the preload had none. Drafts
        /// are saved against it first and against the treasury account second.
        /// </summary>
        private Guid _defaultPaymentAccountId;
        /// <summary>
        /// Filled from the server's reply after a create or an edit, before the report is built
        /// from this view model. ClearAsync leaves it unchanged.
        /// </summary>
        public string PaymentAccountName { get; set; }
        #endregion Payment Methods
        #region Invoice Properties
        /// <summary>
        /// Raised after a row is removed (or removal is asked with nothing selected), after every
        /// create attempt through a payment method, and after a successful CreateAsync.
        /// </summary>
        public event Action RemoveSalesDetailRowComplete = delegate { };
        /// <summary>
        /// Also raised when the search mode changes or a fast-menu item is added, so handlers must
        /// not assume that an invoice was saved.
        /// </summary>
        public event Action CreateInvoiceComplete = delegate { };
        /// <summary>
        /// Raised after inventory selection, row and item navigation, keypad input, stock messages,
        /// weight-barcode errors, row highlighting and payment-type toggles.
        /// </summary>
        public event Action SelectAndFoucsItemCmb = delegate { };
        /// <summary>
        /// Invoices start as cash. The SelectedType setter ties PaidValue to this choice.
        /// </summary>
        private PaymentType _selectedType = PaymentType.cash;
        /// <summary>
        /// Captured when the instance is built. ClearAsync sets it to the current time again for
        /// each new invoice.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private decimal _totalValue;
        private decimal _totalReduction;
        private decimal _paidValue;
        /// <summary>
        /// Lets a new advanced search cancel the previous one. Each run replaces it with a fresh
        /// source.
        /// </summary>
        private CancellationTokenSource _advancedSearchCancellationTokenSource;
        private string _note;
        /// <summary>
        /// Filled by GetPaymentMethodAsync. PaymentMethodAccounts below is filled by
        /// GetPaymentMethodsOnlyAsync. Both are refilled through Replace rather than reassigned.
        /// </summary>
        private ObservableCollection<KeyValuePair> _paymentAccounts = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _paymentMethodAccounts = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// Holds only the cash customer after LoadAsync, or the invoice's account after
        /// GetSalesInvoiceAsync, until an account search replaces its contents.
        /// </summary>
        private ObservableCollection<CustomerAccountModel> _targetAccounts = new ObservableCollection<CustomerAccountModel>();
        private CustomerAccountModel _selectedTargetAccount;
        private CustomerAccountModel _selectedMarketerAccount;
        private ObservableCollection<CustomerAccountModel> _marketerAccounts = new ObservableCollection<CustomerAccountModel>();
        /// <summary>
        /// Shown only for provider and customer target accounts. The SelectedTargetAccount setter
        /// switches it.
        /// </summary>
        private bool _isMarketerVisible;
        private string _searchTargetAccount;
        private string _searchMarketerAccount;
        #endregion Invoice Properties

        #region Item Properties
        public event Action FastMenuLoaded = delegate { };
        public event Action FastMenuItemsLoaded = delegate { };
        public event Action FastMenuItemsAdded = delegate { };
        public event EventHandler OnItemAdded = delegate { };
        public event EventHandler OnSearchSelectedItemChange = delegate { };
        /// <summary>
        /// The invoice lines. Every invoice total is derived from these rows, so any add, remove or
        /// edit must be followed by the matching Calculate calls.
        /// </summary>
        private ObservableCollection<InputDetailGridRow> _salesDetailRows = new ObservableCollection<InputDetailGridRow>();
        /// <summary>
        /// Results of the name, barcode and advanced searches. SetSelectedItem and
        /// ChangeSelectedItem pick from this list.
        /// </summary>
        private ObservableCollection<SalesModel> _itemRows = new ObservableCollection<SalesModel>();
        /// <summary>
        /// Print flag seeded from settings. When true, each successful create or edit builds a
        /// SalesInvoiceReport from this view model.
        /// </summary>
        private bool _isPrint = ERPSettingProperty.PrintSalesInvoices;
        private SalesModel _selectedItem;
        /// <summary>
        /// Search starts by barcode, which matches the initial visibility flags: the barcode box is
        /// shown and the name box hidden.
        /// </summary>
        private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
        private bool _cmbBarcodeVisibility = true;
        private bool _isListBoxVisible;
        private InputDetailGridRow _selectedSalesDetail;
        private bool _cmbNameVisibility;
        /// <summary>
        /// Invoice-level discount amount, before it is spread over the rows. It is kept apart from
        /// the per-row Reduction values.
        /// </summary>
        private decimal _invoiceReduction;
        private decimal _netValue;

        private string _itemBarcode;
        private InvSalesModel _selectedInventory;
        private ObservableCollection<InvSalesModel> _inventories = new ObservableCollection<InvSalesModel>();
        private bool _canChangeInventory = true;
        /// <summary>
        /// Piece and box stock of the selected row's item. GetItemAvailableQuantityAsync fills
        /// them, and ClearItemQuantity zeroes them when no row is selected.
        /// </summary>
        private decimal _piceAvailableQuantity;
        private int _boxAvailableQuantity;
        private bool _isInventorySelected;
        /// <summary>
        /// Editable copies of the selected row's quantity, price and reduction. The row itself
        /// changes only when OnNewQuantityChange, OnNewPriceChange or OnNewReductionChange applies
        /// them.
        /// </summary>
        private decimal _newQuantity;
        private decimal _newPrice;
        private decimal _newDiscount;
        /// <summary>
        /// Bound to whether the paid amount can be typed. Only deferred invoices enable it.
        /// </summary>
        private bool _isPaidValueEnable;

        /// <summary>
        /// Server id of the invoice being worked on. It is set by the editing constructor or by the
        /// first auto-saved draft, and reset to Guid.Empty after CreateAsync succeeds. While it is
        /// set and Certified is false, CreateAsync certifies that draft instead of creating a new
        /// invoice.
        /// </summary>
        public Guid _salesInvoceId = Guid.Empty;
        private decimal _invoiceReductionPercentage;
        private string _searchItemName;
        private bool _canDisplayItems;
        /// <summary>
        /// The three advanced-search options below are sent with every advanced search. Their
        /// setters also write them back to settings.
        /// </summary>
        private bool _includeZeroQuantities;
        private bool _includeSpace;
        private bool _anyWord;
        /// <summary>
        /// True while an item lookup or advanced search is in flight. A superseded advanced search
        /// leaves it to the newer run.
        /// </summary>
        private bool _isSearching;
        private CancellationTokenSource _searchCancellationTokenSource;
        /// <summary>
        /// Keypad text. KeyBoardHandel builds it up, and it is reset to "0" after a unit change.
        /// </summary>
        private string _strNewQuentity = "0";

        /// <summary>
        /// Completion signal of the latest advanced search. WaitForCurrentSearchAsync hands out its
        /// task so a caller can wait for results before acting on ItemRows.
        /// </summary>
        private TaskCompletionSource<bool> _currentSearchCompletion;
        /// <summary>
        /// Stock of the item being added, fetched by GetItemAvailableQuantityBeforeAddAsync.
        /// OnSelectedItemChange compares it with piece counts of the rows already on the invoice.
        /// </summary>
        private decimal _searchItemAvailableQuantity;
        /// <summary>
        /// Stock of the selected row's item. Quantity and unit changes compare it with piece
        /// counts.
        /// </summary>
        private decimal _selectedInvDetailAvailableQuantity;
        /// <summary>
        /// Switches the cash and payment-method commands from creating to editing.
        /// </summary>
        private bool _isEditProcess;
        /// <summary>
        /// True once the invoice is certified. While it is false, AutoDraftAsync keeps saving
        /// drafts.
        /// </summary>
        private bool _certified;
        /// <summary>
        /// Cleared while a save runs and set back in each save method's finally block. It is
        /// exposed for binding.
        /// </summary>
        private bool _canExcute = true;
        /// <summary>
        /// The invoice loaded for editing. EditAsync takes the id to edit from it, so
        /// GetSalesInvoiceAsync must have succeeded first.
        /// </summary>
        private ExtendOutputModel _invoice;
        /// <summary>
        /// Rows removed since the last load or clear, kept as edit models. Both edit paths send
        /// them as RemovedDetails, and ClearEditeLists empties the list.
        /// </summary>
        private ICollection<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel> _removedInvoiceDetails = new List<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.EditModel>();
        /// <summary>
        /// IMultiPaymentSource — the split payments of the invoice.
        /// </summary>
        public ObservableCollection<MultiPaymentRow> MultiPayments { get; } = new ObservableCollection<MultiPaymentRow>();
        public decimal MultiPaymentsSum => MultiPayments.Sum(p => p.Value);
        /// <summary>
        /// What the split payments still have to cover. For example, PaidValue 100 with payments of
        /// 60 and 25 leaves 15. The value is negative when the payments exceed PaidValue.
        /// </summary>
        public decimal MultiPaymentsRemaining => PaidValue - MultiPaymentsSum;
        /// <summary>
        /// Any split-payment row makes every save model send Payments in addition to the single
        /// payment account.
        /// </summary>
        public bool IsMultiPaymentMode => MultiPayments.Count > 0;
        #endregion Item Properties
        #region Proprtiy View Binding
        public bool IsPrint
        {
            // Changing the flag affects only saves made afterwards. The value is read once per
            // successful save.
            get => _isPrint;
            set
            {
                _isPrint = value;
                OnPropertyChange(this, "IsPrint");
            }
        }
        public bool IncludeZeroQuantities
        {
            get => _includeZeroQuantities;
            set
            {
                _includeZeroQuantities = value;
                // Changing a search option reruns the advanced search for the current text, or
                // clears the results when the text is blank. It then stores the option in
                // settings.
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    // Started without awaiting. AdvancedSearchItemAsync handles its own errors and
                    // cancellation.
                    AdvancedSearchItemAsync().GetAwaiter();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }

                ERPSettingProperty.SalesSearchIncludeZeroQuantity = value;
                OnPropertyChange(this, "IncludeZeroQuantities");
            }
        }

        public bool IncludeSpace
        {
            get => _includeSpace;
            set
            {
                // Follows the same rerun-or-clear rule as IncludeZeroQuantities, but here the
                // change notice is raised before the search starts.
                _includeSpace = value;
                OnPropertyChange(this, "IncludeSpace");
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    AdvancedSearchItemAsync().GetAwaiter();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }

                ERPSettingProperty.SalesSearchIncludeSpace = value;
            }
        }

        public bool AnyWord
        {
            get => _anyWord;
            set
            {
                // Follows the same rerun-or-clear rule and persists the option to settings in the
                // same way.
                _anyWord = value;
                OnPropertyChange(this, "AnyWord");
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    AdvancedSearchItemAsync().GetAwaiter();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
                ERPSettingProperty.SalesSearchAnyWord = value;
            }
        }

        public int itemsCount;

        public int ItemsCount
        {
            get => itemsCount;
            set
            {
                // The setter does not use the assigned value; it recounts ItemRows. It therefore
                // has to be assigned after ItemRows has changed to show the right count.
                itemsCount = ItemRows.Count;
                OnPropertyChange(this, "ItemsCount");
            }
        }

        /// <summary>
        /// Invoice number from the last server save. CreateAsync resets it to 0 once the report is
        /// built.
        /// </summary>
        public int Number { get; set; }
        public decimal NewQuantity
        {
            get => _newQuantity;
            set
            {
                _newQuantity = value;
                OnPropertyChange(this, "NewQuantity");
            }
        }

        public decimal NewPrice
        {
            get => _newPrice;
            set
            {
                // Stored as an absolute value, so an entry of -5 is kept as 5.
                _newPrice = Math.Abs(value);
                OnPropertyChange(this, "NewPrice");
            }
        }

        public decimal NewReduction
        {
            get => _newDiscount;
            set
            {
                _newDiscount = value;
                OnPropertyChange(this, "NewReduction");
            }
        }

        public bool IsWindowEnable
        {
            // Enabled only while a session is active. The setter stores nothing; it only asks the
            // view to read the getter again.
            get => ERPSettingProperty.ActiveSessionId != Guid.Empty;
            set
            {
                OnPropertyChange(this, "IsWindowEnable");
            }
        }

        public PaymentType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                OnPropertyChange(this, "SelectedType");
                // A deferred invoice starts with nothing paid and lets the user type the paid
                // value. Any other type locks the field and pays the full NetValue.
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
        /// Display text of the payment type. ChangeInvoicePaymentType raises its change notice
        /// because this property has no setter.
        /// </summary>
        public string InvoicePaymenType => SelectedType.DisplayName();
        public decimal TotalValue
        {
            get => _totalValue;
            set
            {
                // Totals are rounded to four decimals, so 12.34567 is stored as 12.3457.
                _totalValue = decimal.Round(value, 4);
                OnPropertyChange(this, "TotalValue");
            }
        }

        public decimal TotalReduction
        {
            get => _totalReduction;
            set
            {
                // Kept positive and rounded to four decimals, so -3.5 is stored as 3.5.
                _totalReduction = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(this, "TotalReduction");
            }
        }
        public decimal NetValue
        {
            get => _netValue;
            set
            {
                _netValue = decimal.Round(value, 4);
                OnPropertyChange(this, "NetValue");
                // Setting NetValue resets PaidValue to the full net, except on a deferred invoice,
                // where the entered paid value is kept.
                if (SelectedType != PaymentType.Delayed)
                    PaidValue = NetValue;
            }
        }
        public decimal PaidValue
        {
            get => _paidValue;
            set
            {
                // Rounded like the totals. CreateAsync and EditAsync reject a value below zero or
                // above NetValue.
                _paidValue = decimal.Round(value, 4);
                OnPropertyChange(this, "PaidValue");
            }
        }
        public bool IsPaidValueEnable
        {
            get
            {
                return _isPaidValueEnable;
            }
            set
            {
                _isPaidValueEnable = value;
                OnPropertyChange(this, "IsPaidValueEnable");
            }
        }
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange(this, "Date");
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChange(this, "Note");
            }
        }

        /// <summary>
        /// Setting the percentage alone changes no amounts. Only the InvoiceReduction setter
        /// derives it and redistributes the discount.
        /// </summary>
        public decimal InvoiceReductionPercentage
        {
            get => _invoiceReductionPercentage;
            set
            {
                _invoiceReductionPercentage = value;
                OnPropertyChange(this, "InvoiceReductionPercentage");
            }
        }

        /// <summary>
        /// Raised with the candidates when several items share a scanned barcode and none matches
        /// the text exactly. SetSelectedItem resolves a chosen key against ItemRows, which holds
        /// the same candidates.
        /// </summary>
        public event EventHandler<ObservableCollection<KeyValuePair>> OpenItemsSameBarcodeView = delegate { };
        public decimal InvoiceReduction
        {
            get => _invoiceReduction;
            set
            {
                // With no total there is nothing to discount, so the amount is forced to zero.
                // Otherwise TotalValue 200 and a reduction of 15 give 7.5 percent, which is
                // written straight into the field.
                _invoiceReduction = TotalValue != 0 ? decimal.Round(Math.Abs(value), 4) : 0.000m;
                OnPropertyChange(this, "InvoiceReduction");
                _invoiceReductionPercentage = TotalValue != 0 ? _invoiceReduction / TotalValue * 100 : 0.000m;
                OnPropertyChange(this, nameof(InvoiceReductionPercentage));
                // Spreads the new amount over the rows and recomputes TotalReduction and NetValue.
                // Through the NetValue setter, this also resets PaidValue on a non-deferred
                // invoice.
                OnInvoiceReductionChange();
            }
        }
        public ObservableCollection<KeyValuePair> PaymentAccounts
        {
            get { return _paymentAccounts; }
            set
            {
                _paymentAccounts = value;
                OnPropertyChange(this, "PaymentAccounts");

            }
        }
        public ObservableCollection<KeyValuePair> PaymentMethodAccounts
        {
            get { return _paymentMethodAccounts; }
            set
            {
                _paymentMethodAccounts = value;
                OnPropertyChange(this, "PaymentMethodAccounts");
            }
        }

        public ObservableCollection<CustomerAccountModel> TargetAccounts
        {
            get { return _targetAccounts; }
            set
            {
                _targetAccounts = value;
                OnPropertyChange(this, "TargetAccounts");
            }
        }

        public CustomerAccountModel SelectedTargetAccount
        {
            get { return _selectedTargetAccount; }
            set
            {
                _selectedTargetAccount = value;
                OnPropertyChange(this, "SelectedTargetAccount");
                // Providers and customers may have a marketer, so the marketer picker is shown for
                // them. Other account types hide it and drop any loaded marketers. A null
                // selection leaves the visibility as it was.
                if (SelectedTargetAccount != null)
                {
                    if (SelectedTargetAccount.Type == AccountType.Provider || SelectedTargetAccount.Type == AccountType.Customer)
                    {
                        IsMarketerVisible = true;
                    }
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
            get { return _marketerAccounts; }
            set
            {
                _marketerAccounts = value;
                OnPropertyChange(this, "MarketerAccounts");
            }
        }

        public CustomerAccountModel SelectedMarketerAccount
        {
            get { return _selectedMarketerAccount; }
            set
            {
                _selectedMarketerAccount = value;
                OnPropertyChange(this, "SelectedMarketerAccount");
            }
        }

        public bool IsMarketerVisible
        {
            get => _isMarketerVisible;
            set
            {
                _isMarketerVisible = value;
                OnPropertyChange(this, "IsMarketerVisible");
            }
        }

        public ObservableCollection<InvSalesModel> Inventories
        {
            get => _inventories;
            set
            {
                _inventories = value;
                OnPropertyChange(this, "Inventories");
            }
        }

        public InvSalesModel SelectedInventory
        {
            get => _selectedInventory;
            set
            {
                _selectedInventory = value;
                OnPropertyChange(this, "SelectedInventory");
                // A chosen inventory enables item entry and raises SelectAndFoucsItemCmb. Clearing
                // it disables item entry.
                if (SelectedInventory != null)
                {
                    IsInventorySelected = true;
                    OnSelectAndFoucsItemCmb();
                }
                else
                {
                    IsInventorySelected = false;
                }
            }
        }

        /// <summary>
        /// Bound lock on the inventory picker. CheckCanChangeInventory recomputes it whenever rows
        /// are added or removed.
        /// </summary>
        public bool CanChangeInventory
        {
            get => _canChangeInventory;
            set
            {
                _canChangeInventory = value;
                OnPropertyChange(this, nameof(CanChangeInventory));
            }
        }

        public decimal PiceAvailableQuantity
        {
            get => _piceAvailableQuantity;
            set
            {
                _piceAvailableQuantity = value;
                OnPropertyChange(this, nameof(PiceAvailableQuantity));
            }
        }
        public int BoxAvailableQuantity
        {
            get => _boxAvailableQuantity;
            set
            {
                _boxAvailableQuantity = value;
                OnPropertyChange(this, nameof(BoxAvailableQuantity));
            }
        }
        public ObservableCollection<InputDetailGridRow> SalesDetailRows
        {
            get { return _salesDetailRows; }
            set
            {
                _salesDetailRows = value;
                OnPropertyChange(this, "SalesDetailRows");
            }
        }
        public InputDetailGridRow SelectedSalesDetail
        {
            get => _selectedSalesDetail;
            set
            {
                _selectedSalesDetail = value;
                OnPropertyChange(this, "SelectedSalesDetail");
                // IsDecimalQuantityEnabled depends on the selected row's unit, so it is announced
                // again with every selection.
                OnPropertyChange(this, nameof(IsDecimalQuantityEnabled));
                if (SelectedSalesDetail != null)
                {
                    // Copies the row's values into the edit fields, then fetches the item's stock
                    // without awaiting. A null selection clears the cached stock instead.
                    NewQuantity = SelectedSalesDetail.Quantity;
                    NewPrice = SelectedSalesDetail.Price;
                    NewReduction = SelectedSalesDetail.Reduction;
                    OnItemAdded?.Invoke(this, null);
                    OnSelectedSalesDetailChange().GetAwaiter();
                }
                else
                {
                    ClearItemQuantity().GetAwaiter();
                }
            }
        }

        public ObservableCollection<SalesModel> ItemRows
        {
            get { return _itemRows; }
            set
            {
                _itemRows = value;
                OnPropertyChange(this, "ItemRows");
            }
        }
        public SalesModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChange(this, "SelectedItem");
            }
        }
        public bool IsListBoxVisible
        {
            get => _isListBoxVisible;
            set
            {
                _isListBoxVisible = value;
                OnPropertyChange(this, "IsListBoxVisible");
            }
        }
        public bool IsInventorySelected
        {
            get => _isInventorySelected;
            set
            {
                _isInventorySelected = value;
                OnPropertyChange(this, "IsInventorySelected");
            }
        }

        public bool CanDisplayItems
        {
            get => _canDisplayItems;
            set
            {
                _canDisplayItems = value;
                OnPropertyChange(this, nameof(CanDisplayItems));
            }
        }

        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                OnPropertyChange(this, "IsSearching");
            }
        }
        public string SearchTargetAccount
        {
            get => _searchTargetAccount;
            set
            {
                _searchTargetAccount = value;
                OnPropertyChange(this, "SearchTargetAccount");
                // Each non-blank change starts an account search without awaiting. Clearing the
                // text keeps the current list.
                if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
                {
                    OnSearchTargetAccountChange().GetAwaiter();
                }
            }
        }
        public string SearchMarketerAccount
        {
            get => _searchMarketerAccount;
            set
            {
                _searchMarketerAccount = value;
                OnPropertyChange(this, "SearchMarketerAccount");
                if (!string.IsNullOrWhiteSpace(SearchMarketerAccount))
                {
                    OnSearchMarketerAccountChange().GetAwaiter();
                }
            }
        }

        public string SearchItemName
        {
            get => _searchItemName;
            set
            {
                _searchItemName = value;
                OnPropertyChange(this, nameof(SearchItemName));
                // Every non-blank change starts a debounced advanced search. Blank text empties
                // the results at once.
                if (!string.IsNullOrWhiteSpace(SearchItemName))
                {
                    AdvancedSearchItemAsync().GetAwaiter();
                }
                else
                {
                    ItemRows.Clear();
                    CanDisplayItems = false;
                }
            }
        }
        private string _searchNameOrBarcode;
        public string SearchNameOrBarcode
        {
            get => _searchNameOrBarcode; set
            {
                _searchNameOrBarcode = value;
                OnPropertyChange(this, "SearchNameOrBarcode");
                if (!string.IsNullOrWhiteSpace(SearchNameOrBarcode))
                {
                    // Skips the search when the text equals the selected item's name, for example
                    // when the box is showing the item just chosen.
                    if (SearchNameOrBarcode != SelectedItem?.Item.Value)
                    {
                        OnSearchNameOrBarcodeChange().GetAwaiter();
                    }
                }
                // Blank text hides and empties the result list. ClearItemRowsAsync relies on this
                // by assigning an empty string.
                if (string.IsNullOrWhiteSpace(SearchNameOrBarcode))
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
                OnPropertyChange(this, "ItemBarcode");
            }
        }
        public ProductSearch SelectedProductSearch
        {
            get => _selectedProductSearch;
            set
            {
                _selectedProductSearch = value;
                // Exactly one of the two search boxes is visible at a time.
                if (SelectedProductSearch == ProductSearch.ByBarcode)
                {
                    CmbBarcodeVisibility = true;
                    CmbNameVisibility = false;
                    // این برای اینه که با تغییر نوع جستجو، Focus ایی که از TextBox به آیتم‌ها تغییر کرده (وقتی متن باکس ریستارت می‌شه)، برگرده به خود TextBox
                    OnCreateInvoiceComplete();
                }
                else
                {
                    CmbNameVisibility = true;
                    CmbBarcodeVisibility = false;
                    // این برای اینه که با تغییر نوع جستجو، Focus ایی که از TextBox به آیتم‌ها تغییر کرده (وقتی متن باکس ریستارت می‌شه)، برگرده به خود TextBox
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
                OnPropertyChange(this, "CmbBarcodeVisibility");
            }
        }
        public bool CmbNameVisibility
        {
            get => _cmbNameVisibility;
            set
            {
                _cmbNameVisibility = value;
                OnPropertyChange(this, "CmbNameVisibility");
            }
        }

        public string StrNewQuentity
        {
            get => _strNewQuentity;
            set
            {
                _strNewQuentity = value;
                OnPropertyChange(this, nameof(StrNewQuentity));
            }
        }

        public bool CanExcute
        {
            get { return _canExcute; }
            set
            {
                _canExcute = value;
                OnPropertyChange(this, nameof(CanExcute));
            }
        }

        /// <summary>
        /// True only when the selected row uses a one-piece unit, so fractional quantities such as
        /// 1.5 are offered only in pieces. First expects the row's unit to be among its
        /// MeasureUnites.
        /// </summary>
        public bool IsDecimalQuantityEnabled => SelectedSalesDetail != null && SelectedSalesDetail.MeasureUnites.First(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).PiceQuantity == 1;

        public bool IsEditProcess
        {
            get => _isEditProcess;
            set
            {
                _isEditProcess = value;
                OnPropertyChange(this, nameof(IsEditProcess));
                // VisibilityEditProcess is derived from this flag, so both are announced.
                OnPropertyChange(this, nameof(VisibilityEditProcess));
            }
        }

        public bool VisibilityEditProcess => !IsEditProcess;

        public bool Certified
        {
            get => _certified;
            set
            {
                _certified = value;
                OnPropertyChange(this, nameof(Certified));
                // IsDraft is the inverse of this flag, so both are announced together.
                OnPropertyChange(this, nameof(IsDraft));
            }
        }

        public bool IsDraft => !Certified;

        #endregion Proprtiy View Binding

        #region FastMenu properties

        private ObservableCollection<IxdaLor.ERP.Core.Models.FastMenus.OutputModel> _fastMenus = new ObservableCollection<IxdaLor.ERP.Core.Models.FastMenus.OutputModel>();
        private ObservableCollection<SalesModel> _fastMenuItems = new ObservableCollection<SalesModel>();

        public ObservableCollection<IxdaLor.ERP.Core.Models.FastMenus.OutputModel> FastMenus
        {
            get => _fastMenus;
            set
            {
                _fastMenus = value;
                // Assigning a non-null list raises FastMenuLoaded before the change notice, so
                // handlers already read the new list through the property.
                if (FastMenus != null)
                {
                    OnFastMenuLoaded();
                }
                OnPropertyChange(this, nameof(FastMenus));
            }
        }

        public ObservableCollection<SalesModel> FastMenuItems
        {
            get => _fastMenuItems;
            set
            {
                _fastMenuItems = value;
                // Assigning a non-null list raises FastMenuItemsLoaded in the same way.
                // GetItemsByFastMenuIdAsync uses this by assigning a new collection.
                if (FastMenuItems != null)
                {
                    OnFastMenuItemsLoaded();
                }
                OnPropertyChange(this, nameof(FastMenuItems));
            }
        }

        /// <summary>
        /// Both flags compare the stored setting with FastMenuDisplayType. They are read on access
        /// and never raise change notices.
        /// </summary>
        public bool IsFastMenuBuiltIn => ERPSettingProperty.SelectedFastMenuType == (int)FastMenuDisplayType.BuiltIn;

        public bool IsFastMenuSeparate => ERPSettingProperty.SelectedFastMenuType == (int)FastMenuDisplayType.Separate;

        #endregion

        #region Commands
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
        /// Token for the current unsaved invoice. The save commands capture it before running, and
        /// a save goes ahead only if the token still matches, so a call captured before ClearAsync
        /// renewed it does nothing.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        #endregion

        #region ctor
        private readonly ERPServices _services;
        private readonly IMediator _mediator;
        #endregion
        /// <summary>
        /// Builds a view model for a new invoice. _salesInvoceId stays Guid.Empty until the first
        /// draft is saved. _services is used for messages, error logging and opening application
        /// scopes.
        /// </summary>
        public SecondFormViewModel(IWindow window, IMediator mediator)
        {
            _services = new ERPServices(window);
            _mediator = mediator;
            // Save, edit and remove commands depend on the AddSaleInvoice permission. The
            // navigation, keypad and fast-menu commands are built without a condition.
            RemoveSalesDetailRowCommand = new(RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new(SafeCreateWithCashAsync, CanCreate);
            PaymentMethodCommand = new(SafeCreateWithPaymentMethodAsync, CanCreate);
            ChangeInvoicePaymentTypeCommand = new(ChangeInvoicePaymentType, () => true);
            ChangeSelectedSalesDetailCommand = new(ChangeSelectedSalesDetailAsync);
            ChangeSelectedSalesDetailQuantityCommand = new(ChangeSelectedSalesDetailQuantityAsync);
            KeyBoardCommand = new(KeyBoardHandel);
            AddFastMenuItemToInvoiceCommand = new(AddFastMenuItemToInvoice);
            EditCommand = new(SafeEditAsync, CanCreate);
            IdempotentId = Guid.NewGuid();
        }

        /// <summary>
        /// Same wiring as the first constructor, plus the id of an existing invoice for
        /// GetSalesInvoiceAsync to load. IsEditProcess is not set here.
        /// </summary>
        public SecondFormViewModel(Guid salesInvoceId, IWindow window, IMediator mediator)
        {
            _services = new ERPServices(window);
            _mediator = mediator;
            RemoveSalesDetailRowCommand = new(RemoveSalesDetailRowAsync, CanCreate);
            CashCommand = new(SafeCreateWithCashAsync, CanCreate);
            PaymentMethodCommand = new(SafeCreateWithPaymentMethodAsync, CanCreate);
            ChangeInvoicePaymentTypeCommand = new(ChangeInvoicePaymentType, () => true);
            ChangeSelectedSalesDetailCommand = new(ChangeSelectedSalesDetailAsync);
            ChangeSelectedSalesDetailQuantityCommand = new(ChangeSelectedSalesDetailQuantityAsync);
            KeyBoardCommand = new(KeyBoardHandel);
            AddFastMenuItemToInvoiceCommand = new(AddFastMenuItemToInvoice);
            EditCommand = new(SafeEditAsync, CanCreate);
            _salesInvoceId = salesInvoceId;
            IdempotentId = Guid.NewGuid();
        }
        #endregion
        #region Methods

        #region Events
        protected virtual void OnPaymentMethodLoaded()
        {
            PaymentMethodLoaded.Invoke();
        }
        protected virtual void OnRemoveSalesDetailRowComplete()
        {
            RemoveSalesDetailRowComplete.Invoke();
        }
        protected virtual void OnFastMenuLoaded()
        {
            FastMenuLoaded.Invoke();
        }
        protected virtual void OnFastMenuItemsLoaded()
        {
            FastMenuItemsLoaded.Invoke();
        }
        protected virtual void OnFastMenuItemsAdded()
        {
            FastMenuItemsAdded.Invoke();
        }
        #endregion

        #region Load
        public async Task LoadAsync()
        {
            // Nothing loads without an open session.
            if (!_services.IsSessionOpen())
            {
                return;
            }
            try
            {
                Response<PreLoadModel> response;
                // The application scope is disposed before the response is read. Every server call
                // in this class follows this pattern.
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.LoadAsync();
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // A new invoice starts on the cash customer only, with the default inventory
                // selected. These assignments run the marketer and inventory setter logic.
                TargetAccounts = new(new List<CustomerAccountModel>() { response.Model.CashCustomer });
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                // Guid.Empty when the preload has no default payment method. In that case drafts
                // use the treasury account.
                _defaultPaymentAccountId = response.Model.DefaultPaymentMethod?.Key ?? Guid.Empty;
                Inventories = new(response.Model.Inventories);
                SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();
                FastMenus = new(response.Model.FastMenus);

                // With no rows this assigns null, which clears the cached stock figures.
                SelectedSalesDetail = SalesDetailRows.LastOrDefault();
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / LoadAsync", null, e);
            }
        }

        public async Task GetSalesInvoiceAsync()
        {
            try
            {
                Response<PreLoadModel> response;
                Response<ExtendOutputModel> responseObj;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.LoadAsync();
                    // Both calls share one scope. The preload supplies the inventories, and the
                    // second call supplies the invoice itself.
                    responseObj = await app.SalesInvoices.GetSalesInvoiceAsync(_salesInvoceId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                if (!responseObj.IsValid)
                {
                    _services.DisplayMessage(responseObj);
                    return;
                }
                // Kept so EditAsync can read the invoice id later.
                _invoice = responseObj.Model;
                var outputModel = responseObj.Model;
                Certified = outputModel.IsCertified;
                Inventories = new(response.Model.Inventories);
                // The default inventory is selected here, as in LoadAsync.
                SelectedInventory = Inventories.Where(i => i.IsDefault).FirstOrDefault();
                // The payment type is set before the totals, so the NetValue setter sees the
                // invoice's real type.
                SelectedType = outputModel.SelectedType;
                Date = outputModel.Date;
                Note = outputModel.Note;
                TargetAccounts = new(new List<CustomerAccountModel>() { outputModel.SelectedTargetAccount });
                SelectedTargetAccount = TargetAccounts.FirstOrDefault();
                if (outputModel.SelectedMarketerAccount != null)
                {
                    MarketerAccounts = new(new List<CustomerAccountModel>() { outputModel.SelectedMarketerAccount });
                    SelectedMarketerAccount = MarketerAccounts.FirstOrDefault();
                }
                TotalValue = outputModel.TotalValue;
                TotalReduction = outputModel.TotalReduction;
                NetValue = outputModel.NetValue;
                PaidValue = outputModel.PaidValue;

                // Each stored detail becomes a grid row carrying its saved totals. No Calculate
                // method runs on them before the discount step below.
                SalesDetailRows = new(outputModel.InvoiceDetails.Select(sd => new InputDetailGridRow
                {
                    Id = sd.Id,
                    Item = sd.Item,
                    MeasureUnites = sd.MeasureUnites,
                    MeasureUnit = new()
                    {
                        Key = sd.MeasureUnit.Key,
                        Value = sd.MeasureUnit.Value
                    },
                    Quantity = sd.Quantity,
                    Price = sd.Price,
                    TotalPrice = sd.TotalPrice,
                    Reduction = sd.Reduction,
                    InvoicePercentageReduction = sd.InvoicePercentageReduction,
                    NetValue = sd.NetValue

                }).ToList());
                SelectedSalesDetail = SalesDetailRows.LastOrDefault();

                var totalSalesDetailReduction = SalesDetailRows.Sum(sd => sd.Reduction);
                // The invoice-level discount is whatever TotalReduction leaves after the row
                // discounts: a total of 25 with row discounts of 6 and 4 gives 15. Assigning it
                // redistributes the discount and recomputes NetValue, which resets PaidValue on
                // non-deferred invoices, so the next line restores the stored paid value.
                InvoiceReduction = TotalReduction - totalSalesDetailReduction;
                PaidValue = outputModel.PaidValue;
                // The edit session starts with no removed rows.
                ClearEditeLists();
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetSalesInvoiceAsync ", null, e);
            }
        }
        #endregion
        #region Create and Edit
        public event EventHandler OnEditeInvoiceSucceded = delegate { };
        private async Task SafeCreateWithCashAsync()
        {
            // Captures IdempotentId before handing the work to SafeExcuteAsync.
            // CreateWithCashAsync compares it again when it runs.
            Guid idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(
               async (idempotentId) => await CreateWithCashAsync(idempotentId),
             idempotentId
             );
        }
        private async Task CreateWithCashAsync(Guid idempotentId)
        {
            // A token captured before ClearAsync renewed IdempotentId is stale, so the call
            // returns without saving.
            if (idempotentId != IdempotentId)
            {
                return;
            }
            // Cash sales are booked to the treasury account. Without one configured, nothing is
            // saved and a message is shown.
            if (_treasuryAccountId != Guid.Empty)
            {
                // CanExcute is set back in the finally block of CreateAsync or EditAsync.
                CanExcute = false;
                if (IsEditProcess)
                {
                    // In edit mode the cash button edits the loaded invoice with the treasury
                    // account as its payment account.
                    await EditAsync(idempotentId, _treasuryAccountId);
                }
                else
                {
                    await CreateAsync(_treasuryAccountId);
                }
            }
            else
            {
                _services.DisplayMessage(Messages.NoApprovedTreasury);
            }
        }
        private async Task SafeCreateWithPaymentMethodAsync(Guid paymentMethodId)
        {
            Guid idempotentId = IdempotentId;
            // Edit mode goes straight to EditAsync with the chosen method. Otherwise
            // CreateWithPaymentMethodAsync runs. Both targets check the captured token.
            if (IsEditProcess)
            {
                await _services.SafeExcuteAsync(async (idempotentId, paymentMethodId) => await EditAsync(idempotentId, paymentMethodId),
                    idempotentId, paymentMethodId
         );
            }
            else
            {
                await _services.SafeExcuteAsync((idempotentId, paymentMethodId) => CreateWithPaymentMethodAsync(idempotentId, paymentMethodId),
                    idempotentId, paymentMethodId
);
            }
        }
        private async Task CreateWithPaymentMethodAsync(Guid idempotentId, Guid paymentMethodId)
        {
            if (idempotentId != IdempotentId)
            {
                return;
            }
            CanExcute = false;
            await CreateAsync(paymentMethodId);
            // Both events are raised whether CreateAsync saved the invoice or stopped at a
            // validation check.
            OnCreateInvoiceComplete();
            OnRemoveSalesDetailRowComplete();
        }
        protected virtual void OnCreateInvoiceComplete()
        {
            CreateInvoiceComplete.Invoke();
        }
        protected virtual void OnSelectAndFoucsItemCmb()
        {
            SelectAndFoucsItemCmb.Invoke();
        }
        private async Task CreateAsync(Guid paymentAccountId)
        {
            InputModel model = new();
            try
            {
                if (!_services.IsSessionOpen())
                {
                    return;
                }
                // The checks run in order and stop at the first failure with its message: target
                // account, at least one row, reduction not above total, net not negative, and paid
                // value between 0 and NetValue.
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

                // Fills the same fields as BuildInputModel. SelectedInventory must be set at this
                // point.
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
                model.InvoiceDetails = SalesDetailRows.ToModels();
                model.DirectSellingCommission = _directSellingCommission;
                model.OrdersCommission = _ordersCommission;
                model.JumletAljumlaCommission = _jumletAljumlaCommission;
                model.JumlaCommission = _jumlaCommission;
                model.SectoralCommission = _sectoralCommission;
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                model.CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType;
                model.IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater;
                // Split payments are sent only when at least one exists.
                if (IsMultiPaymentMode)
                {
                    model.Payments = MultiPayments.Select(p => new PaymentInputModel
                    {
                        PaymentAccountId = p.PaymentAccountId,
                        Value = p.Value
                    }).ToList();
                }

                Response<KeyValuePair<int, string>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    // A draft saved by AutoDraftAsync is certified in place with the full model.
                    // Otherwise a new invoice is created directly.
                    if (!Certified && _salesInvoceId != Guid.Empty)
                    {
                        response = await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId);
                    }
                    else
                    {
                        response = await app.SalesInvoices.CreateAsync(model);
                    }
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The reply's key is the invoice number and its value the payment account name.
                // Both are set, along with Certified, before the report is built, and ClearAsync
                // runs only afterwards.
                Number = response.Model.Key;
                PaymentAccountName = response.Model.Value;
                Certified = true;

                if (IsPrint)
                {
                    new SalesInvoiceReport(this);
                }
                // ClearAsync renews IdempotentId and empties the invoice. The draft id, Certified
                // and the number are then reset, so the next added row starts a new draft.
                await ClearAsync();
                _salesInvoceId = Guid.Empty;
                Certified = false;
                Number = 0;
                // The server's success message is shown only after the screen has been cleared.
                _services.DisplayMessage(response.Message);

                OnRemoveSalesDetailRowComplete();
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / CreateAsync", model, e);
            }
            finally
            {
                // Saving is enabled again on every exit path, including the validation returns.
                CanExcute = true;
            }
        }
        private async Task AutoDraftAsync()
        {
            // Certified invoices are never saved as drafts again.
            if (Certified)
            {
                return;
            }
            // Creates the draft the first time, then keeps editing it. It runs after rows are
            // added by scan, by search, or through the public add methods.
            if (_salesInvoceId == Guid.Empty)
            {
                await CreateUncertifiedAsync();
            }
            else
            {
                await EditUncertifiedAsync();
            }
        }

        private InputModel BuildInputModel(Guid paymentAccountId)
        {
            // Snapshot of the current invoice for a draft create call. SelectedInventory must be
            // set.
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
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater
            };
            if (IsMultiPaymentMode)
            {
                model.Payments = MultiPayments.Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList();
            }
            return model;
        }

        private async Task CreateUncertifiedAsync()
        {
            // These checks return silently, with no message, because item entry triggers this
            // method rather than a save button.
            if (SelectedTargetAccount == null)
            {
                return;
            }
            if (SalesDetailRows.Count == 0)
            {
                return;
            }
            if (SelectedInventory == null)
            {
                return;
            }
            if (TotalReduction > TotalValue)
            {
                return;
            }

            // Payment account order: the default payment method, then the treasury account,
            // otherwise Guid.Empty.
            var paymentAccountId = _defaultPaymentAccountId != Guid.Empty ? _defaultPaymentAccountId : _treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty;
            var model = BuildInputModel(paymentAccountId);
            try
            {
                CanExcute = false;
                Response<KeyValuePair<int, Guid>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.CreateUncertifiedAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // The reply's value is the new draft id. From now on AutoDraftAsync edits that
                // invoice instead of creating another.
                Number = response.Model.Key;
                _salesInvoceId = response.Model.Value;
                Certified = false;
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / CreateUncertifiedAsync", model, e);
                return;
            }
            finally
            {
                CanExcute = true;
            }
        }

        private async Task EditUncertifiedAsync()
        {
            // Needs an existing draft id. It sends the current rows together with any removed
            // rows.
            if (_salesInvoceId == Guid.Empty)
            {
                return;
            }
            if (SelectedTargetAccount == null)
            {
                return;
            }
            if (SalesDetailRows.Count == 0)
            {
                return;
            }
            if (SelectedInventory == null)
            {
                return;
            }
            if (TotalReduction > TotalValue)
            {
                return;
            }

            // Uses the same payment account fallback as CreateUncertifiedAsync.
            var paymentAccountId = _defaultPaymentAccountId != Guid.Empty ? _defaultPaymentAccountId : _treasuryAccountId != Guid.Empty ? _treasuryAccountId : Guid.Empty;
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
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType,
                Note = Note,
                Type = SelectedType,
                PaymentAccountId = paymentAccountId
            };
            // Split payments are included on the same rule as the create models.
            if (IsMultiPaymentMode)
            {
                model.Payments = MultiPayments.Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList();
            }
            try
            {
                CanExcute = false;
                Response<Guid> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.EditUncertifiedAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / EditUncertifiedAsync", model, e);
                return;
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Fills PaymentAccounts from its own server call. PaymentMethodLoaded is raised only after
        /// a valid reply.
        /// </summary>
        public async Task GetPaymentMethodAsync()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetPaymentMethodAsync();
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                PaymentAccounts.Replace(response.Model);
                OnPaymentMethodLoaded();
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetPaymentMethodAsync", null, e);
            }
        }

        /// <summary>
        /// Fills PaymentMethodAccounts, a list separate from PaymentAccounts, and raises the same
        /// loaded event.
        /// </summary>
        public async Task GetPaymentMethodsOnlyAsync()
        {
            try
            {
                Response<IEnumerable<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetPaymentMethodsOnlyAsync();
                }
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
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetPaymentMethodsOnlyAsync", null, e);
            }
        }

        private async Task SafeEditAsync(Guid paymentMethodId)
        {
            // Uses the same token capture as the create commands, but for editing.
            Guid idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(async (idempotentId, paymentMethodId) =>
            await EditAsync(idempotentId, paymentMethodId),
            idempotentId, paymentMethodId
   );
        }
        private async Task EditAsync(Guid idempotentId, Guid paymentMethodId)
        {
            if (idempotentId != IdempotentId)
            {
                return;
            }
            // Saving is disabled before validation, so the finally block re-enables it even when a
            // check fails.
            CanExcute = false;
            EditModel model = new();
            try
            {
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

                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectTargetAccount);
                    return;
                }
                // Edits the invoice loaded by GetSalesInvoiceAsync. RemovedDetails carries the
                // rows deleted since then.
                model.Id = _invoice.Id;
                model.TargetAccount = SelectedTargetAccount;
                model.InventoryId = SelectedInventory.Id;
                model.UserId = _currentUser.Id;
                model.TotalValue = TotalValue;
                model.TotalReduction = TotalReduction;
                model.NetValue = NetValue;
                model.PaidValue = PaidValue;
                model.InvoiceDetails = SalesDetailRows.ToEditModels();
                model.RemovedDetails = _removedInvoiceDetails;
                model.DirectSellingCommission = _directSellingCommission;
                model.OrdersCommission = _ordersCommission;
                model.JumletAljumlaCommission = _jumletAljumlaCommission;
                model.JumlaCommission = _jumlaCommission;
                model.SectoralCommission = _sectoralCommission;
                model.Date = Date;
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                model.CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType;
                model.Type = SelectedType;
                model.Note = Note;
                // The chosen method, or the treasury account when reached through the cash button,
                // becomes the payment account.
                model.PaymentAccountId = paymentMethodId;
                if (IsMultiPaymentMode)
                {
                    model.Payments = MultiPayments.Select(p => new PaymentInputModel
                    {
                        PaymentAccountId = p.PaymentAccountId,
                        Value = p.Value
                    }).ToList();
                }
                Response<string> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.EditAsync(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                PaymentAccountName = response.Model;
                // On success the report is printed if enabled, then OnEditeInvoiceSucceded is
                // raised. Unlike after a create, the invoice is not cleared here.
                if (IsPrint)
                {
                    new SalesInvoiceReport(this);
                }
                _services.DisplayMessage(response.Message);
                OnEditeInvoiceSucceded.Invoke(this, new());
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / FormViewModel / EditAsync", model, e);
            }
            finally
            {
                CanExcute = true;
            }
        }
        #endregion

        #region Search Data
        private async Task OnSearchTargetAccountChange()
        {
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    // Runs for each non-blank change of SearchTargetAccount. The results are
                    // written into the existing collection with Replace.
                    response = await app.SalesInvoices.SearchAccountsAsync(SearchTargetAccount);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                TargetAccounts.Replace(response.Model);
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, e);
            }
        }

        private async Task OnSearchMarketerAccountChange()
        {
            try
            {
                Response<IEnumerable<CustomerAccountModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    // Works like the target-account search, for marketers.
                    response = await app.SalesInvoices.SearchMarketerAccountsAsync(SearchMarketerAccount);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                MarketerAccounts.Replace(response.Model);
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / OnSearchMarketerAccountChange ", SearchMarketerAccount, e);
            }
        }

        /// <summary>
        /// Returns true when the scan was handled, which includes shown errors and the multi-match
        /// chooser. It returns false only when no item was found. Codes that start with the
        /// configured weight prefix go to HandelWeightItemAsync instead.
        /// </summary>
        public async Task<bool> GetItemByBarCodeAsync()//البحث بالمسح
        {
            // The configured prefix is converted to text and matched at the start of
            // SearchItemName.
            var isWeightItem = SearchItemName.StartsWith((ERPSettingProperty.BeginningNumberOfBarcode).ToString());
            if (!isWeightItem)
            {
                try
                {
                    IsSearching = true;
                    // SelectedItem is cleared first so that a failed lookup cannot add the
                    // previous item.
                    SelectedItem = null;
                    Response<IEnumerable<SalesModel>> response;
                    using (var app = await _services.InitializeAsync(enableTracking: false))
                    {
                        response = await app.SalesInvoices.GetItemByBarCodeAsync(SearchItemName, SelectedInventory.Id);
                    }
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return true;
                    }

                    if (response.Model.Count() == 1)
                    {
                        // لم بار كود تعمل عندما يكون عندي صنف واحد عند البحث عن صنف عن طريق ال
                        SelectedItem = response.Model.FirstOrDefault();
                    }
                    else if (response.Model.Count() > 1)  // لم بار كود بتشتغل عندما يكون متعلي اكثر من صنف له نفس الباركود
                    {
                        // When several items share one barcode, an item whose name equals the
                        // typed text (trimmed, case-insensitive) wins. Otherwise the candidates go
                        // to ItemRows and the chooser event.
                        var selectItem = response.Model.FirstOrDefault((m) => string.Equals(m.Item.Value?.Trim(), SearchItemName?.Trim(), StringComparison.OrdinalIgnoreCase));
                        if (selectItem != null)
                        {
                            SelectedItem = selectItem;
                        }
                        else
                        {
                            ItemRows.Replace(response.Model);
                            OpenItemsSameBarcodeView(this, response.Model.ConverSalesModelToKeyValuePair());
                            return true;
                        }
                    }

                    // A found item goes through the same add path as a search pick.
                    if (SelectedItem != null)
                    {
                        await OnSelectedItemChange(); ;
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetItemByBarCodeAsync ", SearchNameOrBarcode, e);
                    return true;
                }
                finally { IsSearching = false; }
            }
            else
            {
                return await HandelWeightItemAsync();
            }
        }

        private async Task<bool> HandelWeightItemAsync()
        {
            // BarcodeReader splits the scanned code into an item barcode and a quantity. On
            // failure its error is shown and the scan counts as handled.
            var (success, barcode, quantity, error) = Helpers.BarcodeReader.ReadWeightItemBarcode(SearchItemName);
            if (!success)
            {
                _services.DisplayMessage(error);
                OnSelectAndFoucsItemCmb();
                return true;
            }
            try
            {
                Response<IEnumerable<SalesModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetItemByBarCodeAsync(barcode, SelectedInventory.Id);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return true;
                }

                // لم بار كود تعمل عندما يكون عندي صنف واحد عند البحث عن صنف عن طريق ال
                SelectedItem = response.Model.Count() == 1 ? response.Model.FirstOrDefault() : null;
                // Only a lookup with exactly one match is used; zero or several matches count as
                // not found.
                if (SelectedItem == null)
                {
                    return false;
                }

                var salesDetailRow = CreateWeightSalesDetailRowBySelectedItem(quantity);
                // A row for the same item and unit absorbs the scanned quantity, so 0.75 added to
                // 1.5 gives 2.25.
                if (IsDetailRowExist(salesDetailRow))
                {
                    var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
                    detailRow.Quantity += quantity;
                    // Recompute order: row total and net, invoice total, redistributed invoice
                    // discount, the row's net again with its new share, then the invoice net.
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
                    // Lot picks for the new weight-scanned row.
                    await BatchSelectionDialog.TryAttachBatchPicksAsync(
                        _services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                    // Once the row joins the list, the totals are recomputed, the inventory picker
                    // locks, and AutoDraftAsync saves the draft.
                    SalesDetailRows.Add(salesDetailRow);
                    CalculateInvoiceTotalValue();
                    DistributionInvoiceDiscountOnSalesDetailRows();
                    CalculateInvoiceNetValue();
                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();
                    await ClearItemRowsAsync();
                    DisplayNotifyRow();
                    CheckCanChangeInventory();
                    await AutoDraftAsync();
                    return true;
                }
            }
            catch (Exception e)
            {
                _services.LogError("TouchSalesInvoice / SecondFormViewModel / HandelWeightItemAsync ", SearchItemName, e);
                return true;
            }
        }

        public async Task SetSelectedItem(KeyValuePair item)
        {
            // A key not found in ItemRows leaves SelectedItem null. OnSelectedItemChange then adds
            // nothing.
            SelectedItem = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
            await OnSelectedItemChange();
        }
        private async Task OnSearchNameOrBarcodeChange()
        {
            try
            {
                Response<IEnumerable<SalesModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    // Quick search by name or barcode in the selected inventory, or with
                    // Guid.Empty when none is selected. The list box is shown only when something
                    // was found.
                    response = await app.SalesInvoices.SearchItemAsync(SearchNameOrBarcode, SelectedInventory?.Id ?? Guid.Empty);
                }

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
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / OnSearchNameOrBarcodeChange ", SearchNameOrBarcode, e);
            }
        }

        private async Task AdvancedSearchItemAsync()
        {
            // Cancels the previous run and completes its signal with false, so anyone waiting on
            // the older search learns it was replaced. The new run gets its own token and signal.
            _advancedSearchCancellationTokenSource?.Cancel();
            _advancedSearchCancellationTokenSource?.Dispose();
            _advancedSearchCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _advancedSearchCancellationTokenSource.Token;
            _currentSearchCompletion?.TrySetResult(false);
            var myCompletion = new TaskCompletionSource<bool>();
            _currentSearchCompletion = myCompletion;
            try
            {
                // Debounce of 350 ms: typing again within that window cancels this run before it
                // reaches the server.
                await Task.Delay(350, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                IsSearching = true;
                ItemRows.Clear();
                ItemsCount = 0;
                if (cancellationToken.IsCancellationRequested) return;

                Response<IEnumerable<SalesModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    // The token also goes to the server call and is checked again after it
                    // returns.
                    response = await app.SalesInvoices.AdvancedSearchItemMAsync(SearchItemName, SelectedInventory.Id, IncludeZeroQuantities, IncludeSpace, AnyWord, cancellationToken);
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
                    // The first result is preselected and the result count is shown.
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
            catch (Exception ex)
            {
                // Cancellations, recognised by type or by message text, end quietly. Any other
                // error is logged.
                if (IsCancellationError(ex))
                {
                    return;
                }
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / AdvancedSearchItemAsync ", SearchItemName, ex);
            }
            finally
            {
                // A cancelled run leaves IsSearching to the newer run. TrySetResult(true) has no
                // effect on a signal that the newer run already completed with false.
                if (!cancellationToken.IsCancellationRequested)
                {
                    IsSearching = false;
                }
                myCompletion.TrySetResult(true);
            }
        }

        /// <summary>
        /// Awaits the latest advanced search, or completes at once if none has run.
        /// </summary>
        public Task WaitForCurrentSearchAsync()
        {
            return _currentSearchCompletion?.Task ?? Task.CompletedTask;
        }

        public async Task OnSelectedItemChange()
        {
            try
            {
                // Stock is fetched first. The check then compares piece counts: nothing is added
                // when stock is zero or the invoice already holds all of it.
                await GetItemAvailableQuantityBeforeAddAsync();
                if (SelectedItem == null)
                {
                    return;
                }

                var existItemQuantityInInvoice = TryGetExistItemQuantity(SelectedItem.Item.Key);
                if (_searchItemAvailableQuantity == 0 || existItemQuantityInInvoice >= _searchItemAvailableQuantity)
                {
                    DisplayItemQuantityNotAvailableMessage();
                    return;
                }

                // The row starts with one of the item's first unit whose piece count is not 1, or
                // its first unit when every unit is a single piece.
                var salesDetailRow = CreateSalesDetailRowBySelectedItem();
                var pieceQuantity = salesDetailRow.MeasureUnitPiceQuantity;
                // If one such unit does not fit, the row falls back to a single piece. For
                // example, with stock 30, 24 already on the invoice and a box of 12, only 6
                // remain, which is less than 12, so a one-piece row is used.
                if (!CanAddItemWithOneQuantity(_searchItemAvailableQuantity, existItemQuantityInInvoice, pieceQuantity))
                {
                    if (CanAddItemWithOnePiceQuantity(_searchItemAvailableQuantity, existItemQuantityInInvoice))
                    {
                        salesDetailRow = CreateSalesDetailRowBySelectedItemInPiceUnit();
                    }
                    else
                    {
                        DisplayItemQuantityNotAvailableMessage();
                        return;
                    }
                }

                // A row with the same item and unit grows by one instead of becoming a duplicate
                // line. No draft is saved in this branch.
                if (IsDetailRowExist(salesDetailRow))
                {
                    var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
                    detailRow.Quantity += decimal.One;
                    CalculateInvoiceAfterAddOneQuantityToItem(detailRow);
                    SelectedSalesDetail = detailRow;
                    await ClearItemRowsAsync();
                }
                else
                {
                    // Lot picks for the new row.
                    await BatchSelectionDialog.TryAttachBatchPicksAsync(
                        _services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                    SalesDetailRows.Add(salesDetailRow);
                    CalculateInvoiceAfterAddNewItem();
                    SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();
                    await ClearItemRowsAsync();
                    CheckCanChangeInventory();
                    DisplayNotifyRow();
                    await AutoDraftAsync();
                }
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / OnSelectedItemChange ", SelectedItem, e);
            }
        }

        private void DisplayItemQuantityNotAvailableMessage()
        {
            // Prefers the search item's name and falls back to the selected row's name, because
            // both adding and quantity edits reach this method.
            var itemName = SelectedItem != null ? SelectedItem.Item.Value : SelectedSalesDetail.Item.Value;
            _services.DisplayMessage(string.Format(Messages.ItemQuantityNotAvailable, itemName));

            // ایال لار TEXTBOX التي علية الجزء الذي يحمل قيمة هذا هو الجزء المسؤول عن جعل الفوكس على
            OnSelectAndFoucsItemCmb();
        }

        private InputDetailGridRow CreateWeightSalesDetailRowBySelectedItem(decimal quantity)
        {
            // Weight rows are priced per single piece from the sale price given by
            // CommissionHelper. A price of 4 with a scanned 1.25 gives a total and net of 5.
            var itemPrice = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
            // حساب السعر بناء على رقم الحساب المحدد لمعرفة نسبة البيع له (خاصة بالمندوب)
            var price = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, itemPrice.Price, itemPrice);
            return new()
            {
                Item = SelectedItem.Item,
                MeasureUnit = new KeyValuePair
                {
                    Key = itemPrice.Id,
                    Value = itemPrice.Name
                },
                Quantity = quantity,
                Price = price,
                TotalPrice = price * quantity,
                Reduction = 0,
                InvoicePercentageReduction = 0,
                NetValue = price * quantity,
                MeasureUnites = SelectedItem.MeasureUnites,
                IsAlertInSale = SelectedItem.IsAlertInSale
            };
        }

        private InputDetailGridRow CreateSalesDetailRowBySelectedItem()
        {
            // MeasureUnitPiceQuantity is recorded on the row so OnSelectedItemChange can test the
            // stock against one whole unit.
            var itemPrice = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity != 1).FirstOrDefault();
            if (itemPrice == null)
            {
                itemPrice = SelectedItem.MeasureUnites.FirstOrDefault();
            }
            // حساب السعر بناء على رقم الحساب المحدد لمعرفة نسبة البيع له (خاصة بالمندوب)
            var price = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, itemPrice.Price, itemPrice);
            return new()
            {
                Item = SelectedItem.Item,
                MeasureUnit = new KeyValuePair
                {
                    Key = itemPrice.Id,
                    Value = itemPrice.Name
                },
                MeasureUnitPiceQuantity = itemPrice.PiceQuantity,
                Quantity = decimal.One,
                Price = price,
                TotalPrice = price,
                Reduction = decimal.Zero,
                InvoicePercentageReduction = decimal.Zero,
                NetValue = price,
                MeasureUnites = SelectedItem.MeasureUnites,
                IsAlertInSale = SelectedItem.IsAlertInSale
            };
        }

        private async Task OnSelectedSalesDetailChange()
        {
            // Refreshes the stock figures for the newly selected row.
            await GetItemAvailableQuantityAsync();
        }

        private async Task GetItemAvailableQuantityBeforeAddAsync()
        {
            // Without a selected inventory it shows a message and fetches nothing. Only the total
            // available quantity is stored.
            if (SelectedInventory == null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            try
            {
                Response<ItemQuantityModel> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedItem.Item.Key);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                _searchItemAvailableQuantity = response.Model.AvailableQuantity;
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetItemAvailableQuantityBeforeAddAsync ", new
                {
                    SelectedInventory,
                    SelectedItem
                }, e);
            }
        }

        private async Task GetItemAvailableQuantityAsync()
        {
            if (SelectedInventory == null)
            {
                _services.DisplayMessage(Messages.SelectInventory);
                return;
            }
            try
            {
                Response<ItemQuantityModel> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedSalesDetail.Item.Key);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Besides the total, it stores the piece and box breakdown for display.
                _selectedInvDetailAvailableQuantity = response.Model.AvailableQuantity;
                PiceAvailableQuantity = response.Model.PiceQuantity;
                BoxAvailableQuantity = response.Model.BoxQuantity;
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / TouchSecondFormViewModel / GetItemAvailableQuantityAsync ", new
                {
                    SelectedInventory,
                    SelectedItem
                }, e);
            }
        }
        #endregion Search Data

        #region FastMenu methods
        public async Task GetItemsByFastMenuIdAsync(Guid fastMenueId)
        {
            try
            {

                Response<List<SalesModel>> response;
                using (var app = await _services.InitializeAsync(enableTracking: false))
                {
                    response = await app.SalesInvoices.GetItemsByFastMenuIdAsync(fastMenueId);
                }
                // Assigns a new collection, which raises FastMenuItemsLoaded through the setter.
                FastMenuItems = new(response.Model);
            }
            catch (Exception e)
            {
                _services.LogError("SalesInvoice / SecondFormViewModel / GetItemsByFastMenuIdAsync ", null, e);
            }
        }
        public async Task AddFastMenuItemToInvoice(SalesModel item)
        {
            await Task.CompletedTask;
            // A fast-menu item is added exactly like a search pick, with the same stock checks,
            // and then the fast-menu and completion events are raised.
            SelectedItem = item;
            await OnSelectedItemChange();
            OnFastMenuItemsAdded();
            OnCreateInvoiceComplete();
        }

        #endregion

        #region Add and Remove SalesRowDetail
        private bool IsDetailRowExist(InputDetailGridRow salesDetailRow)
        {
            // Rows are identical when item and measure unit both match. The same item in another
            // unit is a separate row.
            return SalesDetailRows.Any(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key);
        }
        private void CalculateRowTotalPrice(InputDetailGridRow salesDetailRow)
        {
            // The total is quantity times price, so 3 × 2.5 gives 7.5. The net is refreshed right
            // after.
            salesDetailRow.TotalPrice = salesDetailRow.Quantity * salesDetailRow.Price;
            CalculateRowNetValue(salesDetailRow);
        }
        private void CalculateRowNetValue(InputDetailGridRow salesDetailRow)
        {
            // The net subtracts the row discount and the row's share of the invoice discount. A
            // total of 60, row discount 5 and share 6 give 49, while
            // NetValueWithoutInvoiceReduction is 55.
            salesDetailRow.NetValue = salesDetailRow.TotalPrice - salesDetailRow.Reduction - salesDetailRow.InvoicePercentageReduction;
            salesDetailRow.NetValueWithoutInvoiceReduction = salesDetailRow.TotalPrice - salesDetailRow.Reduction;
        }
        private void DistributionInvoiceDiscountOnSalesDetailRows()
        {
            // Gives every row its share of InvoiceReduction in proportion to its total and
            // refreshes its net. TotalValue must already be current.
            foreach (var salesDetailRow in SalesDetailRows)
            {
                salesDetailRow.InvoicePercentageReduction = CalculateItemPercentageFromInvoiceTotalValue(salesDetailRow.TotalPrice);
                CalculateRowNetValue(salesDetailRow);
            }
        }

        private void CalculateInvoiceAfterAddOneQuantityToItem(InputDetailGridRow detailRow)
        {
            // Full recompute after a row's quantity changes. Quantity edits use it as well.
            CalculateRowTotalPrice(detailRow);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(detailRow);
            CalculateInvoiceNetValue();
        }

        private void CalculateInvoiceAfterAddNewItem()
        {
            // New rows carry no discount of their own, so TotalReduction is left unchanged.
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceNetValue();
        }

        private decimal CalculateItemPercentageFromInvoiceTotalValue(decimal value)
        {
            if (TotalValue > 0)
            {
                // A row's share is value / TotalValue × InvoiceReduction, so rows of 60 and 40
                // with a discount of 10 get 6 and 4. A zero total gives no share.
                return (value / TotalValue) * InvoiceReduction;
            }
            return decimal.Zero;
        }
        private void CalculateInvoiceTotalValue()
        {
            TotalValue = SalesDetailRows.Sum(s => s.TotalPrice);
        }
        private void CalculateInvoiceReduction()
        {
            // TotalReduction is the row discounts plus the invoice discount, so 5 + 10 gives 15.
            TotalReduction = SalesDetailRows.Sum(s => s.Reduction);
            TotalReduction += InvoiceReduction;
        }
        private void CalculateInvoiceNetValue()
        {
            // The net is the sum of row nets. Through the NetValue setter it also resets PaidValue
            // unless the invoice is deferred.
            NetValue = SalesDetailRows.Sum(s => s.NetValue);
        }

        private void OnInvoiceReductionChange()
        {
            // Called by the InvoiceReduction setter after the amount has been stored.
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }
        #endregion

        #region Modify Sales Item Details

        public async Task<bool> OnNewQuantityChange()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return false;
            }
            // False is returned only for these two input checks.
            if (NewQuantity <= 0)
            {
                _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
                return false;
            }
            var unit = SelectedSalesDetail.MeasureUnites.Where(m => m.Id == SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();
            // Quantities are compared in pieces: the request is the new quantity times the unit's
            // piece count, and the stock left is the row's item stock minus what the other rows of
            // that item hold. With stock 100 and other rows holding 40, a row in boxes of 12 may
            // go to 5 boxes (60) but not to 6 (72).
            var requiredQuantity = NewQuantity * unit.PiceQuantity;

            // جلب الكمية التي تم اضافتها مسبقا للقائمة ولكن غير موجود في قاعدة البيانات
            var existItemQuantityInInvoice = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
            var availableQuantity = _selectedInvDetailAvailableQuantity;
            availableQuantity -= existItemQuantityInInvoice;

            if (!CheckRequiredQuantityIsAvailableOnNewQuantityChange(requiredQuantity, availableQuantity))
            {
                DisplayItemQuantityNotAvailableMessage();
                CheckCanChangeInventory();
                // On a shortage the entry is reset to the row's current quantity, and the method
                // still returns true.
                NewQuantity = SelectedSalesDetail != null ? SelectedSalesDetail.Quantity : decimal.One;
                return true;
            }

            SelectedSalesDetail.Quantity = NewQuantity;
            CalculateInvoiceAfterAddOneQuantityToItem(SelectedSalesDetail);
            CheckCanChangeInventory();
            await Task.CompletedTask;
            return true;
        }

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
            // A price change alters the row total, so the discount is redistributed before the
            // nets are summed.
            SelectedSalesDetail.Price = NewPrice;
            CalculateRowTotalPrice(SelectedSalesDetail);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceNetValue();
        }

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
            // A row discount leaves the totals and shares alone, so only this row's net,
            // TotalReduction and NetValue are recomputed.
            SelectedSalesDetail.Reduction = NewReduction;
            CalculateRowNetValue(SelectedSalesDetail);
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
        }

        public void OnTotalValueChange()
        {
        }

        public void ChangeSelectedSalesDetailMeasureUnite()
        {
            if (SelectedSalesDetail == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }
            // Switches the selected row to the first other unit, which acts as a toggle when there
            // are two. It first checks that the current quantity in the new unit fits in stock: 3
            // moving to a box of 12 needs 36 pieces.
            if (SelectedSalesDetail.MeasureUnites.Count() > 1)
            {
                var unit = SelectedSalesDetail.MeasureUnites.Where(m => m.Id != SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault();
                var requiredQuantity = SelectedSalesDetail.Quantity * unit.PiceQuantity;

                // جلب الكمية التي تم اضافتها مسبقا للقائمة ولكن غير موجود في قاعدة البيانات
                var existItemQuantityInInvoice = TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(SelectedSalesDetail.Item.Key);
                var availableQuantity = _selectedInvDetailAvailableQuantity;
                availableQuantity -= existItemQuantityInInvoice;
                if (!CheckRequiredQuantityIsAvailable(requiredQuantity, availableQuantity, Messages.RequiredQuantityGreatherThanAvailable, SelectedSalesDetail.Item.Value))
                {
                    return;
                }

                SelectedSalesDetail.MeasureUnit = new KeyValuePair { Key = unit.Id, Value = unit.Name };
                // NewPrice takes the unit's sale price through CommissionHelper, and
                // OnNewPriceChange then applies it to the row.
                NewPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, unit.Price, unit);
                // Multi-piece units take whole quantities only, so 2.5 becomes 2.
                if (unit.PiceQuantity > 1)
                {
                    SelectedSalesDetail.Quantity = Math.Floor(SelectedSalesDetail.Quantity);
                }

                // Applies NewPrice to the row and recomputes every total. The row is then
                // highlighted again for its new unit.
                OnNewPriceChange();
                DisplayNotifyRow();
                OnPropertyChange(this, nameof(IsDecimalQuantityEnabled));

                StrNewQuentity = "0";
            }
        }

        public async Task RemoveSalesDetailRowAsync()
        {
            if (SelectedSalesDetail == null)
            {
                OnRemoveSalesDetailRowComplete();
                return;
            }

            // The selection moves to the previous row, so removing the third row selects the
            // second. Removing the first row selects the new first row, or null when the list is
            // empty.
            var currentIndex = SalesDetailRows.IndexOf(SelectedSalesDetail);
            // The removed row is recorded so that a later draft or invoice edit can delete it on
            // the server.
            _removedInvoiceDetails.Add(SelectedSalesDetail.ToEditModel());
            SalesDetailRows.Remove(SelectedSalesDetail);

            // اختر العنصر السابق إذا موجود، غير ذلك اختر الأول
            if (currentIndex != 0)
            {
                SelectedSalesDetail = SalesDetailRows[currentIndex - 1];
            }
            else
            {
                SelectedSalesDetail = SalesDetailRows.FirstOrDefault();
            }
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            // CalculateInvoiceReduction runs because the removed row's own discount leaves
            // TotalReduction.
            CalculateInvoiceReduction();
            CalculateInvoiceNetValue();
            OnRemoveSalesDetailRowComplete();
            CheckCanChangeInventory();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Appends a new sales-detail row and recalculates the invoice.
        /// </summary>
        public async Task AddSalesDetailRowAsync(InputDetailGridRow newSelectedSalesDetail)
        {
            // The lot picks are attached before the row enters SalesDetailRows.
            await BatchSelectionDialog.TryAttachBatchPicksAsync(
                _services, SelectedInventory.Id, newSelectedSalesDetail, newSelectedSalesDetail.Quantity);
            // The row's total is computed after it joins the list, followed by the invoice total,
            // the shares and the nets. The caller supplies quantity and price.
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
        /// Adds quantity onto an existing identical row (item + measure unit).
        /// </summary>
        public async Task AddExistSalesDetailRowAsync(InputDetailGridRow salesDetailRow)
        {
            // Expects a matching row to exist. The incoming row's quantity is added to it, and the
            // incoming row itself is not kept.
            var detailRow = SalesDetailRows.Where(sd => sd.Item.Key == salesDetailRow.Item.Key && sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key).FirstOrDefault();
            detailRow.Quantity += salesDetailRow.Quantity;
            CalculateRowTotalPrice(detailRow);
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateRowNetValue(detailRow);
            CalculateInvoiceNetValue();
            SelectedSalesDetail = detailRow;
            await AutoDraftAsync();
        }

        #endregion

        private async Task ChangeInvoicePaymentType()
        {
            if (SelectedType == PaymentType.cash)
            {
                // Toggles between cash and deferred. The SelectedType setter sets PaidValue to
                // NetValue or to 0 accordingly.
                SelectedType = PaymentType.Delayed;
            }
            else
            {
                SelectedType = PaymentType.cash;
            }
            OnPropertyChange(this, nameof(InvoicePaymenType));
            OnSelectAndFoucsItemCmb();
            await Task.CompletedTask;
        }

        private async Task ChangeSelectedSalesDetailAsync(bool moveUp)
        {
            if (SelectedSalesDetail != null)
            {
                // Moves the selection one row up or down and stays where it is at either end.
                var currentIndex = SalesDetailRows.IndexOf(SelectedSalesDetail);
                if (moveUp)
                {
                    if (currentIndex != 0)
                    {
                        SelectedSalesDetail = SalesDetailRows[currentIndex - 1];
                    }
                }
                else
                {
                    var maxIndex = SalesDetailRows.Count - 1;
                    if (currentIndex != maxIndex)
                    {
                        SelectedSalesDetail = SalesDetailRows[currentIndex + 1];
                    }
                }
            }
            OnSelectAndFoucsItemCmb();
            await Task.CompletedTask;
        }

        private async Task ChangeSelectedSalesDetailQuantityAsync(decimal quantity)
        {
            if (SelectedSalesDetail != null)
            {
                // Steps the selected row's quantity through OnNewQuantityChange so the stock check
                // applies. Decreases are ignored while the quantity is exactly 1. From 1.5, a step
                // of -1 gives 0.5, while a step that would reach zero or below is rejected there.
                if (quantity > 0)
                {
                    NewQuantity = SelectedSalesDetail.Quantity + quantity;
                    await OnNewQuantityChange();
                }
                else if (quantity < 0)
                {
                    if (SelectedSalesDetail.Quantity != decimal.One)
                    {
                        NewQuantity = SelectedSalesDetail.Quantity + quantity;
                        await OnNewQuantityChange();
                    }
                }
            }
            OnSelectAndFoucsItemCmb();
        }

        public void ChangeSelectedItem(bool moveUp)
        {
            if (SelectedItem != null)
            {
                // Moves the highlighted search result and raises OnSearchSelectedItemChange,
                // without adding the item.
                var currentIndex = ItemRows.IndexOf(SelectedItem);
                if (moveUp)
                {
                    if (currentIndex != 0)
                    {
                        SelectedItem = ItemRows[currentIndex - 1];
                    }
                }
                else
                {
                    var maxIndex = ItemRows.Count - 1;
                    if (currentIndex != maxIndex)
                    {
                        SelectedItem = ItemRows[currentIndex + 1];
                    }
                }
                OnSearchSelectedItemChange?.Invoke(this, null);
            }
            OnSelectAndFoucsItemCmb();
        }

        private async Task KeyBoardHandel(string input)
        {
            // Passes the current text and the pressed key to NumericScreenHelper.AddNewInput and
            // stores what it returns.
            StrNewQuentity = Helpers.NumericScreenHelper.NumericScreenHelper.AddNewInput(StrNewQuentity, input, true);
            OnSelectAndFoucsItemCmb();
            await Task.CompletedTask;
        }

        private async Task ClearItemRowsAsync()
        {
            // Assigning empty search text also runs the clearing branches of both search setters.
            SearchNameOrBarcode = string.Empty;
            ItemRows.Clear();
            SelectedItem = null;
            IsListBoxVisible = false;
            SearchItemName = string.Empty;
            CanDisplayItems = false;
            await Task.CompletedTask;
        }

        private async Task ClearAsync()
        {
            // IdempotentId is renewed first, so any save still holding the old token is dropped.
            // Target account, inventory and marketer are kept for the next invoice.
            IdempotentId = Guid.NewGuid();
            // Returning to cash, and later setting NetValue to 0, leaves PaidValue at 0.
            SelectedType = PaymentType.cash;
            Date = DateTime.Now;
            Note = string.Empty;
            // The discount is zeroed while the old rows still exist, so their shares are cleared
            // before the rows go.
            InvoiceReduction = 0;
            SearchNameOrBarcode = null;
            SearchItemName = null;
            SalesDetailRows.Clear();
            CheckCanChangeInventory();
            TotalValue = 0;
            TotalReduction = 0;
            NetValue = 0;
            ClearEditeLists();
            // Split payments belong to the saved invoice and are dropped with it.
            MultiPayments.Clear();
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        private async Task ClearItemQuantity()
        {
            // Called when no row is selected, so stale stock from the previous item is not used by
            // later checks.
            _searchItemAvailableQuantity = default;
            _selectedInvDetailAvailableQuantity = default;
            PiceAvailableQuantity = 0;
            BoxAvailableQuantity = 0;
            await Task.CompletedTask;
        }

        private void ClearEditeLists()
        {
            _removedInvoiceDetails.Clear();
        }

        private void CheckCanChangeInventory()
        {
            // The inventory can change only while the invoice has no rows, because row stock and
            // lot picks come from the selected inventory.
            if (SalesDetailRows.Count == 0)
            {
                CanChangeInventory = true;
            }
            else
            {
                CanChangeInventory = false;
            }
        }
        private bool CanAddItemWithOneQuantity(decimal itemAvailableQuantity, decimal existItemQuantityInInvoice, decimal piceQuantity)
        {
            // True when the stock left covers one unit of piceQuantity pieces. With 6 left and a
            // box of 12 it is false.
            return (itemAvailableQuantity - existItemQuantityInInvoice) >= piceQuantity;
        }

        private bool CanAddItemWithOnePiceQuantity(decimal itemAvailableQuantity, decimal existItemQuantityInInvoice)
        {
            // True while any stock is left, even part of a piece such as 0.5.
            return (itemAvailableQuantity - existItemQuantityInInvoice) > 0;
        }

        private InputDetailGridRow CreateSalesDetailRowBySelectedItemInPiceUnit()
        {
            // Same row shape as the default row, but always in the one-piece unit.
            var itemPrice = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
            // حساب السعر بناء على رقم الحساب المحدد لمعرفة نسبة البيع له (خاصة بالمندوب)
            var price = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, itemPrice.Price, itemPrice);
            return new()
            {
                Item = SelectedItem.Item,
                MeasureUnit = new KeyValuePair
                {
                    Key = itemPrice.Id,
                    Value = itemPrice.Name
                },
                MeasureUnitPiceQuantity = itemPrice.PiceQuantity,
                Quantity = decimal.One,
                Price = price,
                TotalPrice = price,
                Reduction = decimal.Zero,
                InvoicePercentageReduction = decimal.Zero,
                NetValue = price,
                MeasureUnites = SelectedItem.MeasureUnites,
                IsAlertInSale = SelectedItem.IsAlertInSale
            };
        }

        private decimal TryGetExistItemQuantity(Guid itemId)
        {
            // Total pieces of an item across all its rows: 2 boxes of 12 plus 5 pieces gives 29.
            return SalesDetailRows.Where(sd => sd.Item.Key == itemId).Select(GetPiceQuantity).Sum();
        }

        private decimal GetPiceQuantity(InputDetailGridRow item)
        {
            // A unit missing from MeasureUnites counts as 0 pieces.
            var pieceQuantity = item.MeasureUnites.Where(
                mu => mu.Id == item.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
            return pieceQuantity * item.Quantity;
        }

        private decimal TryGetExistItemQuantityWithoutSelectedSalesDetailsQuantity(Guid itemId)
        {
            // The same sum without the selected row, so the selected row can be checked against
            // its own new quantity. SelectedSalesDetail must be set.
            var pieceQuantity = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
            var selectedSalesDetailQuantityInPice = SelectedSalesDetail.Quantity * pieceQuantity;
            return SalesDetailRows
                .Where(sd => sd.Item.Key == itemId)
                .Select(GetPiceQuantity)
                .Sum() - selectedSalesDetailQuantityInPice;
        }

        private bool CheckRequiredQuantityIsAvailable(decimal requiredQuantity, decimal availableQuantity, string message, string productName)
        {
            // Shows the formatted shortage message and raises the focus event. The NewQuantity
            // variant below only returns the answer and leaves the message to its caller.
            if (availableQuantity >= requiredQuantity)
            {
                return true;
            }
            _services.DisplayMessage(String.Format(message, productName));
            OnSelectAndFoucsItemCmb();
            return false;
        }
        private bool CheckRequiredQuantityIsAvailableOnNewQuantityChange(decimal requiredQuantity, decimal availableQuantity)
        {
            if (availableQuantity >= requiredQuantity)
            {
                return true;
            }
            return false;
        }

        private void DisplayNotifyRow()
        {
            // A row is highlighted when its item is flagged IsAlertInSale, or when a multi-unit
            // item is sold in single pieces. Otherwise any highlight is reset.
            if (SelectedSalesDetail != null && SelectedSalesDetail.IsAlertInSale)
            {
                SelectedSalesDetail.SetNotifyRowColor();
            }
            else if (CanChangeSelectedSalesDetailRowColor())
            {
                SelectedSalesDetail.SetNotifyRowColor();
            }
            else
            {
                SelectedSalesDetail?.ResetRowColor();
            }
            OnSelectAndFoucsItemCmb();
        }

        private bool CanChangeSelectedSalesDetailRowColor()
        {
            // Compares the selected row's unit with the item's one-piece unit, and only for items
            // that have more than one unit.
            if (SelectedSalesDetail != null && SelectedSalesDetail.MeasureUnites.Count() > 1)
            {
                var unit = SelectedSalesDetail.MeasureUnites.FirstOrDefault(u => u.PiceQuantity == 1);
                return unit.Id == SelectedSalesDetail.MeasureUnit.Key;
            }
            return false;
        }

        /// <summary>
        /// Two overloads let parameterless and Guid commands share the AddSaleInvoice check. The
        /// Guid is not used.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.AddSaleInvoice);
        private bool CanCreate(Guid id) => _currentUser.HasPermission(EnumPermission.AddSaleInvoice);

        private static bool IsCancellationError(Exception ex)
        {
            // Recognises cancellation by exception type, by known message fragments matched
            // case-insensitively, or anywhere along the chain of inner exceptions.
            if (ex == null) return false;

            string[] cancellationKeywords = {
            "batch is aborted",
            "Operation cancelled",
            "abort signal",
            "cancelled by user"
        };

            return ex is OperationCanceledException ||
                   ex is TaskCanceledException ||
                   (ex.Message != null && cancellationKeywords.Any(keyword =>
                       ex.Message.Contains(keyword, StringComparison.OrdinalIgnoreCase))) ||
                   (ex.InnerException != null && IsCancellationError(ex.InnerException));
        }
        #endregion
    }
}
