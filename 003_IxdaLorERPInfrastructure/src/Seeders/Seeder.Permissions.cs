/*
 * Builds the fixed catalogue of permission names for the seeder, as a list of Permission entities
 * made from plain strings. GetPermissions appends one small list per feature area to a single
 * result list, in source order, and returns it. Nothing is read from outside the method and no
 * state is kept between calls, so each call yields a new list with newly constructed Permission
 * objects.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Infrastructure.Seeders
{
    public partial class Seeder
    {
        /// <summary>
        /// Each entry is built by passing one literal to the Permission constructor, so the stored
        /// name is exactly the text written here, including its spelling and casing. Renaming a
        /// literal produces a different permission name rather than updating an existing one.
        /// Calling the method twice gives two separate lists whose Permission objects are distinct
        /// instances, even when their names match.
        /// </summary>
        public List<Permission> GetPermissions()
        {
            // The result starts empty, and every later block appends to it with AddRange, which
            // keeps the block's internal order. The returned list therefore follows the order of
            // the source text from top to bottom, so any caller that relies on an entry's position
            // sees exactly this sequence.
            var permissions = new List<Permission>();
            // Most areas follow an Add, Edit, Delete, View pattern, one block per area, but the
            // pattern is not fixed. Some blocks use a different order, some lack one of the four
            // verbs, and some add extra action names. Read each block as written rather than
            // assuming the four standard entries.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddUser"),
                new Permission("EditUser"),
                new Permission("DeleteUser"),
                new Permission("ViewUser"),
            });
            // Each block is a temporary list that exists only to be copied into the result. Moving
            // a block changes where its names fall in the returned list, but not which names are
            // present.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddGroup"),
                new Permission("EditGroup"),
                new Permission("DeleteGroup"),
                new Permission("ViewGroup"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddInventory"),
                new Permission("EditInventory"),
                new Permission("DeleteInventory"),
                new Permission("ViewInventory"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddSupplier"),
                new Permission("EditSupplier"),
                new Permission("DeleteSupplier"),
                new Permission("ViewSupplier"),
            });
            // This block has five entries, adding SyncCatalog to the four standard verbs. The four
            // blocks before it hold four entries each, so the list holds 16 entries before this
            // call and 21 after it.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddItem"),
                new Permission("EditItem"),
                new Permission("DeleteItem"),
                new Permission("ViewItem"),
                new Permission("SyncCatalog"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddCategory"),
                new Permission("EditCategory"),
                new Permission("DeleteCategory"),
                new Permission("ViewCategory"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddMeasureUnit"),
                new Permission("EditMeasureUnit"),
                new Permission("DeleteMeasureUnit"),
                new Permission("ViewMeasureUnit"),
            });
            // These names are stored with exactly the letters shown. Any lookup by name must use
            // the same text.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddCurrecy"),
                new Permission("EditCurrecy"),
                new Permission("DeleteCurrecy"),
                new Permission("ViewCurrecy"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddBank"),
                new Permission("EditBank"),
                new Permission("DeleteBank"),
                new Permission("ViewBank"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddPaymentMethod"),
                new Permission("EditPaymentMethod"),
                new Permission("DeletePaymentMethod"),
                new Permission("ViewPaymentMethod"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddPlace"),
                new Permission("EditPlace"),
                new Permission("DeletePlace"),
                new Permission("ViewPlace"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddAccountTree"),
                new Permission("EditAccountTree"),
                new Permission("DeleteAccountTree"),
                new Permission("ViewAccountTree"),
            });
            // This block lists only Add, Edit and View, with no Delete entry. The list therefore
            // holds no DeleteAccount name unless another block adds one.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddAccount"),
                new Permission("EditAccount"),
                new Permission("ViewAccount"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddTreasury"),
                new Permission("EditTreasury"),
                new Permission("DeleteTreasury"),
                new Permission("ViewTreasury"),
            });
            // Here View comes before Edit and Delete. The set of names matches the usual four
            // verbs, but their positions in the returned list differ from the common pattern.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddPurchaseInvoice"),
                new Permission("ViewPurchaseInvoice"),
                new Permission("EditPurchaseInvoice"),
                new Permission("DeletePurchaseInvoice"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddCustomer"),
                new Permission("EditCustomer"),
                new Permission("DeleteCustomer"),
                new Permission("ViewCustomer"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddExpenseClassification"),
                new Permission("EditExpenseClassification"),
                new Permission("DeleteExpenseClassification"),
                new Permission("ViewExpenseClassification"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddExpense"),
                new Permission("EditExpense"),
                new Permission("DeleteExpense"),
                new Permission("ViewExpense"),
            });
            // This block has Add, View and Delete with no Edit entry. It also has two
            // reservation-related action names, ReleaseReservedVoucher and
            // ChangeVoucherReservation, which sit next to the standard verbs.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddVoucher"),
                new Permission("ViewVoucher"),
                new Permission("DeleteVoucher"),
                new Permission("ReleaseReservedVoucher"),
                new Permission("ChangeVoucherReservation"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddAccountTransfer"),
                new Permission("ViewAccountTransfer"),
                new Permission("EditAccountTransfer"),
                new Permission("DeleteAccountTransfer"),
            });
            // The sales block mixes standard verbs with finer-grained actions such as
            // EditSalesPrice, OverrideMandatorySalesPrice, CancelSalesInvoice and
            // ReissueSalesInvoice. It also contains ViewItemCostColumns, whose name points at
            // items although it is listed here. It has no Delete entry.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddSalesInvoice"),
                new Permission("AddSalesDraft"),
                new Permission("EditSalesInvoice"),
                new Permission("ViewSalesInvoice"),
                new Permission("EditSalesPrice"),
                new Permission("OverrideMandatorySalesPrice"),
                new Permission("CancelSalesInvoice"),
                new Permission("ReissueSalesInvoice"),
                new Permission("ViewItemCostColumns"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddHelpVideo"),
                new Permission("EditHelpVideo"),
                new Permission("DeleteHelpVideo"),
                new Permission("ViewHelpVideo"),
            });
            // A single block carries three areas, Ship, Port and CompanyProfile, with four verbs
            // each, so it adds twelve entries in one call. Splitting it into three blocks would
            // not change the order of the result.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddShip"),
                new Permission("EditShip"),
                new Permission("DeleteShip"),
                new Permission("ViewShip"),
                new Permission("AddPort"),
                new Permission("EditPort"),
                new Permission("DeletePort"),
                new Permission("ViewPort"),
                new Permission("AddCompanyProfile"),
                new Permission("EditCompanyProfile"),
                new Permission("DeleteCompanyProfile"),
                new Permission("ViewCompanyProfile"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddRecoveredSales"),
                new Permission("EditRecoveredSales"),
                new Permission("ViewRecoveredSales"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddMarketer"),
                new Permission("EditMarketer"),
                new Permission("DeleteMarketer"),
                new Permission("ViewMarketer"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddMarket"),
                new Permission("EditMarket"),
                new Permission("DeleteMarket"),
                new Permission("ViewMarket"),
            });
            // Settings have only Edit and View entries. The next block is appended right after, so
            // the two event-sourcing names follow EditSetting and ViewSetting directly.
            permissions.AddRange(new List<Permission>
            {
                new Permission("EditSetting"),
                new Permission("ViewSetting"),
            });
            // Listed so the system group holds them: the Web's event log and the Wpf's event-sourcing settings ask for them.
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewEventSourcingSetting"),
                new Permission("EditEventSourcingSetting"),
            });
            // These two entries use verbs other than Add, Edit, Delete and View.
            // ExchangeCustomerCommission is an action name of its own, not a variant of Edit.
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewCustomerCommission"),
                new Permission("ExchangeCustomerCommission"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddRecoveredPurchase"),
                new Permission("EditRecoveredPurchase"),
                new Permission("ViewRecoveredPurchase"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddInventoryMovement"),
                new Permission("ViewInventoryMovement"),
            });
            // Several areas from here on are view-only and contribute a single name. Such a block
            // still goes through AddRange, so it adds exactly one entry at that position.
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewItemMovement"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewAccountingReport"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewExpirationItem"),
                new Permission("ViewPrepareOrder"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddItemDamage"),
                new Permission("ViewItemDamage"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewItemNearFinish"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewUserLog"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddPurchaseFirstProductos"),
                new Permission("ViewPurchaseFirstProductos"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddStartedBalance"),
            });
            // Besides Add and View, this block adds ManageInventoryAdjustmentSettings. That
            // separate name is kept apart from the operational Add and View permissions.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddInventoryAdjustment"),
                new Permission("ViewInventoryAdjustment"),
                new Permission("ManageInventoryAdjustmentSettings"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddCalculateInventoriesPrice"),
                new Permission("ViewCalculateInventoriesPrice"),
            });
            // BackdateBeyondWindow is grouped with the financial-year entries. It is a standalone
            // action name and is not tied to any Add, Edit, Delete or View verb.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddClosethefincialyear"),
                new Permission("ViewClosethefincialyear"),
                new Permission("BackdateBeyondWindow"),
            });
            // Backup and restore use two separate Add names and one shared View name. There is
            // therefore no ViewBackup or ViewRestore entry on its own.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddBackup"),
                new Permission("AddRestore"),
                new Permission("ViewBackupAndRestore"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddIncomeStatment"),
                new Permission("ViewIncomeStatment"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewTrialBalance"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddItemGroup"),
                new Permission("EditItemGroup"),
                new Permission("DeleteItemGroup"),
                new Permission("ViewItemGroup"),
            });
            // StartOrCloseSession covers both actions with one name. A single permission entry
            // therefore stands for opening and for closing a session.
            permissions.AddRange(new List<Permission>
            {
                new Permission("StartOrCloseSession"),
                new Permission("ViewSession"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddFastMenu"),
                new Permission("EditFastMenu"),
                new Permission("DeleteFastMenu"),
                new Permission("ViewFastMenu"),
            });
            // This block holds nine entries. Besides the menu's four standard verbs, it lists
            // claim-specific actions, including a DeleteClaim that is separate from
            // DeleteClaimsMenu.
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddClaimsMenu"),
                new Permission("EditClaimsMenu"),
                new Permission("DeleteClaimsMenu"),
                new Permission("ViewClaimsMenu"),
                new Permission("ChangeStatusClaim"),
                new Permission("ChangeValueClaim"),
                new Permission("DeleteClaim"),
                new Permission("ViewValueClaim"),
                new Permission("MigrationClaim"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewProfitReport"),
                new Permission("ViewAccountTreeReport"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("ViewDailySalesReport"),
            });
            permissions.AddRange(new List<Permission>
            {
                new Permission("AddShortcoming"),
                new Permission("ViewShortcoming"),
            });
            // Here View comes before Delete. As elsewhere, the order inside the block decides the
            // order in the returned list.
            permissions.AddRange(new List<Permission>
            {
                 new Permission("AddLocker"),
                 new Permission("EditLocker"),
                 new Permission("ViewLocker"),
                 new Permission("DeleteLocker"),
           });
            permissions.AddRange(new List<Permission>
            {
                 new Permission("AddOrigenNumber"),
                 new Permission("EditOrigenNumber"),
                 new Permission("ViewOrigenNumber"),
                 new Permission("DeleteOrigenNumber"),
           });
            permissions.AddRange(new List<Permission>
            {
                 new Permission("ViewInventoryDetailAccountingHistoriesIndex"),
            });
            permissions.AddRange(new List<Permission>
            {
                 new Permission("ViewDepartment"),
                 new Permission("AddDepartment"),
                 new Permission("EditDepartment"),
                 new Permission("DeleteDepartment"),
            });
            permissions.AddRange(new List<Permission>
            {
                 new Permission("AddManufacturing"),
                 new Permission("EditManufacturing"),
                 new Permission("DeleteManufacturing"),
                 new Permission("ViewManufacturing"),
            });
            // This block pairs an action name without a verb prefix, InterBranchTransfer, with its
            // View entry. It then adds Add and View entries for internal branch sales.
            permissions.AddRange(new List<Permission>
            {
                 new Permission("InterBranchTransfer"),
                 new Permission("ViewInterBranchTransfer"),
                 new Permission("AddInternalBranchSale"),
                 new Permission("ViewInternalBranchSale"),
            });
            // ManageAutoReorder is the last name appended, so it is the final element of the
            // returned list.
            permissions.AddRange(new List<Permission>
            {
                 new Permission("ManageAutoReorder"),
            });
            // The list is handed back as built, with no sorting and no duplicate filtering. Its
            // contents and order are exactly the sequence of AddRange calls above.
            return permissions;
        }
    }
}
