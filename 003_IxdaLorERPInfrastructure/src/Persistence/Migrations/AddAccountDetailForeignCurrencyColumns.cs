/*
 * Adds four nullable decimal columns to the AccountDetails table when applied, and drops the same
 * four by name when rolled back. Up and Down must list matching column names, or a rollback leaves
 * columns behind or fails. Existing rows get null in the new columns rather than a default value.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260613170748_AddAccountDetailForeignCurrencyColumns")]
    public partial class AddAccountDetailForeignCurrencyColumns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // decimal(18,3) allows 15 digits before the point and 3 after, so a rate such as
            // 0.0456 cannot be stored exactly.
            migrationBuilder.AddColumn<decimal>(
                name: "ExchangeRate",
                table: "AccountDetails",
                type: "decimal(18,3)",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "ForeignBalance",
                table: "AccountDetails",
                type: "decimal(18,3)",
                nullable: true);

            // ForeignCreditor and ForeignDebtor share the same precision and nullability as
            // ForeignBalance.
            migrationBuilder.AddColumn<decimal>(
                name: "ForeignCreditor",
                table: "AccountDetails",
                type: "decimal(18,3)",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "ForeignDebtor",
                table: "AccountDetails",
                type: "decimal(18,3)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any values already written to them.
            migrationBuilder.DropColumn(
                name: "ExchangeRate",
                table: "AccountDetails");

            migrationBuilder.DropColumn(
                name: "ForeignBalance",
                table: "AccountDetails");

            migrationBuilder.DropColumn(
                name: "ForeignCreditor",
                table: "AccountDetails");

            migrationBuilder.DropColumn(
                name: "ForeignDebtor",
                table: "AccountDetails");
        }
    }
}
