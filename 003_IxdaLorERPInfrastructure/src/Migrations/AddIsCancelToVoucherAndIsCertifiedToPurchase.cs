/*
 * Adds non-nullable boolean columns IsCancel to Vouchers and IsCertified to PurchaseInvoices, and
 * Down drops them again; the paired designer model already includes both properties.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddIsCancelToVoucherAndIsCertifiedToPurchase : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsCancel",
                table: "Vouchers",
                nullable: false,
                defaultValue: false);

            // Existing purchase invoice rows get true here, while existing vouchers get false for
            // IsCancel.
            migrationBuilder.AddColumn<bool>(
                name: "IsCertified",
                table: "PurchaseInvoices",
                nullable: false,
                defaultValue: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns loses every stored flag; running Up again restores only the
            // defaults.
            migrationBuilder.DropColumn(
                name: "IsCancel",
                table: "Vouchers");

            migrationBuilder.DropColumn(
                name: "IsCertified",
                table: "PurchaseInvoices");
        }
    }
}
