/*
 * Rolls back the manual recovered purchase schema in EF Core's Down step by dropping three tables
 * in turn.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddManualRecoveredPurchase : Migration
    {
         /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drop order matters if foreign keys link these tables, since a table still referenced
            // cannot be dropped.
            migrationBuilder.DropTable("ManualRecoveredPurchaseDetailLocations");
            migrationBuilder.DropTable("ManualRecoveredPurchaseDetails");
            migrationBuilder.DropTable("ManualRecoveredPurchases");
        }
    }
}
