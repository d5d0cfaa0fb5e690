/*
 * Adds and removes the Shortcomings and ShortcomingDetails tables. Up creates the parent table
 * first, because the child's foreign key must reference a table that already exists, and then adds
 * the two indexes, the unique one on Date allowing a single shortcoming per date. Down drops the
 * child table before the parent, so no foreign key still points at Shortcomings when it is
 * removed.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddShortcomingTbL : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Shortcomings",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Date = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Shortcomings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ShortcomingDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ItemName = table.Column<string>(maxLength: 255, nullable: true),
                    ShortcomingId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortcomingDetails", x => x.Id);
                    // Cascade in the database matches the model: deleting a Shortcomings row
                    // deletes its detail rows in the same statement.
                    table.ForeignKey(
                        name: "FK_ShortcomingDetails_Shortcomings_ShortcomingId",
                        column: x => x.ShortcomingId,
                        principalTable: "Shortcomings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_ShortcomingDetails_ShortcomingId",
                table: "ShortcomingDetails",
                column: "ShortcomingId");

            migrationBuilder.CreateIndex(
                name: "IX_Shortcomings_Date",
                table: "Shortcomings",
                column: "Date",
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ShortcomingDetails");

            migrationBuilder.DropTable(
                name: "Shortcomings");
        }
    }
}
