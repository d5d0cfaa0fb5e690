/*
 * Holds the fixed menu data: an ordered list of group titles with icons, and a list of every
 * routed screen with its title, address, icon, required policy and group. Each Screen names its
 * group with the same constant that titles a Groups entry, and that shared text is the only link
 * between the two lists. The two screens flagged InNav false are registered with their title and
 * policy but kept out of the menu, since they are opened from another page. Both lists are built
 * once when the class is first used and are exposed as read-only lists.
 */
using MudBlazor;

namespace IxdaLor.ERP.Web.Infrastructure;

/// <summary>
/// One routed screen: its menu title, address, icon, the permission policy that shows it, the
/// menu group it sits in, and whether the menu lists it (screens opened from another page do not).
/// </summary>
public sealed record Screen(string Title, string Href, string Icon, string Policy, string Group, bool InNav = true);

/// <summary>
/// The menu: the groups in display order and every routed screen with its permission.
/// </summary>
public static class ScreenRegistry
{
    /// <summary>
    /// These constants serve both as the display titles in Groups and as the Group value of each
    /// Screen. Changing one constant's text renames the group and keeps every screen under it,
    /// while typing a different literal in a Screen would detach that screen from its group.
    /// </summary>
    private const string Admin = "الإدارة";
    private const string Reference = "البيانات الأساسية";
    private const string Stock = "الأصناف والمخزون";
    private const string Trade = "المبيعات والمشتريات";
    private const string Accounts = "الحسابات";

    /// <summary>
    /// The order of this list is the group display order. Each group pairs its title with a
    /// Material icon.
    /// </summary>
    public static IReadOnlyList<(string Title, string Icon)> Groups { get; } =
    [
        (Admin, Icons.Material.Filled.AdminPanelSettings),
        (Reference, Icons.Material.Filled.LibraryBooks),
        (Stock, Icons.Material.Filled.Inventory),
        (Trade, Icons.Material.Filled.ShoppingCart),
        (Accounts, Icons.Material.Filled.AccountBalance),
    ];

    /// <summary>
    /// Each Href and Policy must agree with the page it names. For example, /sales-invoices with
    /// ViewSalesInvoice and /settings with ViewSetting are the route and view policy that those
    /// pages declare, so a changed route or policy on a page needs the same change here. Some
    /// policies are shared: ViewSetting also covers company info, and ViewVoucher covers both
    /// voucher screens, so one permission shows several entries. Within each group, screens appear
    /// in the order listed here.
    /// </summary>
    public static IReadOnlyList<Screen> All { get; } =
    [
        new("المستخدمون", "/users", Icons.Material.Filled.Person, "ViewUser", Admin),
        new("المجموعات", "/groups", Icons.Material.Filled.Groups, "ViewGroup", Admin),
        new("الفروع", "/departments", Icons.Material.Filled.Store, "ViewDepartment", Admin),
        new("معلومات المنشأة", "/company-info", Icons.Material.Filled.Business, "ViewSetting", Admin),
        new("الإعدادات", "/settings", Icons.Material.Filled.Settings, "ViewSetting", Admin),
        new("سجل الأحداث", "/event-log", Icons.Material.Filled.History, "ViewEventSourcingSetting", Admin),

        new("البنوك", "/banks", Icons.Material.Filled.AccountBalance, "ViewBank", Reference),
        new("الخزائن", "/lockers", Icons.Material.Filled.Warehouse, "ViewLocker", Reference),
        new("أرقام المنشأ", "/origin-numbers", Icons.Material.Filled.Tag, "ViewOrigenNumber", Reference),
        new("وحدات القياس", "/measure-units", Icons.Material.Filled.Straighten, "ViewMeasureUnit", Reference),
        new("العملات", "/currencies", Icons.Material.Filled.Payments, "ViewCurrecy", Reference),
        new("المصروفات", "/expenses", Icons.Material.Filled.Receipt, "ViewExpense", Reference),
        new("الفئات", "/categories", Icons.Material.Filled.Category, "ViewCategory", Reference),
        new("مجموعات الأصناف", "/item-groups", Icons.Material.Filled.Workspaces, "ViewItemGroup", Reference),
        new("الخزائن المالية", "/treasuries", Icons.Material.Filled.AccountBalanceWallet, "ViewTreasury", Reference),
        new("المخازن", "/warehouses", Icons.Material.Filled.Warehouse, "ViewInventory", Reference),
        new("الأسواق", "/markets", Icons.Material.Filled.Storefront, "ViewMarket", Reference),
        new("المسوّقون", "/marketers", Icons.Material.Filled.SupportAgent, "ViewMarketer", Reference),
        new("العملاء", "/customers", Icons.Material.Filled.People, "ViewCustomer", Reference),

        new("الأصناف", "/items", Icons.Material.Filled.Inventory2, "ViewItem", Stock),
        new("تسويات المخزون", "/inventory-adjustments", Icons.Material.Filled.Tune, "ViewInventoryAdjustment", Stock),
        new("بضاعة أول المدة", "/first-period", Icons.Material.Filled.Inventory, "ViewPurchaseFirstProductos", Stock),
        new("فاتورة أول مدة جديدة", "/first-period/new", Icons.Material.Filled.Add, "AddPurchaseFirstProductos", Stock, InNav: false),
        new("عمليات التصنيع", "/manufacturing", Icons.Material.Filled.Factory, "ViewManufacturing", Stock),
        new("عملية تصنيع جديدة", "/manufacturing/new", Icons.Material.Filled.Add, "AddManufacturing", Stock, InNav: false),

        new("فواتير المشتريات", "/purchase-invoices", Icons.Material.Filled.ShoppingBag, "ViewPurchaseInvoice", Trade),
        new("فواتير المبيعات", "/sales-invoices", Icons.Material.Filled.PointOfSale, "ViewSalesInvoice", Trade),
        new("بيع داخلي لفرع", "/internal-sale", Icons.Material.Filled.LocalShipping, "AddInternalBranchSale", Trade),
        new("مستردات المبيعات", "/recovered-sales", Icons.Material.Filled.AssignmentReturn, "ViewRecoveredSales", Trade),
        new("مستردات المشتريات", "/recovered-purchases", Icons.Material.Filled.AssignmentReturned, "ViewRecoveredPurchase", Trade),
        new("كشف حساب مورد", "/supplier-ledger", Icons.Material.Filled.ReceiptLong, "ViewSupplier", Trade),

        new("شجرة الحسابات", "/accounts-tree", Icons.Material.Filled.AccountTree, "ViewAccount", Accounts),
        new("السندات", "/vouchers", Icons.Material.Filled.Receipt, "ViewVoucher", Accounts),
        new("سندات المناقلة", "/transfer-vouchers", Icons.Material.Filled.SyncAlt, "ViewVoucher", Accounts),
        new("التحويلات بين الحسابات", "/account-transfers", Icons.Material.Filled.SwapHoriz, "ViewAccountTransfer", Accounts),
        new("تحويل نقدي بين الفروع", "/inter-branch-transfer", Icons.Material.Filled.CompareArrows, "InterBranchTransfer", Accounts),
        new("السنوات المالية", "/fiscal-years", Icons.Material.Filled.CalendarMonth, "ViewClosethefincialyear", Accounts),
        new("عمولات المسوّقين", "/commissions", Icons.Material.Filled.Paid, "ViewCustomerCommission", Accounts),
        new("التقارير المحاسبية", "/accounting-reports", Icons.Material.Filled.Assessment, "ViewAccountingReport", Accounts),
    ];
}
