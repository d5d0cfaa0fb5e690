/*
 * Adds fast menus to the schema. Up creates a FastMenus table and a FastMenuItems table, in which
 * each row links one fast menu to one row of the existing Items table, then indexes both link
 * columns. Down removes both tables again.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class addtableFastMenu : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "FastMenus",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Name = table.Column<string>(maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FastMenus", x => x.Id);
                });

            // This table is created second because its foreign key points at FastMenus, which must
            // already exist, as must the Items table.
            migrationBuilder.CreateTable(
                name: "FastMenuItems",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ItemId =table.Column<Guid>(nullable: false),
                    FastMenuId =table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FastMenuItems", x => x.Id);
                    // With cascade, deleting a fast menu also deletes all of its link rows.
                    table.ForeignKey(
                        name: "FK_FastMenuItems_FastMenus_FastMenuId",
                        column: x => x.FastMenuId,
                        principalTable: "FastMenus",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);

                    // With cascade here too, deleting an item removes it from every fast menu.
                    table.ForeignKey(
                        name: "FK_FastMenuItems_Items_ItemId",
                        column: x => x.ItemId,
                        principalTable: "Items",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);

                });

            // These two indexes match the HasIndex calls on FastMenuItem in the target model.
            migrationBuilder.CreateIndex(
                name: "IX_FastMenuItems_FastMenuId",
                table: "FastMenuItems",
                column: "FastMenuId");
            migrationBuilder.CreateIndex(
                name: "IX_FastMenuItems_ItemId",
                table: "FastMenuItems",
                column: "ItemId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // FastMenuItems is dropped first, since its foreign key to FastMenus would block
            // dropping FastMenus.
            migrationBuilder.DropTable(
                name: "FastMenuItems");

            migrationBuilder.DropTable(
                name: "FastMenus");
        }
    }
}
