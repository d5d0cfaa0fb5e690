/*
 * Adds two indexes to the PurchaseInvoices table, a unique one on Number and a non-unique
 * composite one on SupplierInvoiceNumber then Date; Down drops both by the same names.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class addIndexingToPurchaseInvoice : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creating this index fails if existing rows already share a Number.
            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_Number",
                table: "PurchaseInvoices",
                column: "Number",
                unique: true);

            // Not unique, so repeated supplier invoice numbers stay allowed.
            migrationBuilder.CreateIndex(
                name: "IX_PurchaseInvoices_SupplierInvoiceNumber_Date",
                table: "PurchaseInvoices",
                columns: new[] { "SupplierInvoiceNumber", "Date" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_Number",
                table: "PurchaseInvoices");

            migrationBuilder.DropIndex(
                name: "IX_PurchaseInvoices_SupplierInvoiceNumber_Date",
                table: "PurchaseInvoices");
        }
    }
}
