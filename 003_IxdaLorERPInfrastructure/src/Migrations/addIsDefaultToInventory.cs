/*
 * Adds a required boolean IsDefault column to the Inventories table and removes it again when the
 * migration is rolled back.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20201029102759_addIsDefaultToInventory")]
    public partial class addIsDefaultToInventory : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of false fills existing rows, since a non-nullable column cannot be
            // added empty.
            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "Inventories",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any IsDefault values set since Up ran are lost.
            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "Inventories");
        }
    }
}
