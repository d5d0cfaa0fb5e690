/*
 * Rolls the database schema back with Entity Framework Core's migration builder. It removes
 * department scoping, machine binding, internal branch invoices, sequence and audit columns, and
 * three whole tables, then restores EventStore tracking columns, an Account balance and unique
 * indexes that ignore departments. Down runs in a strict order: foreign keys, then tables, then
 * indexes, then columns, then index renames, added columns and new indexes. The order matters
 * because SQL Server will not drop a column that a constraint or index still references. The new
 * unique indexes can only be built after the department columns they used to include are gone.
 * Data in dropped columns and tables is lost, and adding columns back gives defaults, not the old
 * values.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Recovery_Consolidated : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys from business tables to Departments are removed first. While any of
            // them exists, the matching DepartmentId or LinkedDepartmentId column and its
            // supporting index cannot be dropped later in this method.
            migrationBuilder.DropForeignKey(
                name: "FK_AccountDetails_Departments_DepartmentId",
                table: "AccountDetails");

            // Accounts has two constraints to Departments, one for its own department and one for
            // the partner department. Both must go before the DepartmentId and PartnerDepartmentId
            // columns are dropped further down.
            migrationBuilder.DropForeignKey(
                name: "FK_Accounts_Departments_DepartmentId",
                table: "Accounts");

            migrationBuilder.DropForeignKey(
                name: "FK_Accounts_Departments_PartnerDepartmentId",
                table: "Accounts");

            migrationBuilder.DropForeignKey(
                name: "FK_Customers_Departments_DepartmentId",
                table: "Customers");

            // Customers, like Suppliers below, has a second link to Departments through
            // LinkedDepartmentId. It is dropped here so that column and its composite index can be
            // removed.
            migrationBuilder.DropForeignKey(
                name: "FK_Customers_Departments_LinkedDepartmentId",
                table: "Customers");

            migrationBuilder.DropForeignKey(
                name: "FK_InventoryDetailAccountingHistories_Departments_DepartmentId",
                table: "InventoryDetailAccountingHistories");

            migrationBuilder.DropForeignKey(
                name: "FK_ItemDamages_Departments_DepartmentId",
                table: "ItemDamages");

            migrationBuilder.DropForeignKey(
                name: "FK_ItemMovements_Departments_DepartmentId",
                table: "ItemMovements");

            migrationBuilder.DropForeignKey(
                name: "FK_PurchaseExpenses_Departments_DepartmentId",
                table: "PurchaseExpenses");

            migrationBuilder.DropForeignKey(
                name: "FK_PurchaseInvoices_Departments_DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_RecoveredPurchases_Departments_DepartmentId",
                table: "RecoveredPurchases");

            migrationBuilder.DropForeignKey(
                name: "FK_RecoveredSales_Departments_DepartmentId",
                table: "RecoveredSales");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Departments_DepartmentId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_Sessions_Departments_DepartmentId",
                table: "Sessions");

            migrationBuilder.DropForeignKey(
                name: "FK_Suppliers_Departments_DepartmentId",
                table: "Suppliers");

            migrationBuilder.DropForeignKey(
                name: "FK_Suppliers_Departments_LinkedDepartmentId",
                table: "Suppliers");

            migrationBuilder.DropForeignKey(
                name: "FK_TransferVouchers_Departments_DepartmentId",
                table: "TransferVouchers");

            // TransferVouchers reference Departments twice, once for the source and once for
            // TargetDepartmentId. Both constraints are cleared before the columns are dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_TransferVouchers_Departments_TargetDepartmentId",
                table: "TransferVouchers");

            migrationBuilder.DropForeignKey(
                name: "FK_Treasuries_Departments_DepartmentId",
                table: "Treasuries");

            migrationBuilder.DropForeignKey(
                name: "FK_UserLogs_Departments_DepartmentId",
                table: "UserLogs");

            // This is the only constraint here that points at EventStore rather than Departments.
            // It is removed so the UserLogs.StoredEventId column and its index can be dropped
            // later.
            migrationBuilder.DropForeignKey(
                name: "FK_UserLogs_EventStore_StoredEventId",
                table: "UserLogs");

            migrationBuilder.DropForeignKey(
                name: "FK_Vouchers_Departments_DepartmentId",
                table: "Vouchers");

            // Whole tables are dropped after the cross-table constraints are gone. Dropping a
            // table removes its own constraints and indexes with it, so these three need no
            // separate DropForeignKey or DropIndex calls, but every row in them is discarded.
            migrationBuilder.DropTable(
                name: "FiscalYears");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "TransferVoucherItems");

            // Indexes are dropped before any column drop, because SQL Server refuses to drop a
            // column that an index still covers.
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_DepartmentId",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_UserLogs_DepartmentId",
                table: "UserLogs");

            migrationBuilder.DropIndex(
                name: "IX_UserLogs_StoredEventId",
                table: "UserLogs");

            // This index covers BoundMachineId, one of the four machine-binding columns removed
            // from Treasuries in the column phase.
            migrationBuilder.DropIndex(
                name: "IX_Treasuries_BoundMachineId",
                table: "Treasuries");

            migrationBuilder.DropIndex(
                name: "IX_Treasuries_DepartmentId",
                table: "Treasuries");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_DepartmentId",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_TargetDepartmentId",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_Suppliers_DepartmentId",
                table: "Suppliers");

            // Composite index over both department columns of Suppliers. It has to go before
            // either DepartmentId or LinkedDepartmentId is dropped.
            migrationBuilder.DropIndex(
                name: "IX_Suppliers_DepartmentId_LinkedDepartmentId",
                table: "Suppliers");

            migrationBuilder.DropIndex(
                name: "IX_Suppliers_LinkedDepartmentId",
                table: "Suppliers");

            // Per-department uniqueness on supplier numbers. It is replaced at the end of this
            // method by a unique index on Number alone.
            migrationBuilder.DropIndex(
                name: "IX_Suppliers_Number_DepartmentId",
                table: "Suppliers");

            migrationBuilder.DropIndex(
                name: "IX_Sessions_DepartmentId",
                table: "Sessions");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_DepartmentId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Number_DepartmentId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_DepartmentId",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredPurchases_DepartmentId",
                table: "RecoveredPurchases");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_Number_DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseExpenses_DepartmentId",
                table: "PurchaseExpenses");

            migrationBuilder.DropIndex(
                name: "IX_ItemMovements_DepartmentId",
                table: "ItemMovements");

            migrationBuilder.DropIndex(
                name: "IX_ItemDamages_DepartmentId",
                table: "ItemDamages");

            // This InventoryDetails index includes OriginalCostBasis. It must be removed before
            // that column is dropped in the column phase.
            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_Source_AvailableQuantity_OriginalCostBasis",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetailAccountingHistories_DepartmentId",
                table: "InventoryDetailAccountingHistories");

            // The Departments table itself stays. Only its Number, IsMain and Level columns are
            // removed, so the two indexes on them are dropped first.
            migrationBuilder.DropIndex(
                name: "IX_Departments_Number",
                table: "Departments");

            migrationBuilder.DropIndex(
                name: "UX_Departments_IsMain_Single",
                table: "Departments");

            migrationBuilder.DropIndex(
                name: "IX_Customers_DepartmentId",
                table: "Customers");

            migrationBuilder.DropIndex(
                name: "IX_Customers_DepartmentId_LinkedDepartmentId",
                table: "Customers");

            migrationBuilder.DropIndex(
                name: "IX_Customers_LinkedDepartmentId",
                table: "Customers");

            // Per-department customer uniqueness. It is dropped here and re-created later over
            // Number and Type only.
            migrationBuilder.DropIndex(
                name: "IX_Customers_Number_Type_DepartmentId",
                table: "Customers");

            migrationBuilder.DropIndex(
                name: "IX_Accounts_DepartmentId_PartnerDepartmentId",
                table: "Accounts");

            // The two per-department account indexes are dropped here and rebuilt later without
            // DepartmentId as IX_Accounts_Name_Type and IX_Accounts_Number.
            migrationBuilder.DropIndex(
                name: "IX_Accounts_Name_Type_DepartmentId",
                table: "Accounts");

            migrationBuilder.DropIndex(
                name: "IX_Accounts_Number_DepartmentId",
                table: "Accounts");

            migrationBuilder.DropIndex(
                name: "IX_Accounts_PartnerDepartmentId",
                table: "Accounts");

            migrationBuilder.DropIndex(
                name: "IX_AccountDetails_DepartmentId",
                table: "AccountDetails");

            // Column drops start here. Each one is possible only because its foreign key and
            // indexes were removed in the earlier phases.
            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "UserLogs");

            // IpAddress and UserAgent had no index or constraint removed above, so their position
            // within the column phase is free.
            migrationBuilder.DropColumn(
                name: "IpAddress",
                table: "UserLogs");

            migrationBuilder.DropColumn(
                name: "StoredEventId",
                table: "UserLogs");

            migrationBuilder.DropColumn(
                name: "UserAgent",
                table: "UserLogs");

            // BoundAt, BoundByUserId, BoundMachineId and BoundMachineName together hold a
            // treasury's machine binding. All four are removed, so no partial binding data is left
            // behind.
            migrationBuilder.DropColumn(
                name: "BoundAt",
                table: "Treasuries");

            migrationBuilder.DropColumn(
                name: "BoundByUserId",
                table: "Treasuries");

            migrationBuilder.DropColumn(
                name: "BoundMachineId",
                table: "Treasuries");

            migrationBuilder.DropColumn(
                name: "BoundMachineName",
                table: "Treasuries");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Treasuries");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "TransferVouchers");

            // Kind is removed together with the department columns of TransferVouchers. It had no
            // index dropped above, so it depends on nothing earlier.
            migrationBuilder.DropColumn(
                name: "Kind",
                table: "TransferVouchers");

            migrationBuilder.DropColumn(
                name: "TargetDepartmentId",
                table: "TransferVouchers");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "LinkedDepartmentId",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Sessions");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "SalesInvoices");

            // IsInternalBranchInvoice and LinkedInvoiceId are removed from sales invoices here and
            // from purchase invoices a few steps later, keeping both invoice tables in the same
            // shape.
            migrationBuilder.DropColumn(
                name: "IsInternalBranchInvoice",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "LinkedInvoiceId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "RecoveredSales");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "IsInternalBranchInvoice",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "LinkedInvoiceId",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "PurchaseExpenses");

            // Sequence columns are removed from OrigenNumbers here, and from ItemGroups and
            // Categories further on.
            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "OrigenNumbers");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "ItemMovements");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "ItemGroups");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "ItemDamages");

            // OriginalCostBasis can be dropped only because the index that included it was removed
            // in the index phase.
            migrationBuilder.DropColumn(
                name: "OriginalCostBasis",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "InventoryDetailAccountingHistories");

            // EventStore.DepartmentId had no constraint or index dropped earlier, so it is removed
            // directly.
            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "EventStore");

            migrationBuilder.DropColumn(
                name: "IsMain",
                table: "Departments");

            migrationBuilder.DropColumn(
                name: "Level",
                table: "Departments");

            migrationBuilder.DropColumn(
                name: "Number",
                table: "Departments");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "LinkedDepartmentId",
                table: "Customers");

            // Categories loses its audit columns, its IsDeleted flag and Sequence. Any rows that
            // were soft-deleted become indistinguishable from active ones after this.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "Categories");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Accounts");

            migrationBuilder.DropColumn(
                name: "PartnerDepartmentId",
                table: "Accounts");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "AccountDetails");

            // The renames only change index names back to shorter forms, for example
            // AvailableQuantity_ItemExpiryDate becomes Qty_Expiry. The indexed columns and their
            // contents stay as they are.
            migrationBuilder.RenameIndex(
                name: "IX_InventoryDetails_ItemId_InventoryId_AvailableQuantity_ItemExpiryDate",
                table: "InventoryDetails",
                newName: "IX_InventoryDetails_ItemId_InventoryId_Qty_Expiry");

            migrationBuilder.RenameIndex(
                name: "IX_InventoryDetails_InventoryId_ItemId_State_AvailableQuantity",
                table: "InventoryDetails",
                newName: "IX_InventoryDetails_InventoryId_ItemId_State_Qty");

            // CausationId, CorrelationId and UserId are added back to EventStore as nullable
            // nvarchar(100), so existing event rows receive NULL in each.
            migrationBuilder.AddColumn<string>(
                name: "CausationId",
                table: "EventStore",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CorrelationId",
                table: "EventStore",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            // IdempotencyKey is NOT NULL. The defaultValue lets the column be added to a table
            // that already has rows, because each existing row is filled with that value.
            migrationBuilder.AddColumn<string>(
                name: "IdempotencyKey",
                table: "EventStore",
                type: "nvarchar(200)",
                maxLength: 200,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "UserId",
                table: "EventStore",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            // Balance uses decimal(18,3), which allows up to 15 integer digits and 3 fractional
            // ones, for example 123456789012345.678. Existing accounts get 0, and nothing in this
            // method computes a balance from other data.
            migrationBuilder.AddColumn<decimal>(
                name: "Balance",
                table: "Accounts",
                type: "decimal(18,3)",
                nullable: false,
                defaultValue: 0m);

            // Supplier numbers become unique across all departments instead of per department.
            // Index creation fails if two suppliers that were in different departments share a
            // Number.
            migrationBuilder.CreateIndex(
                name: "IX_Suppliers_Number",
                table: "Suppliers",
                column: "Number",
                unique: true);

            // This must come after the IdempotencyKey column is added above. Once created, it
            // allows at most one event per key value.
            migrationBuilder.CreateIndex(
                name: "IX_EventStore_IdempotencyKey",
                table: "EventStore",
                column: "IdempotencyKey",
                unique: true);

            // Customers must be unique by the Number and Type pair regardless of department.
            // Creation fails if such a pair repeats across former departments.
            migrationBuilder.CreateIndex(
                name: "IX_Customers_Number_Type",
                table: "Customers",
                columns: new[] { "Number", "Type" },
                unique: true);

            // Account Name and Type together become unique across the whole table. Pairs that used
            // to differ only by department would stop this index from being built.
            migrationBuilder.CreateIndex(
                name: "IX_Accounts_Name_Type",
                table: "Accounts",
                columns: new[] { "Name", "Type" },
                unique: true);

            // Account numbers become globally unique. This is the final step, so it runs only
            // after every department column on Accounts has been dropped.
            migrationBuilder.CreateIndex(
                name: "IX_Accounts_Number",
                table: "Accounts",
                column: "Number",
                unique: true);
        }
    }
}
