/*
 * Adds two tables, InventoryMovemens and ItemMovements, and strips the explicit decimal(18, 3)
 * column type from Price and TotalPrice in RecoveredSaleDetails. InventoryMovemens records a move
 * between a source and a destination inventory by a user. ItemMovements records a quantity against
 * an item measure unit. Each foreign-key column gets a non-unique index. Down undoes all of this,
 * and BuildTargetModel in the partial class above holds the model this migration produces.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class CreateInventoryMovement : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No type is given here, so the column takes the provider's default decimal mapping;
            // oldType lets the change be described against the previous decimal(18, 3).
            migrationBuilder.AlterColumn<decimal>(
                name: "TotalPrice",
                table: "RecoveredSaleDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 3)");

            migrationBuilder.AlterColumn<decimal>(
                name: "Price",
                table: "RecoveredSaleDetails",
                nullable: false,
                oldClrType: typeof(decimal),
                oldType: "decimal(18, 3)");

            // Id has no database default; the model marks it ValueGeneratedOnAdd, so EF supplies
            // the Guid when an entity is added.
            migrationBuilder.CreateTable(
                name: "InventoryMovemens",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    FromInventoryId = table.Column<Guid>(nullable: false),
                    ToInventoryId = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    Note = table.Column<string>(maxLength: 1000, nullable: true),
                    Date = table.Column<DateTime>(type: "Date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InventoryMovemens", x => x.Id);
                    // Restrict means an inventory cannot be deleted while any movement names it as
                    // its source.
                    table.ForeignKey(
                        name: "FK_InventoryMovemens_Inventories_FromInventoryId",
                        column: x => x.FromInventoryId,
                        principalTable: "Inventories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // This is also Restrict; SQL Server rejects two cascading keys from one table
                    // to the same principal table as multiple cascade paths.
                    table.ForeignKey(
                        name: "FK_InventoryMovemens_Inventories_ToInventoryId",
                        column: x => x.ToInventoryId,
                        principalTable: "Inventories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a user deletes every inventory movement recorded against that user.
                    table.ForeignKey(
                        name: "FK_InventoryMovemens_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ItemMovements",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ItemMeasureUnitId = table.Column<Guid>(nullable: false),
                    Quantity = table.Column<int>(nullable: false),
                    Note = table.Column<string>(maxLength: 1000, nullable: true),
                    Date = table.Column<DateTime>(type: "Date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemMovements", x => x.Id);
                    // Deleting an item measure unit removes all its item movements with it.
                    table.ForeignKey(
                        name: "FK_ItemMovements_ItemMeasureUnits_ItemMeasureUnitId",
                        column: x => x.ItemMeasureUnitId,
                        principalTable: "ItemMeasureUnits",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One plain index per foreign-key column, matching the HasIndex calls in the model, to
            // speed joins and the referential checks on delete.
            migrationBuilder.CreateIndex(
                name: "IX_InventoryMovemens_FromInventoryId",
                table: "InventoryMovemens",
                column: "FromInventoryId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryMovemens_ToInventoryId",
                table: "InventoryMovemens",
                column: "ToInventoryId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryMovemens_UserId",
                table: "InventoryMovemens",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ItemMovements_ItemMeasureUnitId",
                table: "ItemMovements",
                column: "ItemMeasureUnitId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these tables discards all movement rows. Neither table references the
            // other, so their drop order does not matter.
            migrationBuilder.DropTable(
                name: "InventoryMovemens");

            migrationBuilder.DropTable(
                name: "ItemMovements");

            // Converting back to decimal(18, 3) can change stored values that use more than three
            // decimal places.
            migrationBuilder.AlterColumn<decimal>(
                name: "TotalPrice",
                table: "RecoveredSaleDetails",
                type: "decimal(18, 3)",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<decimal>(
                name: "Price",
                table: "RecoveredSaleDetails",
                type: "decimal(18, 3)",
                nullable: false,
                oldClrType: typeof(decimal));
        }
    }
}
