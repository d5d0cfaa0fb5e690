/*
 * Adds a required decimal(18, 3) PurchaseOutReduction column to InventoryDetails on Up and drops
 * it on Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class addpurchaseOutReductioncolumtoinventorydetalies : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows that already exist get 0, since a NOT NULL column added without a default would
            // fail on a non-empty table.
            migrationBuilder.AddColumn<decimal>(
                name: "PurchaseOutReduction",
                table: "InventoryDetails",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Stored values are lost, so re-applying Up resets every row to 0.
            migrationBuilder.DropColumn(
                name: "PurchaseOutReduction",
                table: "InventoryDetails");
        }
    }
}
