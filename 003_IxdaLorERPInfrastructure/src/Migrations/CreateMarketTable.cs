/*
 * Adds the Markets table and can remove it again. Up creates the table with its key, two cascading
 * foreign keys and two indexes, and Down drops it. The Markets block of the target model describes
 * this same shape, so the two must change together.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class CreateMarketTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Customers and Places must already exist, since both foreign keys point at their Id
            // columns. OwnerName is the only nullable column.
            migrationBuilder.CreateTable(
                name: "Markets",
              columns: table => new
              {
                  Id = table.Column<Guid>(nullable: false),
                  OwnerName = table.Column<string>(maxLength: 100, nullable: true),
                  StreetId = table.Column<Guid>(nullable: false),
                  Classification = table.Column<byte>(nullable: false),
                  CustomerId = table.Column<Guid>(nullable: false)
              },
              constraints: table =>
              {
                  table.PrimaryKey("PK_Markets", x => x.Id);
                  table.ForeignKey(
                      name: "FK_Markets_Customers_CustomerId",
                      column: x => x.CustomerId,
                      principalTable: "Customers",
                      principalColumn: "Id",
                      onDelete: ReferentialAction.Cascade);
                  table.ForeignKey(
                      name: "FK_Markets_Places_StreetId",
                      column: x => x.StreetId,
                      principalTable: "Places",
                      principalColumn: "Id",
                      onDelete: ReferentialAction.Cascade);
              });
            // unique: true allows one Market per Customer, so inserting a second Market with the
            // same CustomerId fails.
            migrationBuilder.CreateIndex(
                name: "IX_Markets_CustomerId",
                table: "Markets",
                column: "CustomerId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Markets_StreetId",
                table: "Markets",
                column: "StreetId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its indexes and foreign keys, so Down needs no
            // separate steps. All Market rows are lost.
            migrationBuilder.DropTable(
                 name: "Markets");
        }
    }
}
