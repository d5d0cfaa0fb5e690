/*
 * Rolls the database schema back when this migration is reverted. Foreign keys are removed first,
 * then the tables they point to and other standalone tables, then indexes, then columns, and
 * finally three columns are narrowed to their earlier types. That order matters: a table cannot be
 * dropped while a constraint still references it, and a column cannot be dropped while an index or
 * key still depends on it. Any data in the removed tables and columns is discarded.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class MergedSinceManualRecoveredPurchase : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These constraints are dropped first. SalesInvoices still references Ports and Ships,
            // which are dropped below, and the CurrencyId columns removed later cannot go while a
            // foreign key depends on them.
            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Currencies_CurrencyId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Ports_PortId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Ships_ShipId",
                table: "SalesInvoices");

            migrationBuilder.DropForeignKey(
                name: "FK_Vouchers_Currencies_CurrencyId",
                table: "Vouchers");

            // Whole tables are dropped along with every row they hold, so a rollback cannot
            // restore their contents.
            migrationBuilder.DropTable(
                name: "CompanyProfiles");

            migrationBuilder.DropTable(
                name: "PasswordResetTokens");

            // Ports and Ships can be dropped only because their SalesInvoices foreign keys were
            // removed above.
            migrationBuilder.DropTable(
                name: "Ports");

            migrationBuilder.DropTable(
                name: "RefreshTokens");

            migrationBuilder.DropTable(
                name: "Ships");

            // Indexes are removed before the column drops below, since each one covers a column
            // that is about to disappear.
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_CurrencyId",
                table: "Vouchers");

            // IX_SalesInvoices_ClientRequestId must be gone before ClientRequestId is dropped
            // further down.
            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_ClientRequestId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_CurrencyId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_PortId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_ShipId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_ItemMovements_CreatedAt",
                table: "ItemMovements");

            migrationBuilder.DropIndex(
                name: "IX_ItemMovements_SourceDetailId",
                table: "ItemMovements");

            // Both InventoryDetails indexes involve ItemName, so they must be removed before that
            // column is dropped near the end.
            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_Inventory_ItemName",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ItemName_Null",
                table: "InventoryDetails");

            // The audit CreatedAt columns are dropped table by table here and below. Their values
            // are lost on rollback.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "CurrencyId",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "ExchangeRate",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "ForeignValue",
                table: "Vouchers");

            // Removing Email and MustChangePassword deletes that per-user data outright.
            migrationBuilder.DropColumn(
                name: "Email",
                table: "Users");

            migrationBuilder.DropColumn(
                name: "MustChangePassword",
                table: "Users");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "TransferVouchers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Shortcomings");

            migrationBuilder.DropColumn(
                name: "BankReference",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "ClientRequestId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "CurrencyId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "ExchangeRate",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "PortId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "ShipId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "ForeignPrice",
                table: "SalesInvoiceDetails");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "RecoveredSales");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "EnglishName",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ManualRecoveredSales");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ManualRecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "EnglishName",
                table: "Items");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ItemMovements");

            migrationBuilder.DropColumn(
                name: "SourceDetailId",
                table: "ItemMovements");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "ItemDamages");

            // ItemName is dropped only after both of its indexes were removed above.
            migrationBuilder.DropColumn(
                name: "ItemName",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "LastBootVersion",
                table: "DeviceActivations");

            migrationBuilder.DropColumn(
                name: "InvoiceLanguage",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "AccountTransfers");

            // Password goes back from nvarchar(256) to nvarchar(10). Every stored value must fit
            // in 10 characters, otherwise the alter cannot narrow the column.
            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "Users",
                type: "nvarchar(10)",
                maxLength: 10,
                nullable: false,
                oldClrType: typeof(string),
                oldType: "nvarchar(256)",
                oldMaxLength: 256);

            // The scale drops from 9 to 3 decimal places, so stored rates are rounded. For
            // example, 1.234567891 becomes 1.235. Precision stays at 18, so the integer part grows
            // from 9 to 15 digits and existing values cannot overflow.
            migrationBuilder.AlterColumn<decimal>(
                name: "ExchangeRate",
                table: "PurchaseInvoices",
                type: "decimal(18,3)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18,9)");

            // Currencies.ExchangeRate is narrowed the same way as the purchase invoice rate, so
            // both keep the same three-decimal scale after rollback.
            migrationBuilder.AlterColumn<decimal>(
                name: "ExchangeRate",
                table: "Currencies",
                type: "decimal(18,3)",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18,9)");
        }
    }
}
