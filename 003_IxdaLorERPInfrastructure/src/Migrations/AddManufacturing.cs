/*
 * Reverses the manufacturing schema change by undoing it in dependency order. Foreign keys from
 * InventoryDetails go first, then the four manufacturing tables, then the InventoryDetails
 * indexes, then the added columns. Last, PurchaseInvoicedetailId becomes required again.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddManufacturing : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These constraints must be removed before the tables they point to can be dropped,
            // because the database rejects dropping a table that a foreign key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_InventoryDetails_InventoryMovementDetails_InventoryMovementDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropForeignKey(
                name: "FK_InventoryDetails_ItemDamageDetails_ItemDamageDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropForeignKey(
                name: "FK_InventoryDetails_ManufacturingDetails_ManufacturingDetailId",
                table: "InventoryDetails");

            // Table drops come only after the three InventoryDetails foreign keys above are gone.
            migrationBuilder.DropTable(
                name: "ManufacturingDetailLocations");

            migrationBuilder.DropTable(
                name: "ManufacturingExpenses");

            migrationBuilder.DropTable(
                name: "ManufacturingDetails");

            migrationBuilder.DropTable(
                name: "Manufacturings");

            // Each index is dropped before its column, since SQL Server will not drop a column
            // that an index still depends on.
            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_InventoryMovementDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ItemDamageDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ManufacturingDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_Source",
                table: "InventoryDetails");

            // The Items change is independent of the InventoryDetails steps, so its place in the
            // sequence is free.
            migrationBuilder.DropColumn(
                name: "ItemStatus",
                table: "Items");

            // Each of these columns lost its index and foreign key above, so it can now be
            // removed.
            migrationBuilder.DropColumn(
                name: "InventoryMovementDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "ItemDamageDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "ManufacturingDetailId",
                table: "InventoryDetails");

            migrationBuilder.DropColumn(
                name: "Source",
                table: "InventoryDetails");

            // Restores the non-null constraint on PurchaseInvoicedetailId. The defaultValue is
            // used for rows that hold null when the column is altered.
            migrationBuilder.AlterColumn<Guid>(
                name: "PurchaseInvoicedetailId",
                table: "InventoryDetails",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier",
                oldNullable: true);
        }
    }
}
