/*
 * Adds a nullable OrigenNumberId column to Items, creates the OrigenNumbers table, and links the
 * two with an indexed foreign key; Down undoes these steps.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class Add_OrigenNumber_Entity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Items rows need no value when the column is added.
            migrationBuilder.AddColumn<Guid>(
                name: "OrigenNumberId",
                table: "Items",
                nullable: true);
            
            migrationBuilder.CreateTable(
                name: "OrigenNumbers",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Name = table.Column<string>(maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrigenNumbers", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Items_OrigenNumberId",
                table: "Items",
                column: "OrigenNumberId");

            // Added last, once both the column and its target table exist. Restrict blocks
            // deleting an OrigenNumbers row that any item still references.
            migrationBuilder.AddForeignKey(
                name: "FK_Items_OrigenNumbers_OrigenNumberId",
                table: "Items",
                column: "OrigenNumberId",
                principalTable: "OrigenNumbers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first, because OrigenNumbers cannot be dropped while this constraint still
            // points at it.
            migrationBuilder.DropForeignKey(
                name: "FK_Items_OrigenNumbers_OrigenNumberId",
                table: "Items");

            migrationBuilder.DropTable(
                name: "OrigenNumbers");

            // The index has to go before the column it covers is dropped.
            migrationBuilder.DropIndex(
                name: "IX_Items_OrigenNumberId",
                table: "Items");

            migrationBuilder.DropColumn(
                name: "OrigenNumberId",
                table: "Items");
        }
    }
}
