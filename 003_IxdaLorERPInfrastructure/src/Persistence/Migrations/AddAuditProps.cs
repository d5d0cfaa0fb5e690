/*
 * Reverts an Entity Framework Core migration when the database is rolled back past it. Down issues
 * a fixed series of drop operations through the MigrationBuilder. First it drops one table, then
 * columns on Vouchers. Next it drops the CreatedAt, CreatedBy, UpdatedAt and UpdatedBy columns
 * from five tables, and finally one column on Customers. Each drop discards the data stored in
 * that table or column, so rolling back loses that data.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddAuditProps : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table removes all of its rows. It comes first because EF Core runs
            // these operations in the order they are added.
            migrationBuilder.DropTable(
                name: "AccountTransfers");

            // IsReleased, IsReserved and ReleasedDate are removed together from Vouchers, and any
            // values stored in them are lost.
            migrationBuilder.DropColumn(
                name: "IsReleased",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "IsReserved",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "ReleasedDate",
                table: "Vouchers");

            // The same four-column set is dropped from each table in turn, so adding a table to
            // that set means four more DropColumn calls here.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "OrigenNumbers");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "OrigenNumbers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "OrigenNumbers");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "OrigenNumbers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "MeasureUnits");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Manufacturings");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Manufacturings");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "Manufacturings");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "Manufacturings");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Lockers");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Lockers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "Lockers");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "Lockers");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "InventoryMovemens");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "InventoryMovemens");

            // InventoryMovemens also loses IsDeleted and Sequence beyond the four shared columns,
            // for six drops in total.
            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "InventoryMovemens");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "InventoryMovemens");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "InventoryMovemens");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "InventoryMovemens");

            // The last step touches only Customers, removing its DefaultSaleType column.
            migrationBuilder.DropColumn(
                name: "DefaultSaleType",
                table: "Customers");
        }
    }
}
