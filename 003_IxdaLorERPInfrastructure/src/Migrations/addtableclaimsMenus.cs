/*
 * Creates the schema for claims menus with Entity Framework Core: a header table, plus a detail
 * table whose rows belong to one header and one supplier account. Up builds the header first, then
 * the details with their foreign keys and indexes. Down removes them in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20210418183025_add-table-claimsMenus")]
    public partial class addtableclaimsMenus : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Value is stored as decimal(18, 3), which allows 15 digits before the point and 3
            // after, so 123456.789 fits exactly.
            migrationBuilder.CreateTable(
                name: "ClaimsMenus",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Number = table.Column<int>(nullable: false),
                    Date = table.Column<DateTime>(nullable: false),
                    FromHour = table.Column<TimeSpan>(nullable: false),
                    ToHour = table.Column<TimeSpan>(nullable: false),
                    Value = table.Column<decimal>(type: "decimal(18, 3)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimsMenus", x => x.Id);
                });

            // Every detail row must name both a parent menu and a supplier account, since both key
            // columns are non-nullable.
            migrationBuilder.CreateTable(
                name: "ClaimsMenuDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Number = table.Column<int>(nullable: false),
                    InvoiceNumber = table.Column<int>(nullable: false),
                    Value = table.Column<decimal>(type: "decimal(18, 3)", nullable: false),
                    Status = table.Column<bool>(nullable: false),
                    ClaimsMenuId = table.Column<Guid>(nullable: false),
                    SupplierAccountId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClaimsMenuDetails", x => x.Id);
                    // With cascade delete, removing a ClaimsMenus row also deletes all of its
                    // detail rows.
                    table.ForeignKey(
                        name: "FK_ClaimsMenuDetails_ClaimsMenus_ClaimsMenuId",
                        column: x => x.ClaimsMenuId,
                        principalTable: "ClaimsMenus",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Accounts must already exist in the database, since this migration does not
                    // create it. Deleting an account cascades to its detail rows.
                    table.ForeignKey(
                        name: "FK_ClaimsMenuDetails_Accounts_SupplierAccountId",
                        column: x => x.SupplierAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // These indexes on the two foreign-key columns support looking up details by menu or
            // by supplier.
            migrationBuilder.CreateIndex(
                name: "IX_ClaimsMenuDetails_ClaimsMenuId",
                table: "ClaimsMenuDetails",
                column: "ClaimsMenuId");

            migrationBuilder.CreateIndex(
                name: "IX_ClaimsMenuDetails_SupplierAccountId",
                table: "ClaimsMenuDetails",
                column: "SupplierAccountId");
        }

        /// <summary>
        /// Details are dropped first because their foreign key references ClaimsMenus, so dropping
        /// the header table first would fail on that constraint.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ClaimsMenuDetails");

            migrationBuilder.DropTable(
                name: "ClaimsMenus");
        }
    }
}
