/*
 * Adds a required decimal(18, 3) InitialValue column to the Sessions table and drops it again when
 * the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddInitialValueToSession : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 fills existing Session rows, which the non-nullable column needs.
            migrationBuilder.AddColumn<decimal>(
                name: "InitialValue",
                table: "Sessions",
                type: "decimal(18, 3)",
                nullable: false,
                defaultValue: 0m);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored initial values are lost here.
            migrationBuilder.DropColumn(
                name: "InitialValue",
                table: "Sessions");
        }
    }
}
