/*
 * An EF Core migration that adds a Status column to SalesInvoices, a stored lowercase copy of item
 * names, and a Barcodes table linked to item measure units. It also reshapes the indexes on Items,
 * InventoryDetails and Lockers. Up applies these changes. Down reverses them: it drops the
 * Barcodes table and the new indexes, then the new columns, and finally recreates the two indexes
 * that Up removed.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20251225155853_Add_Barcode_Entity_SalesInvoiceStatus")]
    public partial class Add_Barcode_Entity_SalesInvoiceStatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping IX_Items_Name removes the database-level uniqueness of item names. Down
            // recreates it with unique: true, so rolling back fails if duplicate names were stored
            // in the meantime.
            migrationBuilder.DropIndex(
                name: "IX_Items_Name",
                table: "Items");

            // The single-column ItemId index goes away; the composite indexes created below that
            // lead with ItemId can serve lookups by ItemId instead.
            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ItemId",
                table: "InventoryDetails");

            // The column is non-nullable, so the default SQL gives every existing invoice row the
            // value 'Active'. Without it, adding the column to a table that already has rows would
            // fail.
            migrationBuilder.AddColumn<string>(
                name: "Status",
                table: "SalesInvoices",
                type: "nvarchar(255)",
                maxLength: 255,
                nullable: false,
                defaultValueSql: "'Active'");

            // SQL Server computes this as LOWER(Name) on each write and persists the result, which
            // makes it indexable below. Application code cannot set it directly.
            migrationBuilder.AddColumn<string>(
                name: "NameLower",
                table: "Items",
                type: "nvarchar(1000)",
                maxLength: 1000,
                nullable: false,
                computedColumnSql: "LOWER([Name])",
                stored: true);

            // Only ItemMeasureUnitId gets a foreign key here; ItemId is stored without a
            // constraint to Items.
            migrationBuilder.CreateTable(
                name: "Barcodes",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    ItemMeasureUnitId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    ItemId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Value = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: false),
                    IsDefault = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Barcodes", x => x.Id);
                    // With cascade delete, removing an ItemMeasureUnits row also deletes all of
                    // its barcodes.
                    table.ForeignKey(
                        name: "FK_Barcodes_ItemMeasureUnits_ItemMeasureUnitId",
                        column: x => x.ItemMeasureUnitId,
                        principalTable: "ItemMeasureUnits",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Lockers_Name",
                table: "Lockers",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_Items_NameLower",
                table: "Items",
                column: "NameLower");

            // This filtered index holds only rows where IsDeleted = 0, so soft-deleted items are
            // left out. A query can use it only when its predicate matches that filter.
            migrationBuilder.CreateIndex(
                name: "IX_Items_NameLower_IsDeleted",
                table: "Items",
                columns: new[] { "NameLower", "IsDeleted" },
                filter: "[IsDeleted] = 0");

            // The filter keeps only rows with positive stock; for example, a row with
            // AvailableQuantity 0 is not in this index.
            migrationBuilder.CreateIndex(
                name: "IX_InventoryDetails_InventoryId_AvailableQuantity",
                table: "InventoryDetails",
                columns: new[] { "InventoryId", "AvailableQuantity" },
                filter: "[AvailableQuantity] > 0");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryDetails_InventoryId_ItemId_State_Qty",
                table: "InventoryDetails",
                columns: new[] { "InventoryId", "ItemId", "State", "AvailableQuantity" });

            migrationBuilder.CreateIndex(
                name: "IX_InventoryDetails_ItemId_AvailableQuantity_PurchasePrice",
                table: "InventoryDetails",
                columns: new[] { "ItemId", "AvailableQuantity", "PurchasePrice" },
                filter: "[AvailableQuantity] > 0");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryDetails_ItemId_InventoryId_Qty_Expiry",
                table: "InventoryDetails",
                columns: new[] { "ItemId", "InventoryId", "AvailableQuantity", "ItemExpiryDate" });

            // None of the Barcodes indexes is unique. The database therefore does not stop two
            // default barcodes for one measure unit, or the same Value being used twice.
            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_ItemMeasureUnitId_IsDefault",
                table: "Barcodes",
                columns: new[] { "ItemMeasureUnitId", "IsDefault" });

            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_Value",
                table: "Barcodes",
                column: "Value");

            migrationBuilder.CreateIndex(
                name: "IX_Barcodes_Value_ItemMeasureUnitId",
                table: "Barcodes",
                columns: new[] { "Value", "ItemMeasureUnitId" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table first also removes its foreign key and indexes in one step.
            migrationBuilder.DropTable(
                name: "Barcodes");

            migrationBuilder.DropIndex(
                name: "IX_Lockers_Name",
                table: "Lockers");

            migrationBuilder.DropIndex(
                name: "IX_Items_NameLower",
                table: "Items");

            migrationBuilder.DropIndex(
                name: "IX_Items_NameLower_IsDeleted",
                table: "Items");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_InventoryId_AvailableQuantity",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_InventoryId_ItemId_State_Qty",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ItemId_AvailableQuantity_PurchasePrice",
                table: "InventoryDetails");

            migrationBuilder.DropIndex(
                name: "IX_InventoryDetails_ItemId_InventoryId_Qty_Expiry",
                table: "InventoryDetails");

            // The column is dropped only after both NameLower indexes, because SQL Server will not
            // drop a column that an index still references.
            migrationBuilder.DropColumn(
                name: "NameLower",
                table: "Items");

            migrationBuilder.DropColumn(
                name: "Status",
                table: "SalesInvoices");

            // This restores the unique name index that Up dropped.
            migrationBuilder.CreateIndex(
                name: "IX_Items_Name",
                table: "Items",
                column: "Name",
                unique: true);

            // This restores the plain ItemId index that Up replaced with the composite indexes.
            migrationBuilder.CreateIndex(
                name: "IX_InventoryDetails_ItemId",
                table: "InventoryDetails",
                column: "ItemId");
        }
    }
}
