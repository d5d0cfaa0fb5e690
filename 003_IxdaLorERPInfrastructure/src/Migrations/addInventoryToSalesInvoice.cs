/*
 * Links each sales invoice to an optional inventory. Up adds a nullable InventoryId column to
 * SalesInvoices, indexes it and ties it to Inventories.Id. Down undoes those steps in reverse
 * order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class addInventoryToSalesInvoice : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing invoice rows get null here and need no default inventory.
            migrationBuilder.AddColumn<Guid>(
                name: "InventoryId",
                table: "SalesInvoices",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_InventoryId",
                table: "SalesInvoices",
                column: "InventoryId");

            // With Restrict, the database rejects deleting an inventory that any sales invoice
            // still references.
            migrationBuilder.AddForeignKey(
                name: "FK_SalesInvoices_Inventories_InventoryId",
                table: "SalesInvoices",
                column: "InventoryId",
                principalTable: "Inventories",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in the reverse of Up's order because the column cannot be dropped while
            // the foreign key or index still depends on it.
            migrationBuilder.DropForeignKey(
                name: "FK_SalesInvoices_Inventories_InventoryId",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_InventoryId",
                table: "SalesInvoices");

            migrationBuilder.DropColumn(
                name: "InventoryId",
                table: "SalesInvoices");
        }
    }
}
