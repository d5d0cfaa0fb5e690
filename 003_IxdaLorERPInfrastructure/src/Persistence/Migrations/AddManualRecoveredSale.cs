using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <summary>
    /// Migration adding the <c>ManualRecoveredSales</c> and
    /// <c>ManualRecoveredSaleDetails</c> tables, which hold sales that are
    /// re-entered by hand after their original data was lost.
    /// </summary>
    /// <inheritdoc />
    public partial class AddManualRecoveredSale : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The detail table references the header, so it is reverted first.
            migrationBuilder.DropTable(
                name: "ManualRecoveredSaleDetails");

            // Dropped only after the detail table is gone; dropping the header while detail rows
            // still reference it would fail on the foreign key. This leaves the database without
            // either recovered-sale table.
            migrationBuilder.DropTable(
                name: "ManualRecoveredSales");
        }
    }
}
