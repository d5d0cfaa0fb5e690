namespace IxdaLor.ERP.Core;

/// <summary>
/// Grants are matched by member name, so renaming a member, spelling included, stops it matching
/// grants already held. Values are implicit, so inserting a member renumbers every later one.
/// </summary>
public enum EnumPermission
{
    // --- Users ---
    AddUser,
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
    /// <summary>
    /// The Currecy spelling is the name grants are matched on. Changing it here alone drops those
    /// grants.
    /// </summary>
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
    /// <summary>
    /// Keep Productos as spelled, because grants are matched on this exact name.
    /// </summary>
    ViewPurchaseFirstProductos,

    // --- Started Balance Entry ---
    AddStartedBalance,

    //--- Inventory Adjustment ---
    AddInventoryAdjustment,
    ViewInventoryAdjustment,
    ManageInventoryAdjustmentSettings,

    //--- Calculate Inventory Price ---
    AddCalculateInventoriesPrice,
    ViewCalculateInventoriesPrice,

    //--- Close the fincial year ---
    AddClosethefincialyear,
    /// <summary>
    /// Keep Closethefincialyear as spelled, because grants are matched on this exact name.
    /// </summary>
    ViewClosethefincialyear,

    //--- create backup and restore ---
    ViewBackupAndRestore,
    AddBackup,
    AddRestore,

    // --- Income statement ---
    AddIncomeStatment,
    /// <summary>
    /// Keep IncomeStatment as spelled, because grants are matched on this exact name.
    /// </summary>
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

    ViewInterBranchTransfer,

    // --- Internal Branch Sale ---
    AddInternalBranchSale,
    ViewInternalBranchSale,
    /// <summary>
    /// The window length is read from DateGuardSettings.BackdateWindowDaysKey and falls back to 7
    /// days when no setting row exists.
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
    /// <summary>
    /// Append new permissions here so existing members keep their implicit numbers.
    /// </summary>
    ViewCompanyProfile,
}
