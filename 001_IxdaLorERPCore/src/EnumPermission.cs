/*
 * Names every permission that can be granted to a user. UserLogin.HasPermission compares the
 * user's stored permission strings with the member name that ToString returns, so the exact
 * spelling and casing of each member is what gets matched. Renaming a member stops grants stored
 * under the old name from matching. No member sets a value, so members are numbered from 0 in
 * declaration order. The list starts with commented groups of add, edit, delete and view actions
 * per feature and ends in a long run without headers.
 */
namespace IxdaLor.ERP.Core;

/// <summary>
/// AddUser is 0 and each following member is one higher. Inserting or removing a member shifts the
/// number of every member after it, while names, and so string-based checks, stay the same.
/// </summary>
public enum EnumPermission
{
    // --- Users ---
    AddUser,
    /// <summary>
    /// Group headings are comments only and have no effect on values or matching; EditUser is 1.
    /// </summary>
    EditUser,
    DeleteUser,
    ViewUser,

    // --- Groups ---
    AddGroup,
    EditGroup,
    DeleteGroup,
    ViewGroup,

    // --- Account Tree ---
    AddAccountTree,
    EditAccountTree,
    DeleteAccountTree,
    ViewAccountTree,

    // --- Accounts ---
    AddAccount,
    EditAccount,
    ViewAccount,

    // --- Treasury ---
    AddTreasury,
    EditTreasury,
    DeleteTreasury,
    ViewTreasury,

    // --- Inventories ---
    AddInventory,
    EditInventory,
    DeleteInventory,
    ViewInventory,

    // --- Suppliers ---
    AddSupplier,
    EditSupplier,
    DeleteSupplier,
    ViewSupplier,

    // --- Currecies ---
    AddCurrecy,
    EditCurrecy,
    DeleteCurrecy,
    ViewCurrecy,

    // --- Banks ---
    AddBank,
    EditBank,
    DeleteBank,
    ViewBank,

    // --- Payment Methods ---
    AddPaymentMethod,
    EditPaymentMethod,
    DeletePaymentMethod,
    ViewPaymentMethod,

    // --- Place ---
    AddPlace,
    EditPlace,
    DeletePlace,
    ViewPlace,

    // --- Items ---
    AddItem,
    EditItem,
    DeleteItem,
    ViewItem,
    /// <summary>
    /// SyncCatalog sits in the Items group but is its own permission, so holding AddItem or
    /// ViewItem does not make a check for it pass.
    /// </summary>
    SyncCatalog,

    // --- Item Category ---
    AddCategory,
    EditCategory,
    DeleteCategory,
    ViewCategory,

    // --- Measure Unit ---
    AddMeasureUnit,
    EditMeasureUnit,
    DeleteMeasureUnit,
    ViewMeasureUnit,

    // --- Purchase ---
    AddPurchaseInvoice,
    /// <summary>
    /// This group lists view before edit. Order changes only the numeric values, not name matching.
    /// </summary>
    ViewPurchaseInvoice,
    EditPurchaseInvoice,
    DeletePurchaseInvoice,

    // --- Customers ---
    AddCustomer,
    EditCustomer,
    DeleteCustomer,
    ViewCustomer,

    // --- Marketer ---
    AddMarketer,
    EditMarketer,
    DeleteMarketer,
    ViewMarketer,

    // --- Market ---
    AddMarket,
    EditMarket,
    DeleteMarket,
    ViewMarket,

    // --- Expense Classification ---
    AddExpenseClassification,
    EditExpenseClassification,
    DeleteExpenseClassification,
    ViewExpenseClassification,

    // --- Expense ---
    AddExpense,
    EditExpense,
    DeleteExpense,
    ViewExpense,

    // --- Vouchers ---
    AddVoucher,
    ViewVoucher,
    DeleteVoucher,
    /// <summary>
    /// Releasing and changing a voucher reservation have their own permissions, apart from adding,
    /// viewing and deleting vouchers.
    /// </summary>
    ReleaseReservedVoucher,
    ChangeVoucherReservation,

    // --- Account Transfer ---
    AddAccountTransfer,
    ViewAccountTransfer,
    EditAccountTransfer,
    DeleteAccountTransfer,

    // --- Sales ---
    AddSalesInvoice,
    AddSalesDraft,
    ViewSalesInvoice,
    CancelSalesInvoice,
    EditSalesInvoice,
    EditSalesPrice,
    /// <summary>
    /// A check for OverrideMandatorySalesPrice matches only that name; holding EditSalesPrice does
    /// not satisfy it.
    /// </summary>
    OverrideMandatorySalesPrice,
    ReissueSalesInvoice,

    // --- Recovered Sales ---
    AddRecoveredSales,
    EditRecoveredSales,
    ViewRecoveredSales,

    // --- Setting ---
    EditSetting,
    ViewSetting,

    // --- Customer Comission ---
    ViewCustomerCommission,
    ExchangeCustomerCommission,

    // --- Recovered Purchase ---
    AddRecoveredPurchase,
    EditRecoveredPurchase,
    ViewRecoveredPurchase,

    // --- Inventory Movement ---
    AddInventoryMovement,
    ViewInventoryMovement,

    // --- Item Movement ---
    ViewItemMovement,

    // --- Accounting ---
    ViewAccountingReport,

    // --- Item Expiration ---
    ViewExpirationItem,

    // --- Prepare Order ---
    ViewPrepareOrder,

    //--- Item Damage ---
    AddItemDamage,
    ViewItemDamage,

    // --- Item Near Finish ---
    ViewItemNearFinish,

    // --- UserLog ---
    ViewUserLog,

    // --- First Purchase Products ---
    AddPurchaseFirstProductos,
    ViewPurchaseFirstProductos,

    // --- Started Balance Entry ---
    AddStartedBalance,

    //--- Inventory Adjustment ---
    AddInventoryAdjustment,
    ViewInventoryAdjustment,
    /// <summary>
    /// Managing adjustment settings is granted separately from adding or viewing adjustments.
    /// </summary>
    ManageInventoryAdjustmentSettings,

    //--- Calculate Inventory Price ---
    AddCalculateInventoriesPrice,
    ViewCalculateInventoriesPrice,

    //--- Close the fincial year ---
    AddClosethefincialyear,
    ViewClosethefincialyear,

    //--- create backup and restore ---
    ViewBackupAndRestore,
    AddBackup,
    AddRestore,

    // --- Income statement ---
    AddIncomeStatment,
    ViewIncomeStatment,

    // --- Trial Balance ---
    ViewTrialBalance,

    // --- Item Group ---
    AddItemGroup,
    EditItemGroup,
    DeleteItemGroup,
    ViewItemGroup,

    // --- Session ---
    StartOrCloseSession,
    ViewSession,

    // --- Fast Menu ---
    AddFastMenu,
    EditFastMenu,
    DeleteFastMenu,
    ViewFastMenu,

    //Profit ---
    ViewProfitReport,

    //--- Claims Menu ---
    AddClaimsMenu,
    EditClaimsMenu,
    ViewClaimsMenu,
    DeleteClaimsMenu,

    // --- Claim ---
    ChangeStatusClaim,
    ChangeValueClaim,
    DeleteClaim,
    ViewValueClaim,
    MigrationClaim,

    // --- AccountTree Report ---
    ViewAccountTreeReport,

    // --- Daily Sales Report ---
    ViewDailySalesReport,

    // --- Shortcoming ---
    ViewShortcoming,
    AddShortcoming,

    // --- Locker ---
    ViewLocker,
    AddLocker,
    EditLocker,
    DeleteLocker,

    // --- Origen Number ---
    ViewOrigenNumber,
    AddOrigenNumber,
    EditOrigenNumber,
    DeleteOrigenNumber,

    // --- Inventory Detail ---
    ViewInventoryDetailAccountingHistoriesIndex,

    // --- Department ---
    AddDepartment,
    EditDepartment,
    ViewDepartment,
    DeleteDepartment,

    //--- Manufacturing ---
    AddManufacturing,
    EditManufacturing,
    DeleteManufacturing,
    ViewManufacturing,

    //--- Inter Branch Transfer ---
    InterBranchTransfer,

    /// <summary>
    /// ViewInterBranchTransfer is a different string from InterBranchTransfer above, and each must
    /// be granted by its own name.
    /// </summary>
    ViewInterBranchTransfer,

    // --- Internal Branch Sale ---
    AddInternalBranchSale,
    ViewInternalBranchSale,
    /// <summary>
    /// The window it overrides is read under DateGuardSettings.BackdateWindowDaysKey and defaults
    /// to DateGuardSettings.DefaultBackdateWindowDays, 7 days, when no setting row exists.
    /// </summary>
    BackdateBeyondWindow, // override DateGuard.BackdateWindowDays for backdated transactions

    // --- Auto Reorder advisory panel ---
    ManageAutoReorder,

    // --- Item cost columns ---
    ViewItemCostColumns,

    // --- Help Video ---
    AddHelpVideo,
    EditHelpVideo,
    DeleteHelpVideo,
    ViewHelpVideo,

    // --- Ship ---
    AddShip,
    EditShip,
    DeleteShip,
    ViewShip,

    // --- Port ---
    AddPort,
    EditPort,
    DeletePort,
    ViewPort,

    // --- Company Profile ---
    AddCompanyProfile,
    EditCompanyProfile,
    DeleteCompanyProfile,
    ViewCompanyProfile,
    /// <summary>
    /// From here on members have no group headers. Some names resemble earlier ones, such as
    /// SupplierCreate and AddSupplier, but each is its own string, so holding one does not pass a
    /// check for the other.
    /// </summary>
    EditRegion,
    AddRegion,
    ViewRegion,
    DeleteRegion,
    EditCategoty,
    AddCategoty,
    ViewCategoty,
    DeleteCategoty,
    EditCurrency,
    AddCurrency,
    ViewCurrency,
    DeleteCurrency,
    EditExpenseType,
    AddExpenseType,
    ViewExpenseType,
    DeleteExpenseType,
    ViewShortcomingItem,
    ViewExpireItem,
    AddReturnPurchaseInvoice,
    ViewReturnPurchaseInvoice,
    EditAccountTreeAccount,
    AddAccountTreeAccount,
    ViewAccountTreeAccount,
    DeleteAccountTreeAccount,
    EditAccountsAccount,
    AddAccountsAccount,
    DeleteAccountsAccount,
    AddCustomerCommission,
    AddPayCustomerCommission,
    ViewPayCustomerCommission,
    EditGeneralSetting,
    ViewGeneralSetting,
    AddGeneralSetting,
    DeleteGeneralSetting,
    AutoReorderManage,
    RestoreBackup,
    ViewBackup,
    CreateBackup,
    ManageAutoMessage,
    ViewAccountantFile,
    ViewPriceCalculateInventories,
    ViewData,
    ViewAccountingReports,
    ViewAccountantIntegrity,
    RepairData,
    StartSession,
    CreateOrUpdateAccountsTree,
    EditAccountsTree,
    DeleteAccountsTree,
    PurchaseInvoice,
    ManagePurchaseInvoice,
    CreatePurchaseInvoice,
    Edite_Purchase_Invoice,
    CreateRecoveredAndAPaidSales,
    UpdateRecoveredAndAPaidSales,
    Search,
    WpfCreateSupplier,
    SupplierCreate,
    SupplierEdit,
    SupplierDelete,
    SupplierView,
    EditSaleInvoice,
    EditVoucher,
    EditManualRecoverdSales,
    EditManualRecoverdPurchases,
    DeleteSaleInvoice,
    ViewSupplierAccountsStatement,
    SupplierReportViewAccess,
    ItemGroupsCreate,
    ItemGroupsEdit,
    ItemGroupsDelete,
    ItemGroupsView,
    Create_RecoveredPurchase,
    CreateExpense,
    ShortCommingCreate,
    ShortCommingView,
    Market_Add,
    Market_Edit,
    Market_View,
    Market_Delete,
    Inventory116,
    CreateCurrency,
    VouchersCreate,
    ReleaseVoucher,
    CreateCustomer,
    /// <summary>
    /// CreateCustomer and CustomerCreate are two different strings. The single-permission check
    /// passes only for the one granted, while the list overload of HasPermission passes if the user
    /// holds any listed name; an empty list gives false.
    /// </summary>
    CustomerCreate,
    CustomerEdit,
    CustomerDelete,
    CustomerView,
    StartedBalanceCreate,
    CreateOrigenNumbers,
    EditOrigenNumbers,
    DeleteOrigenNumbers,
    ViewOrigenNumbers,
    CreateDepartment,
    CreatePaymentMethod,
    Account_Tree_Access,
    ViewUserLogs,
    SalesInvoiceCreate,
    SalesInvoice_EditPrice,
    SalesInvoice_Create,
    SalesInvoiceUpdate,
    SalesInvoiceReissue,
    SalesInvoiceRead,
    SalesInvoiceRefund,
    SalesInvoiceReverse,
    /// <summary>
    /// PassMandatorySalesPrice and OverrideMandatorySalesPrice are separate names, and a check for
    /// one ignores a grant of the other.
    /// </summary>
    PassMandatorySalesPrice,
    PrepareOrderView,
    ItemComponentCategoryCreate,
    ItemComponentCategoryEdit,
    ItemComponentCategoryDelete,
    MeasureUnitAdd,
    MeasureUnitEdit,
    MeasureUnitDelete,
    MeasureUnitGet,
    CreateItem,
    LockerCreate,
    CategoryCreate,
    ItemCreate,
    ItemEdit,
    ItemRemove,
    ItemView,
    CanCreate_Items,
    CanCreate_Locker,
    CanCreate_Category,
    CanEdit_Items,
    CanDelete_Items,
    CanViewDetails_Items,
    ManualRecoveredSalesUpdate,
    ManualRecoveredSalesInsert,
    AddEditModifyManualRecoveredSale,
    ViewManualRecoveredSale,
    ConsultaProveedores,
    PurchaseAdd,
    Edite,
    /// <summary>
    /// The event-sourcing setting has its own view and edit permissions, apart from ViewSetting and
    /// EditSetting.
    /// </summary>
    ViewEventSourcingSetting,
    EditEventSourcingSetting,
    /// <summary>
    /// View is a bare name, so it matches only a stored permission string that is exactly View.
    /// </summary>
    View,
    ViewSalesAgentsSettings,
    OwnerCreateProfit,
    CreateTransferVoucher,
    ViewTransferVoucher,
    FormInventoryMovement,
    Inventory108,
    AccountTransfer_New,
    AccountTransfer_Edit,
    AccountTransfer_Cancel,
    AccountTransfer_View,
    ManualRecoveredPurchasesUpdate,
    ManualRecoveredPurchasesCreate,
    UpdateManualRecoveredPurchase,
    ViewManualRecoveredPurchase,
    ReportsDailySales,
    MenuBackupRestore,
    DatabaseBackup,
    DatabaseRestore,
    CloseSystemViewer,
    CloseSystemAdder,
    CreateTreasury,
    CalculateCurrentInventoriesPrice_View,
    CalculateCurrentInventoriesPrice_Add,
    OwnerProfitReport,
    ManufacturingProcessCreate,
    ManufacturingProcessUpdate,
    ManufacturingProcessView,
    CreateLocker,
    UpdateLocker,
    Create_FastMenu,
    Update_FastMenu,
    Destroy_FastMenu,
    View_FastMenu,
    /// <summary>
    /// CreateUser is not AddUser; granting AddUser leaves a check for CreateUser false.
    /// </summary>
    CreateUser,
    CreateInternalSale,
    GetSessionReport,
    SessionSearch,
    ViewSessions,
    Account,
    AddSaleInvoice,
    SalesInvoiceCreatePermission,
    UpdateAccount,
    CreateAccount,
    CreateSupplier,
    CreateItemDamage,
    ClaimsMenusCreate,
    ClaimsMenusView,
    ClaimsMenusEdit,
    ClaimsMenusDelete,
    ClaimsMenusChangeStatusClaim,
    ClaimsMenusChangeValueClaim,
    ClaimsMenusDeleteClaim,
    ClaimsMenusMigrationClaim,
    BankCreate,
    BankEdit,
    BankDelete,
    Add_Place,
    Edit_Place,
    Delete_Place,
    InventoryAdjustmentDetailConsole,
    /// <summary>
    /// InventoryAdjustmentNew, InventoryAdjustment and InventoryAdjustmentView are separate names
    /// from AddInventoryAdjustment and ViewInventoryAdjustment earlier in the list.
    /// </summary>
    InventoryAdjustmentNew,
    InventoryAdjustment,
    InventoryAdjustmentView,
    /// <summary>
    /// EditFiscalYear stands apart from AddClosethefincialyear and ViewClosethefincialyear, and
    /// each is matched only by its own name.
    /// </summary>
    EditFiscalYear,
    InvoiceReport,
    ManageInventories,
    EditInventories,
    DeleteInventories,
    ActionAddingStockReconciliationInvoice,
    CreateMarketer,
    Marketer_Index,
    Marketer_Delete,
    ViewBuyPrices,
    ItemPurchaseCost,
    /// <summary>
    /// Upper-case names are matched exactly as written. String equality in HasPermission is ordinal
    /// and case-sensitive, so a stored general_settings would not match.
    /// </summary>
    GENERAL_SETTINGS,
    BACKUP_MASTER_DATA,
    BACKUP_LIFE_DATA,
    RESTORE_LIFE_DATA,
    AUTO_REORDER_USER_CONFIG,
    HELP_VIDEO_SETTINGS,
    COMPANY_PROFILES,
    CONNECTION_SETTING,
    SalesInvoice_SubTotalPurchasePriceColumn,
    /// <summary>
    /// These lower- and mixed-case names must be stored in exactly this form to match.
    /// </summary>
    profit_reports_set_resources,
    settingsview,
    /// <summary>
    /// settingsEdit is last and has the highest value. A member appended after it takes the next
    /// number without shifting any other member.
    /// </summary>
    settingsEdit,
}
