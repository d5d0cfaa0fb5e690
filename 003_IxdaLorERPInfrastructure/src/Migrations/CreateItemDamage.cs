/*
 * Adds the ItemDamages table: Up creates it with Id as primary key and UserId referencing Users,
 * then indexes UserId, and Down drops it. Its columns match the ItemDamage entity in this class's
 * target model.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class CreateItemDamage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ItemDamages",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    Date = table.Column<DateTime>(type: "Date", nullable: false),
                    Note = table.Column<string>(maxLength: 1000, nullable: true),
                    Number = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemDamages", x => x.Id);
                    // With cascade, deleting a user also deletes that user's damage records.
                    table.ForeignKey(
                        name: "FK_ItemDamages_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key column so that lookups and cascading deletes by user avoid a
            // full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_ItemDamages_UserId",
                table: "ItemDamages",
                column: "UserId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its key, foreign key and index, so Down needs no
            // separate drops.
            migrationBuilder.DropTable(
                name: "ItemDamages");
        }
    }
}
