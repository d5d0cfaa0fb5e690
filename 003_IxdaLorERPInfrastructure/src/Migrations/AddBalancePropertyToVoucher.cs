/*
 * Adds a non-nullable decimal Balance column to the Vouchers table when applied, and drops it on
 * rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddBalancePropertyToVoucher : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows already in Vouchers get 0, because a non-nullable column needs a value for
            // them.
            migrationBuilder.AddColumn<decimal>(
                name: "Balance",
                table: "Vouchers",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back loses every stored balance.
            migrationBuilder.DropColumn(
                name: "Balance",
                table: "Vouchers");
        }
    }
}
