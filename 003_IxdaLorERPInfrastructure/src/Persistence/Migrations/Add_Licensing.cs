/*
 * Rolling back this EF Core migration removes the licensing schema by dropping the license audit
 * event and system activation tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class Add_Licensing : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "LicenseAuditEvents");

            // Dropped after the audit events table.
            migrationBuilder.DropTable(
                name: "SystemActivations");
        }
    }
}
