/*
 * Adds two NOT NULL decimal(18, 3) columns, NewExchangeRate and TotelLiby, to PurchaseInvoices in
 * Up and drops them in Down. The partial class's BuildTargetModel describes the model after Up has
 * run.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20191210131051_AddCoulumnInPurchase")]
    public partial class AddCoulumnInPurchase : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows already in the table get 0 in both columns, because a NOT NULL column needs a
            // value for them.
            migrationBuilder.AddColumn<decimal>(
                name: "NewExchangeRate",
                table: "PurchaseInvoices",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: "TotelLiby",
                table: "PurchaseInvoices",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards the values stored in them.
            migrationBuilder.DropColumn(
                name: "NewExchangeRate",
                table: "PurchaseInvoices");

            migrationBuilder.DropColumn(
                name: "TotelLiby",
                table: "PurchaseInvoices");
        }
    }
}
