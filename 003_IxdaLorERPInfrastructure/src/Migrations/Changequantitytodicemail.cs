/*
 * Widens twelve quantity columns from int to decimal so fractional amounts can be stored, across
 * sales lines, sale and purchase returns, purchase lines, item movements, damage lines, inventory
 * movement lines and inventory details. Up and Down each issue one AlterColumn per column, and
 * Down restores the same twelve columns to int in the same order. The partial class pairs with
 * BuildTargetModel, which already describes these properties as decimal, and the Migration
 * attribute there gives this step its id in the migration history.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class Changequantitytodicemail : Migration
    {
        /// <summary>
        /// Every call passes nullable: false, so the columns stay NOT NULL. oldClrType tells the
        /// provider which type the column held before, so it can emit the conversion. No column
        /// type is given, so each column takes the provider's default decimal mapping, which on SQL
        /// Server is decimal(18, 2).
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing whole numbers keep their value; for example, a stored quantity of 5 reads
            // back as 5.00 after this step.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesInvoiceDetails",
                nullable: false,
                oldClrType: typeof(int));

            // RecoveredQuantity sits beside Quantity in the same table, and both change here, so
            // the two keep one type and can be compared or subtracted without mixing int and
            // decimal.
            migrationBuilder.AlterColumn<decimal>(
                name: "RecoveredQuantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredSaleDetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "RecoveredPurchaseDetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "PurchaseInvoicedetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "ItemMovements",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingPieceQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(int));

            migrationBuilder.AlterColumn<decimal>(
                name: "SizingBoxQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(int));

            // This is the last column in Up, and Down also ends with it, so the two methods mirror
            // each other column for column.
            migrationBuilder.AlterColumn<decimal>(
                name: "AvailableQuantity",
                table: "InventoryDetails",
                nullable: false,
                oldClrType: typeof(int));
        }

        /// <summary>
        /// Narrows each column back to int. A value with a fractional part, such as 2.75, cannot be
        /// held exactly by int, so that part does not survive the conversion. A value above the int
        /// maximum of 2147483647, such as 3000000000, cannot be converted at all.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // oldClrType is decimal here, the type Up leaves behind, so this call matches a schema
            // on which Up has already been applied.
            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "SalesInvoiceDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "RecoveredQuantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "SalesDetailLocation",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "RecoveredSaleDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "RecoveredPurchaseDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "PurchaseInvoicedetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "Quantity",
                table: "ItemMovements",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "SizingPieceQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "SizingBoxQuantity",
                table: "ItemDamageDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "SizingPieceQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "SizingBoxQuantity",
                table: "InventoryMovementDetails",
                nullable: false,
                oldClrType: typeof(decimal));

            migrationBuilder.AlterColumn<int>(
                name: "AvailableQuantity",
                table: "InventoryDetails",
                nullable: false,
                oldClrType: typeof(decimal));
        }
    }
}
