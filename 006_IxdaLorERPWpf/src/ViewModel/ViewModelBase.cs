/*
 * Provides a base for view models that raises property-change notifications, and a factory that
 * turns a string key into a new tab descriptor holding a freshly built view. GetWindow matches the
 * key against a fixed set of literal cases and builds a new UserControl on each call, so nothing
 * is cached or shared between calls. Most headers echo the key. A few come from TranslationSource.
 * Some keys are aliases that produce the same view and header. A null or unmatched key produces an
 * empty ActionTabItem instead of an exception. Every item this factory returns keeps the default
 * collapsed TabVisibility.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using JetBrains.Annotations;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View.MeasureUnit;
using IxdaLor.ERP.Wpf.View.Treasury;
using IxdaLor.ERP.Wpf.View.Category;
using IxdaLor.ERP.Wpf.View.Bank;
using IxdaLor.ERP.Wpf.View.MarketersCommissions;
using IxdaLor.ERP.Wpf.View.Ships;
using IxdaLor.ERP.Wpf.View.Ports;
using IxdaLor.ERP.Wpf.View.ShipChandling;
using IxdaLor.ERP.Wpf.View.PaymentMethod;
using IxdaLor.ERP.Wpf.View.Currencies;
using IxdaLor.ERP.Wpf.View.Place;
using IxdaLor.ERP.Wpf.View.Expenses;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.View.Item;
using IxdaLor.ERP.Wpf.View.Sessions;
using IxdaLor.ERP.Wpf.View.Supplier;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.AccountsTree;
using IxdaLor.ERP.Wpf.View.Marketers;
using IxdaLor.ERP.Wpf.View.Account;
using IxdaLor.ERP.Wpf.View.Voucher;
using IxdaLor.ERP.Wpf.View.AccountTransfers;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.RecoveredSales;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases;
using IxdaLor.ERP.Wpf.View.CustomerCommissions;
using IxdaLor.ERP.Wpf.View.Group;
using IxdaLor.ERP.Wpf.View.User;
using IxdaLor.ERP.Wpf.View.Finance;
using IxdaLor.ERP.Wpf.View.Settings;
using IxdaLor.ERP.Wpf.View.FiscalYears;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.AutoDrafts;
using IxdaLor.ERP.Wpf.View.Store;
using IxdaLor.ERP.Wpf.View.Inventory;
using IxdaLor.ERP.Wpf.View.ItemGroups;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.View.FastMenus;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.View.ProfitReport;
using IxdaLor.ERP.Wpf.View.ClaimsMenus;
using IxdaLor.ERP.Wpf.View.AccountTreeReport;
using IxdaLor.ERP.Wpf.View.SalesReports;
using IxdaLor.ERP.Wpf.View.Shortcomings;
using IxdaLor.ERP.Wpf.View.Lockers;
using IxdaLor.ERP.Wpf.View.OrigenNumbers;
using IxdaLor.ERP.Wpf.View.TransferVouchers;
using IxdaLor.ERP.Wpf.View.InterBranchTransfers;
using IxdaLor.ERP.Wpf.View.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport;
using IxdaLor.ERP.Wpf.View.Supplier.SupplierReport.V2;
using IxdaLor.ERP.Wpf.View.Departments;
using IxdaLor.ERP.Wpf.View.ManufacturingProcesses;
using IxdaLor.ERP.Wpf.View.InternalSales;

namespace IxdaLor.ERP.Wpf.ViewModel;

/// <summary>
/// Derived view models call OnPropertyChanged to notify WPF bindings. Any code holding an instance
/// can call GetWindow, which reads no instance state.
/// </summary>
public class ViewModelBase : INotifyPropertyChanged
{

    /// <summary>
    /// Does no work, so PropertyChanged starts with no subscribers and no tab or view exists until
    /// GetWindow is called.
    /// </summary>
    public ViewModelBase()
    {
    }

    /// <summary>
    /// CallerMemberName fills in the calling member's name, so a bare OnPropertyChanged() inside
    /// the setter of a property named Total raises the event for "Total". The JetBrains attribute
    /// only lets tooling check those names. A null name means all properties changed for standard
    /// PropertyChangedEventArgs consumers.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // The null-conditional call skips raising when nothing is subscribed, and it reads the
        // delegate once, so a handler removed at the same moment cannot cause a null call.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #region GetWindow

    /// <summary>
    /// The key is compared with exact, case-sensitive string matching. For example, "BankIndex"
    /// gives Header "BankIndex" with a new BankIndex view, but "bankindex" or null falls to the
    /// default case. Calling twice with the same key yields two separate view instances, so the
    /// caller decides whether to reuse an already open tab.
    /// </summary>
    public ActionTabItem GetWindow(string? header)
    {
        // Each case returns directly, so the first matching label decides the result. A key can
        // only be added once, because duplicate case labels do not compile.
        switch (header)
        {
            // Header and view class name match here, as in most cases below. Callers that later
            // look a tab up by Header rely on that literal staying identical to the key.
            case "UserIndex":
                return new ActionTabItem
                {
                    Header = "UserIndex",
                    Content = new UserIndex()
                };

            case "MeasureUnitIndex":
                return new ActionTabItem
                {
                    Header = "MeasureUnitIndex",
                    Content = new MeasureUnitIndex()
                };
            case "TreasuryIndex":
                return new ActionTabItem
                {
                    Header = "TreasuryIndex",
                    Content = new TreasuryIndex()
                };
            case "CategoryIndex":
                return new ActionTabItem
                {
                    Header = "CategoryIndex",
                    Content = new CategoryIndex()
                };
            case "BankIndex":
                return new ActionTabItem
                {
                    Header = "BankIndex",
                    Content = new BankIndex()
                };
            case "ShipIndex":
                return new ActionTabItem
                {
                    Header = "ShipIndex",
                    Content = new ShipIndex()
                };
            case "PortIndex":
                return new ActionTabItem
                {
                    Header = "PortIndex",
                    Content = new PortIndex()
                };
            // The key and header are "ShipInvoiceWorkspace" but the view class is
            // ShipInvoicesIndex, so renaming the class leaves the key and header unchanged.
            case "ShipInvoiceWorkspace":
                return new ActionTabItem
                {
                    Header = "ShipInvoiceWorkspace",
                    Content = new ShipInvoicesIndex()
                };
            case "ShipVouchersIndex":
                // The view type is written with its full namespace, so it binds to the
                // ShipChandling view even if another imported namespace has a type of the same
                // name.
                return new ActionTabItem
                {
                    Header = "ShipVouchersIndex",
                    Content = new IxdaLor.ERP.Wpf.View.ShipChandling.ShipVouchersIndex()
                };
            case "ShipChandlingCatalog":
                return new ActionTabItem
                {
                    Header = "ShipChandlingCatalog",
                    Content = new ShipChandlingCatalog()
                };
            case "PaymentMethodIndex":
                return new ActionTabItem
                {
                    Header = "PaymentMethodIndex",
                    Content = new PaymentMethodIndex()
                };
            case "CurrenciesIndex":
                return new ActionTabItem
                {
                    Header = "CurrenciesIndex",
                    Content = new CurrenciesIndex()
                };
            case "PlaceIndex":
                return new ActionTabItem
                {
                    Header = "PlaceIndex",
                    Content = new PlaceIndex()
                };
            case "ExpensesIndex":
                return new ActionTabItem
                {
                    Header = "ExpensesIndex",
                    Content = new ExpensesIndex()
                };
            // From here down, several item-related keys open separate views that each get their
            // own new instance per call.
            case "ItemIndex":
                return new ActionTabItem
                {
                    Header = "ItemIndex",
                    Content = new ItemIndex()
                };

            case "ExpirationAlertIndex":
                return new ActionTabItem
                {
                    Header = "ExpirationAlertIndex",
                    Content = new ExpirationAlertIndex()
                };

            // The key keeps the "Movment" spelling of its view class. A caller passing
            // "ItemMovementIndex" would fall to the default case.
            case "ItemMovmentIndex":
                return new ActionTabItem
                {
                    Header = "ItemMovmentIndex",
                    Content = new ItemMovmentIndex()
                };
            case "ItemDamageForm":
                return new ActionTabItem
                {
                    Header = "ItemDamageForm",
                    Content = new ItemDamageForm()
                };
            case "ItemDamageIndex":
                return new ActionTabItem
                {
                    Header = "ItemDamageIndex",
                    Content = new ItemDamageIndex()
                };
            case "ItemNearFinishIndex":
                return new ActionTabItem
                {
                    Header = "ItemNearFinishIndex",
                    Content = new ItemNearFinishIndex()
                };
           // The only effect of the odd indentation on this label is layout. It matches like every
           // other case.
           case "PrepareOrderIndex":
                return new ActionTabItem
                {
                    Header = "PrepareOrderIndex",
                    Content = new PrepareOrderIndex()
                };
            case "SupplierIndex":
                return new ActionTabItem
                {
                    Header = "SupplierIndex",
                    Content = new SupplierIndex()
                };
            case "CustomerIndex":
                return new ActionTabItem
                {
                    Header = "CustomerIndex",
                    Content = new CustomerIndex()
                };
            case "MarketersIndex":
                return new ActionTabItem
                {
                    Header = "MarketersIndex",
                    Content = new MarketersIndex()
                };
            // "MarketIndex" and "MarketersIndex" are distinct keys that build different view
            // classes, so near-identical keys must not be merged.
            case "MarketIndex":
                return new ActionTabItem
                {
                    Header = "MarketIndex",
                    Content = new MarketIndex()
                };
            case "VoucherIndex":
                return new ActionTabItem
                {
                    Header = "VoucherIndex",
                    Content = new VoucherIndex()
                };
            case "AccountTransferIndex":
                return new ActionTabItem
                {
                    Header = "AccountTransferIndex",
                    Content = new AccountTransferIndex()
                };
            // Form keys such as this one build an empty entry view, while the paired Index key
            // builds the listing. Both exist as separate cases with separate headers.
            case "AccountTransferForm":
                return new ActionTabItem
                {
                    Header = "AccountTransferForm",
                    Content = new AccountTransferForm()
                };
            // The same form class opens in different modes depending on the VoucherType passed:
            // Receive here, Exchange for VoucherForm_Cash.
            case "VoucherForm":
                return new ActionTabItem
                {
                    Header = "VoucherForm",
                    Content = new VoucherForm(Core.Models.Enums.Vouchers.VoucherType.Receive)
                };
            // This key builds the separate VoucherForm_Cash class, passing VoucherType.Exchange to
            // its constructor. The header stays the key string "VoucherForm_Cash".
            case "VoucherForm_Cash":
                return new ActionTabItem
                {
                    Header = "VoucherForm_Cash",
                    Content = new VoucherForm_Cash(Core.Models.Enums.Vouchers.VoucherType.Exchange)
                };
            case "SalesInvoicesIndex":
                return new ActionTabItem
                {
                    Header = "SalesInvoicesIndex",
                    Content = new SalesInvoicesIndex()
                };
            // This is the only case whose view comes from a factory method instead of a
            // constructor. It is called with null, and the exact view type returned is decided
            // inside SalesFormFactory.CreateNew.
            case "SalesInvoicesForm":
                return new ActionTabItem
                {
                    Header = "SalesInvoicesForm",
                    Content = SalesFormFactory.CreateNew(null)
                };
            case "RecoveredSalesIndex":
                return new ActionTabItem
                {
                    Header = "RecoveredSalesIndex",
                    Content = new RecoveredSalesIndex()
                };
            // The deeper indentation and missing space in "Content =new" do not change behaviour.
            // This case works like the others.
            case "RecoveredPurchaseIndex":
                    return new ActionTabItem
                    {
                        Header = "RecoveredPurchaseIndex",
                        Content =new RecoveredPurchaseIndex() 
                    };
            case "RecoveredPurchaseForm":
                return new ActionTabItem
                {
                    Header = "RecoveredPurchaseForm",
                    Content = new RecoveredPurchaseForm()
                };
            case "CustomerCommissionsIndex":
                return new ActionTabItem
                {
                    Header = "CustomerCommissionsIndex",
                    Content = new CustomerCommissionsIndex()
                };
            // Account-related keys each create a new view instance, so opening the same key twice
            // gives two views that do not share state held in their controls.
            case "AccountDropdownIndex":
                return new ActionTabItem
                {
                    Header = "AccountDropdownIndex",
                    Content = new AccountDropdownIndex()
                };
            case "AccountIndex":
                return new ActionTabItem
                {
                    Header = "AccountIndex",
                    Content = new AccountIndex()
                };
            case "MarketersCommissionIndex":
                return new ActionTabItem
                {
                    Header = "MarketersCommissionIndex",
                    Content = new MarketersCommissionIndex()
                };
            case "MarketCommission":
                return new ActionTabItem
                {
                    Header = "MarketCommission",
                    Content = new MarketCommission()
                };
            case "GroupIndex":
                return new ActionTabItem
                {
                    Header = "GroupIndex",
                    Content = new GroupIndex()
                };
            case "AccountsTreeIndex":
                return new ActionTabItem
                {
                    Header = "AccountsTreeIndex",
                    Content = new AccountsTreeIndex()
                };
            case "InventoryMovmentForm":
                return new ActionTabItem
                {
                    Header = "InventoryMovmentForm",
                    Content = new InventoryMovmentForm()
                };
            case "InventoryMovmentIndex":
                return new ActionTabItem
                {
                    Header = "InventoryMovmentIndex",
                    Content = new InventoryMovmentIndex()
                };
            case "UsersMovmentsIndex":
                return new ActionTabItem
                {
                    Header = "UsersMovmentsIndex",
                    Content = new UsersMovmentsIndex()
                };
            // Report keys such as BalanceSheet, IncomeStatment and TrialBalance use the class name
            // as header. The "Statment" spelling has to be matched exactly by callers.
            case "BalanceSheet":
                return new ActionTabItem
                {
                    Header = "BalanceSheet",
                    Content = new BalanceSheet()
                };
            case "CurrentInventoriesPrice":
                return new ActionTabItem
                {
                    Header = "CurrentInventoriesPrice",
                    Content = new CurrentInventoriesPrice()
                };
            // Three first-period keys open three different classes, and each keeps its own header.
            case "FirstPeriodInvoice":
                return new ActionTabItem
                {
                    Header = "FirstPeriodInvoice",
                    Content = new FirstPeriodInvoice()
                };
            case "FirstPurchaseInvoicesForm":
                return new ActionTabItem
                {
                    Header = "FirstPurchaseInvoicesForm",
                    Content = new FirstPurchaseInvoicesForm()
                };
            case "FirstPeriodInvoiceMainmenu":
                return new ActionTabItem
                {
                    Header = "FirstPeriodInvoiceMainmenu",
                    Content = new FirstPeriodInvoiceMainmenu()
                };
            case "IncomeStatment":
                return new ActionTabItem
                {
                    Header = "IncomeStatment",
                    Content = new IncomeStatment()
                };
            case "InventoryAdjustmentForm":
                return new ActionTabItem
                {
                    Header = "InventoryAdjustmentForm",
                    Content = new InventoryAdjustmentForm()
                };
            case "InventoryAdjustmentIndex":
                return new ActionTabItem
                {
                    Header = "InventoryAdjustmentIndex",
                    Content = new InventoryAdjustmentIndex()
                };
            case "StartedBalancesView":
                return new ActionTabItem
                {
                    Header = "StartedBalancesView",
                    Content = new StartedBalancesView()
                };
            case "TrialBalance":
                return new ActionTabItem
                {
                    Header = "TrialBalance",
                    Content = new TrialBalance()
                };
            case "GeneralSettingsForm":
                return new ActionTabItem
                {
                    Header = "GeneralSettingsForm",
                    Content = new GeneralSettingsForm()
                };
            // Two labels share one body, so "Closethefincialyear" opens the same FiscalYearIndex
            // view with header "FiscalYearIndex". The returned item does not record which of the
            // two keys was used.
            case "FiscalYearIndex":
            case "Closethefincialyear":
                return new ActionTabItem
                {
                    Header = "FiscalYearIndex",
                    Content = new FiscalYearIndex()
                };
            case "PurchaseInvoiceList":
                return new ActionTabItem
                {
                    Header = "PurchaseInvoiceList",
                    Content = new PurchaseInvoiceList()
                };
            case "AutoDraftsIndex":
                return new ActionTabItem
                {
                    Header = "AutoDraftsIndex",
                    Content = new AutoDraftsIndex()
                };
            case "StoreIndex":
                return new ActionTabItem
                {
                    Header = "StoreIndex",
                    Content = new StoreIndex()
                };
            case "InventoryForm":
                return new ActionTabItem
                {
                    Header = "InventoryForm",
                    Content = new InventoryForm()
                };
            case "ItemGroupIndex":
                return new ActionTabItem
                {
                    Header = "ItemGroupIndex",
                    Content = new ItemGroupIndex()
                };
            case "FastMenuIndex":
                return new ActionTabItem
                {
                    Header = "FastMenuIndex",
                    Content = new FastMenuIndex()
                };
               
            // Session keys map one-to-one to separate view classes. The V2 and V4 detail views
            // below are distinct types with distinct headers, not one view in two modes.
            case "SessionFormView":
                return new ActionTabItem
                {
                    Header = "SessionFormView",
                    Content = new SessionFormView()
                };
            case "SessionIndexView":
                return new ActionTabItem
                {
                    Header = "SessionIndexView",
                    Content = new SessionIndexView()
                };
            case "SessionDetailIndexV2":
                return new ActionTabItem
                {
                    Header = "SessionDetailIndexV2",
                    Content = new SessionDetailIndexV2()
                };
            case "SessionDetailIndexV4":
                return new ActionTabItem
                {
                    Header = "SessionDetailIndexV4",
                    Content = new SessionDetailIndexV4()
                };
            case "ProfitReportIndex":
                return new ActionTabItem
                {
                    Header = "ProfitReportIndex",
                    Content = new ProfitReportIndex()
                };
            case "ClaimsMenuIndex":
                return new ActionTabItem
                {
                    Header = "ClaimsMenuIndex",
                    Content = new ClaimsMenuIndex()
                };
            case "AccountTreeReportIndex":
                return new ActionTabItem
                {
                    Header = "AccountTreeReportIndex",
                    Content = new AccountTreeReportIndex()
                };
            // The key ends in "Index" but the class built is DailySalesReport. The header keeps
            // the key text.
            case "DailySalesReportIndex":
                return new ActionTabItem
                {
                    Header = "DailySalesReportIndex",
                    Content = new DailySalesReport()
                };
            // The header is read from TranslationSource.Instance when the item is built, so it is
            // a string captured in the language active at that moment. Because the header is not
            // the key here, code that finds tabs by Header cannot match this tab by the string
            // "NawaqisInventoryIndex".
            case "NawaqisInventoryIndex":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["InventoryShortagesTabTitle"],
                    Content = new NawaqisInventoryIndex()
                };
            // The key "ChangePasswordView" builds ChangeUserPassword and gets a translated title,
            // so neither the key nor the class name appears in the header.
            case "ChangePasswordView":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["ChangePasswordTabTitle"],
                    Content = new ChangeUserPassword()
                };
            // These translated-header cases all resolve their title at creation time in the same
            // way as NawaqisInventoryIndex, each with its own resource key.
            case "ShortcomingIndex":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["DailyShortagesTabTitle"],
                    Content = new ShortcomingIndex()
                };
            case "LockerIndex":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["LockersTabTitle"],
                    Content = new LockerIndex()
                };
            case "OrigenNumberIndex":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["OriginalNumberTabTitle"],
                    Content = new OrigenNumberIndex()
                };
            case "TransferVoucherIndex":
                return new ActionTabItem
                {
                    Header = "TransferVoucherIndex",
                    Content = new TransferVoucherIndex()
                };
            // The two TransferVoucherForm keys build the same class and differ only in
            // VoucherType: Receive here, Exchange in the _Cash case.
            case "TransferVoucherForm":
                return new ActionTabItem
                {
                    Header = "TransferVoucherForm",
                    Content = new TransferVoucherForm(Core.Models.Enums.Vouchers.VoucherType.Receive)
                };
            case "TransferVoucherForm_Cash":
                return new ActionTabItem
                {
                    Header = "TransferVoucherForm_Cash",
                    Content = new TransferVoucherForm(Core.Models.Enums.Vouchers.VoucherType.Exchange)
                };
            // CashTransferForm is the only key from the inter-branch transfer namespace handled
            // here. Its header is the translated inter-branch cash transfer title.
            case "CashTransferForm":
                return new ActionTabItem
                {
                    Header = TranslationSource.Instance["InterBranchCashTransferTabTitle"],
                    Content = new CashTransferForm()
                };

            // The V2 and V3 adjustment forms are separate keys and classes alongside the plain
            // InventoryAdjustmentForm. Each key opens only its own version.
            case "InventoryAdjustmentFormV2":
                return new ActionTabItem
                {
                    Header = "InventoryAdjustmentFormV2",
                    Content = new InventoryAdjustmentFormV2()
                };

            case "InventoryAdjustmentFormV3":
                return new ActionTabItem
                {
                    Header = "InventoryAdjustmentFormV3",
                    Content = new InventoryAdjustmentFormV3()
                };

            case "InventoryDetailAccountingHistoriesIndex":
                return new ActionTabItem
                {
                    Header = "InventoryDetailAccountingHistoriesIndex",
                    Content = new InventoryDetailAccountingHistoriesIndex()
                };
            // Writing "new ActionTabItem()" with empty parentheses behaves the same as the
            // initializer form used elsewhere.
            case "SupplierReportIndex":
                return new ActionTabItem()
                {
                    Header = "SupplierReportIndex",
                    Content = new SupplierReportIndex()
                };
            // The V2 supplier report has its own key and class, so both report versions can be
            // opened independently.
            case "SupplierReportV2Index":
                return new ActionTabItem()
                {
                    Header = "SupplierReportV2Index",
                    Content = new SupplierReportV2Index()
                };

            case "DepartmentIndex":
                return new ActionTabItem()
                {
                    Header = "DepartmentIndex",
                    Content = new DepartmentIndex()
                };
            // Both keys open ManufacturingIndex under the single header "ManufacturingIndex", so
            // the longer alias never appears as a header.
            case "ManufacturingIndex":
            case "ManufacturingProcessIndex":
                return new ActionTabItem
                {
                    Header = "ManufacturingIndex",
                    Content = new ManufacturingIndex()
                };
            // This follows the same aliasing as the index above. Either key opens
            // ManufacturingForm under the header "ManufacturingForm".
            case "ManufacturingForm":
            case "ManufacturingProcessForm":
                return new ActionTabItem
                {
                    Header = "ManufacturingForm",
                    Content = new ManufacturingForm()
                };
            case "InternalSaleForm":
                return new ActionTabItem
                {
                    Header = "InternalSaleForm",
                    Content = new InternalSaleForm()
                };
            // Unknown or null keys do not throw. They get an item whose Header and Content are
            // null and whose TabVisibility is Collapsed, so a caller can tell a miss from a match
            // by checking Content.
            default:
                return new ActionTabItem();
        }
    }
    #endregion

    /// <summary>
    /// This is raised only through OnPropertyChanged in this class. GetWindow never raises it.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
}

/// <summary>
/// This holds the result of GetWindow. It does not implement INotifyPropertyChanged, so changing a
/// property after binding is not pushed to WPF bindings.
/// </summary>
public class ActionTabItem
{
    public string? Header { get; set; }
    /// <summary>
    /// This holds the single view instance built for this item. It is null only when GetWindow hit
    /// its default case.
    /// </summary>
    public UserControl? Content { get; set; }
    /// <summary>
    /// Defaults to Collapsed, and no case in GetWindow sets it, so a returned tab stays hidden
    /// until a caller changes this value.
    /// </summary>
    public Visibility TabVisibility { get; set; } = Visibility.Collapsed;
}
