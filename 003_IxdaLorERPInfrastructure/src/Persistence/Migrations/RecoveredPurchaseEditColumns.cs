/*
 * EF Core migration that adds a nullable account reference to RecoveredPurchases, with an index
 * and a foreign key to Accounts, and a nullable reference column to RecoveredPurchaseDetails; Down
 * undoes each step in reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260707001755_RecoveredPurchaseEditColumns")]
    public partial class RecoveredPurchaseEditColumns : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and need no backfill.
            migrationBuilder.AddColumn<Guid>(
                name: "PaymentAccountId",
                table: "RecoveredPurchases",
                type: "uniqueidentifier",
                nullable: true);

            // Only the column is added here, with no index or foreign key, so its values are not
            // checked against any table.
            migrationBuilder.AddColumn<Guid>(
                name: "PurchaseInvoiceDetailId",
                table: "RecoveredPurchaseDetails",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredPurchases_PaymentAccountId",
                table: "RecoveredPurchases",
                column: "PaymentAccountId");

            // Restrict makes deleting a referenced Account fail rather than clearing or deleting
            // purchases; NULL values are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_RecoveredPurchases_Accounts_PaymentAccountId",
                table: "RecoveredPurchases",
                column: "PaymentAccountId",
                principalTable: "Accounts",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first, then the index, because SQL Server will not drop a column
            // that they still depend on.
            migrationBuilder.DropForeignKey(
                name: "FK_RecoveredPurchases_Accounts_PaymentAccountId",
                table: "RecoveredPurchases");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredPurchases_PaymentAccountId",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "PaymentAccountId",
                table: "RecoveredPurchases");

            migrationBuilder.DropColumn(
                name: "PurchaseInvoiceDetailId",
                table: "RecoveredPurchaseDetails");
        }
    }
}
