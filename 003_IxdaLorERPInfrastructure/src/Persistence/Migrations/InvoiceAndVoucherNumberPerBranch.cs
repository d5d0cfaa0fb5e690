/*
 * An Entity Framework Core migration that changes document numbering from one shared sequence to
 * one sequence per department on seven tables. Up drops the old unique indexes, which keyed on
 * Number (plus Type or DamageState where present), and then creates composite unique indexes that
 * add DepartmentId. Each new index is filtered to rows whose DepartmentId is not null. Down drops
 * those indexes and rebuilds the earlier set, including two non-unique indexes filtered on
 * IsInternalBranchInvoice. In both directions every drop runs before any create, because two index
 * names are used by both the old and the new set.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260522153739_InvoiceAndVoucherNumberPerBranch")]
    public partial class InvoiceAndVoucherNumberPerBranch : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old indexes are dropped first: while they exist, the same Number and Type in two
            // departments would still be rejected.
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_Number_Type",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_Number_Type",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Number",
                table: "SalesInvoices");

            // This drop must come before the create further down, which uses the same name on the
            // same table. Without it, that create would fail because the index already exists.
            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Number_DepartmentId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_Number",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredPurchases_Number",
                table: "RecoveredPurchases");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_Number",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_Number_DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_ItemDamages_Number_DamageState",
                table: "ItemDamages");

            // Uniqueness now covers Number, Type and DepartmentId together. For example, (5, Type
            // A, department 1) and (5, Type A, department 2) may both exist, but a second (5, Type
            // A, department 1) is rejected. Rows with a null DepartmentId fall outside the filter,
            // so any number of them may repeat a Number and Type.
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_Number_Type_DepartmentId",
                table: "Vouchers",
                columns: new[] { "Number", "Type", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_Number_Type_DepartmentId",
                table: "TransferVouchers",
                columns: new[] { "Number", "Type", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            // This name replaces the old non-unique index, which was filtered on
            // IsInternalBranchInvoice. The new index is unique and covers every row that has a
            // department.
            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_Number_DepartmentId",
                table: "SalesInvoices",
                columns: new[] { "Number", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredSales_Number_DepartmentId",
                table: "RecoveredSales",
                columns: new[] { "Number", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredPurchases_Number_DepartmentId",
                table: "RecoveredPurchases",
                columns: new[] { "Number", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_Number_DepartmentId",
                table: "PurchaseInvoices",
                columns: new[] { "Number", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");

            // DamageState stays in the key, so one number can be reused in the same department
            // under a different damage state.
            migrationBuilder.CreateIndex(
                name: "IX_ItemDamages_Number_DamageState_DepartmentId",
                table: "ItemDamages",
                columns: new[] { "Number", "DamageState", "DepartmentId" },
                unique: true,
                filter: "[DepartmentId] IS NOT NULL");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes the per-department indexes first, since the SalesInvoices and
            // PurchaseInvoices names are recreated below with a different definition.
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_Number_Type_DepartmentId",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_TransferVouchers_Number_Type_DepartmentId",
                table: "TransferVouchers");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Number_DepartmentId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_Number_DepartmentId",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredPurchases_Number_DepartmentId",
                table: "RecoveredPurchases");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_Number_DepartmentId",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_ItemDamages_Number_DamageState_DepartmentId",
                table: "ItemDamages");

            // Recreating these unique indexes without DepartmentId fails if the data now holds the
            // same Number and Type in two departments. Such rows can appear once Up has been
            // applied.
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_Number_Type",
                table: "Vouchers",
                columns: new[] { "Number", "Type" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_Number_Type",
                table: "TransferVouchers",
                columns: new[] { "Number", "Type" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_Number",
                table: "SalesInvoices",
                column: "Number",
                unique: true);

            // This index is non-unique and covers only rows with IsInternalBranchInvoice = 1.
            // Within those rows, Number and DepartmentId may repeat.
            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_Number_DepartmentId",
                table: "SalesInvoices",
                columns: new[] { "Number", "DepartmentId" },
                unique: false,
                filter: "[IsInternalBranchInvoice] = 1");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredSales_Number",
                table: "RecoveredSales",
                column: "Number",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredPurchases_Number",
                table: "RecoveredPurchases",
                column: "Number",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_Number",
                table: "PurchaseInvoices",
                column: "Number",
                unique: true);

            // Rebuilds the same non-unique, IsInternalBranchInvoice-filtered index for purchase
            // invoices. It sits alongside the unique Number index created just above.
            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_Number_DepartmentId",
                table: "PurchaseInvoices",
                columns: new[] { "Number", "DepartmentId" },
                unique: false,
                filter: "[IsInternalBranchInvoice] = 1");

            // This restores uniqueness of Number and DamageState across all departments. The
            // create fails if per-department numbering has already produced duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_ItemDamages_Number_DamageState",
                table: "ItemDamages",
                columns: new[] { "Number", "DamageState" },
                unique: true);
        }
    }
}
