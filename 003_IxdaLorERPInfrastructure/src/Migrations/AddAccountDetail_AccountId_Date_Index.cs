/*
 * Entity Framework Core migration that swaps the single-column AccountId index on AccountDetails
 * for a composite (AccountId, Date) index and adds a required IsCertified flag to SalesInvoices;
 * Down undoes each step in reverse order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260508180642_AddAccountDetail_AccountId_Date_Index")]
    public partial class AddAccountDetail_AccountId_Date_Index : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The composite index created below leads with AccountId, so it can still serve
            // lookups filtered on AccountId alone.
            migrationBuilder.DropIndex(
                name: "IX_AccountDetails_AccountId",
                table: "AccountDetails");

            // The default of false fills existing invoice rows, which a non-nullable column needs.
            migrationBuilder.AddColumn<bool>(
                name: "IsCertified",
                table: "SalesInvoices",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Within one account, entries are ordered by Date, suiting date-range or date-ordered
            // reads per account.
            migrationBuilder.CreateIndex(
                name: "IX_AccountDetails_AccountId_Date",
                table: "AccountDetails",
                columns: new[] { "AccountId", "Date" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AccountDetails_AccountId_Date",
                table: "AccountDetails");

            // Dropping the column discards stored IsCertified values; reapplying Up resets every
            // row to false.
            migrationBuilder.DropColumn(
                name: "IsCertified",
                table: "SalesInvoices");

            migrationBuilder.CreateIndex(
                name: "IX_AccountDetails_AccountId",
                table: "AccountDetails",
                column: "AccountId");
        }
    }
}
