/*
 * Adds an optional link from each item row to a new Lockers table, and removes it again on
 * rollback. Up adds the nullable column, creates the table, then indexes the column and attaches
 * the foreign key, while Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class Add_Loker_Entity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Items rows stay valid with no locker assigned.
            migrationBuilder.AddColumn<System.Guid>(
                name: "LockerId",
                table: "Items",
                nullable: true);

            migrationBuilder.CreateTable(
                name: "Lockers",
                columns: table => new
                {
                    Id = table.Column<System.Guid>(nullable: false),
                    Name = table.Column<string>(maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lockers", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Items_LockerId",
                table: "Items",
                column: "LockerId");

            // Restrict means the database refuses to delete a locker while any item still
            // references it.
            migrationBuilder.AddForeignKey(
                name: "FK_Items_Lockers_LockerId",
                table: "Items",
                column: "LockerId",
                principalTable: "Lockers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key has to go before the Lockers table it points to can be dropped.
            migrationBuilder.DropForeignKey(
                name: "FK_Items_Lockers_LockerId",
                table: "Items");

            migrationBuilder.DropTable(
                name: "Lockers");

            // The index is dropped before the column it covers.
            migrationBuilder.DropIndex(
                name: "IX_Items_LockerId",
                table: "Items");

            migrationBuilder.DropColumn(
                name: "LockerId",
                table: "Items");
        }
    }
}
