/*
 * Migration that adds a nullable GUID InventoryId column to ItemMovements with an index over it,
 * and removes both on rollback; Up creates the column before its index, and Down undoes them in
 * reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <summary>
    /// Adds the <c>InventoryId</c> column to the existing <c>ItemMovements</c> table.
    /// The column is nullable so legacy rows remain valid.
    /// </summary>
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260725073018_AddItemMovementInventoryId")]
    public partial class AddItemMovementInventoryId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The SQL Server uniqueidentifier type maps to Guid, and existing rows get NULL.
            migrationBuilder.AddColumn<Guid>(
                name: "InventoryId",
                table: "ItemMovements",
                type: "uniqueidentifier",
                nullable: true);

            // The index is not unique, so many movements can share one InventoryId.
            migrationBuilder.CreateIndex(
                name: "IX_ItemMovements_InventoryId",
                table: "ItemMovements",
                column: "InventoryId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first because SQL Server will not drop a column that an index
            // still uses.
            migrationBuilder.DropIndex(
                name: "IX_ItemMovements_InventoryId",
                table: "ItemMovements");

            // Any InventoryId values stored since Up ran are lost here.
            migrationBuilder.DropColumn(
                name: "InventoryId",
                table: "ItemMovements");
        }
    }
}
