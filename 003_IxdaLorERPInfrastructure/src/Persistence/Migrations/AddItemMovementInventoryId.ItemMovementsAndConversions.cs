/*
 * Adds a nullable inventory reference and a row-version column to item_movements and a nullable
 * display quantity to item_conversions, which Down drops again.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260725073018_AddItemMovementInventoryId")]
    public partial class AddItemMovementInventoryId : Migration
    {
        public AddItemMovementInventoryId()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder) {
            // Nullable, so existing movement rows need no value and keep NULL until one is
            // written.
            migrationBuilder.AddColumn<long>(
                name: "InventoryId",
                table: "item_movements",
                type: "bigint",
                nullable: true);

            // SQL Server sets a new rowversion value on every insert and update, which lets EF
            // Core detect conflicting concurrent edits of a movement.
            migrationBuilder.AddColumn<byte[]>(
                name: "Version",
                table: "item_movements",
                type: "rowversion",
                rowVersion: true,
                nullable: false,
                defaultValue: new byte[0]);

            migrationBuilder.AddColumn<decimal>(
                name: "DisplayQtyInInventoryUnit",
                table: "item_conversions",
                type: "decimal(18,6)",
                nullable: true);
        }

        /// <summary>
        /// Dropping these columns discards any data stored in them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder) {
            migrationBuilder.DropColumn(
                name: "InventoryId",
                table: "item_movements");

            migrationBuilder.DropColumn(
                name: "Version",
                table: "item_movements");

            migrationBuilder.DropColumn(
                name: "DisplayQtyInInventoryUnit",
                table: "item_conversions");
        }
    }
}
