/*
 * Migration that repoints InventoryMovementDetails from item measure units to items. Up drops the
 * old foreign key, renames the column and its index, then adds a key to Items; Down runs the same
 * four steps back toward ItemMeasureUnits.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class CreateInventoryMovementDetailsItemIdCulomn : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint names the old column and table, so it is dropped before the column is
            // renamed.
            migrationBuilder.DropForeignKey(
                name: "FK_InventoryMovementDetails_ItemMeasureUnits_ItemMeasureUnitId",
                table: "InventoryMovementDetails");

            // A rename keeps the stored Guid values, so the key added below needs each one to
            // match an Id in Items.
            migrationBuilder.RenameColumn(
                name: "ItemMeasureUnitId",
                table: "InventoryMovementDetails",
                newName: "ItemId");

            migrationBuilder.RenameIndex(
                name: "IX_InventoryMovementDetails_ItemMeasureUnitId",
                table: "InventoryMovementDetails",
                newName: "IX_InventoryMovementDetails_ItemId");

            // Cascade means deleting an item deletes its movement detail rows.
            migrationBuilder.AddForeignKey(
                name: "FK_InventoryMovementDetails_Items_ItemId",
                table: "InventoryMovementDetails",
                column: "ItemId",
                principalTable: "Items",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_InventoryMovementDetails_Items_ItemId",
                table: "InventoryMovementDetails");

            migrationBuilder.RenameColumn(
                name: "ItemId",
                table: "InventoryMovementDetails",
                newName: "ItemMeasureUnitId");

            migrationBuilder.RenameIndex(
                name: "IX_InventoryMovementDetails_ItemId",
                table: "InventoryMovementDetails",
                newName: "IX_InventoryMovementDetails_ItemMeasureUnitId");

            // The restored key needs the stored values to match Ids in ItemMeasureUnits again.
            migrationBuilder.AddForeignKey(
                name: "FK_InventoryMovementDetails_ItemMeasureUnits_ItemMeasureUnitId",
                table: "InventoryMovementDetails",
                column: "ItemMeasureUnitId",
                principalTable: "ItemMeasureUnits",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
