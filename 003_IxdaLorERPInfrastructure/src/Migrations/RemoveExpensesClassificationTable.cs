/*
 * EF Core migration that drops the ExpenseClassifications table on Up and recreates its structure
 * on Down.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class RemoveExpensesClassificationTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards its rows, and Down rebuilds only an empty table, so
            // rolling back does not bring that data back.
            migrationBuilder.DropTable(
                name: "ExpenseClassifications");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ExpenseClassifications",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    IsAvailableToAdd = table.Column<byte>(nullable: false),
                    Name = table.Column<string>(maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    // Down recreates only the primary key on Id, with no indexes or foreign keys.
                    table.PrimaryKey("PK_ExpenseClassifications", x => x.Id);
                });
        }
    }
}
