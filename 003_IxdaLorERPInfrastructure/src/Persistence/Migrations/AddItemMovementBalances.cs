/*
 * Schema migration that adds nullable QuantityBefore and QuantityAfter decimal columns to the
 * ItemMovements table in Up, and removes both again in Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260704013155_AddItemMovementBalances")]
    public partial class AddItemMovementBalances : Migration
    {
        /// <summary>
        /// Both columns are nullable, so existing movement rows get null and need no default value.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // decimal(18,9) allows 18 digits with 9 after the point, so at most 9 integer digits,
            // for example 123456789.123456789.
            migrationBuilder.AddColumn<decimal>(
                name: "QuantityAfter",
                table: "ItemMovements",
                type: "decimal(18,9)",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "QuantityBefore",
                table: "ItemMovements",
                type: "decimal(18,9)",
                nullable: true);
        }

        /// <summary>
        /// Dropping the columns discards any balances stored in them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "QuantityAfter",
                table: "ItemMovements");

            migrationBuilder.DropColumn(
                name: "QuantityBefore",
                table: "ItemMovements");
        }
    }
}
