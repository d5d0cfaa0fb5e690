/*
 * Adds the ItemDamageDetails table and removes it again on rollback. Each row links a damage
 * record to an item and an inventory, with box and piece quantities. Up must run after the
 * Inventories, ItemDamages and Items tables exist, because each of its three foreign keys points
 * at one of them.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class CreateItemDamageDetails : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All six columns are non-nullable, so every detail row must name an inventory, a
            // damage record and an item.
            migrationBuilder.CreateTable(
                name: "ItemDamageDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    InventoryId = table.Column<Guid>(nullable: false),
                    ItemDamageId = table.Column<Guid>(nullable: false),
                    ItemId = table.Column<Guid>(nullable: false),
                    SizingBoxQuantity = table.Column<int>(nullable: false),
                    SizingPieceQuantity = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemDamageDetails", x => x.Id);
                    // Cascade on each of the three keys means that deleting an inventory, a damage
                    // record or an item also deletes its detail rows.
                    table.ForeignKey(
                        name: "FK_ItemDamageDetails_Inventories_InventoryId",
                        column: x => x.InventoryId,
                        principalTable: "Inventories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ItemDamageDetails_ItemDamages_ItemDamageId",
                        column: x => x.ItemDamageId,
                        principalTable: "ItemDamages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ItemDamageDetails_Items_ItemId",
                        column: x => x.ItemId,
                        principalTable: "Items",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each foreign key column gets its own index, matching the HasIndex calls in the
            // model, so lookups and cascade deletes by parent stay fast.
            migrationBuilder.CreateIndex(
                name: "IX_ItemDamageDetails_InventoryId",
                table: "ItemDamageDetails",
                column: "InventoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ItemDamageDetails_ItemDamageId",
                table: "ItemDamageDetails",
                column: "ItemDamageId");

            migrationBuilder.CreateIndex(
                name: "IX_ItemDamageDetails_ItemId",
                table: "ItemDamageDetails",
                column: "ItemId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its keys and indexes, so Down needs no separate steps.
            migrationBuilder.DropTable(
                name: "ItemDamageDetails");
        }
    }
}
