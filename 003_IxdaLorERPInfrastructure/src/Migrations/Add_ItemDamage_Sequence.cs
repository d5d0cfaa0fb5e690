/*
 * Rolls the database schema back when this migration is reverted, using Entity Framework Core's
 * Down step. Each builder call is queued as one schema operation and run in the order written. The
 * two tables OutboxMessages and EventStore go first. Then a Sequence column is removed from each
 * listed table, along with a few other columns on Suppliers, Groups, Currencies and Banks.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Add_ItemDamage_Sequence : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these two tables deletes every row stored in them, so a rollback cannot
            // keep outbox or event history.
            migrationBuilder.DropTable(
                name: "OutboxMessages");

            migrationBuilder.DropTable(
                name: "EventStore");

            // Each Sequence drop deletes that column's values. Reapplying the migration recreates
            // the column but not the old numbers.
            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Users");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "TransferVouchers");

            // Suppliers loses two columns, RowVersion and Sequence. Any model mapping that still
            // expects either column will fail against the rolled-back schema.
            migrationBuilder.DropColumn(
                name: "RowVersion",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "RecoveredSales");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Places");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Manufacturings");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Lockers");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Items");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "ItemDamages");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Inventories");

            // Groups and Currencies each lose IsDeleted as well as Sequence. After rollback, any
            // deletion flag that was set in these rows is gone.
            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Groups");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Groups");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Departments");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Currencies");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Currencies");

            // Banks loses five columns here: CreatedAt, CreatedBy, Sequence, UpdatedAt and
            // UpdatedBy. Their stored values are discarded.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Banks");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Banks");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Banks");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "Banks");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "Banks");

            // AccountsTrees and Accounts are the last Sequence columns removed.
            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "AccountsTrees");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Accounts");
        }
    }
}
