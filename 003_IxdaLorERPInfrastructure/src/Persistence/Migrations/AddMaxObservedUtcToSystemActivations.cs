/*
 * Adds a required MaxObservedUtc column to SystemActivations and fills it for existing rows with
 * the later of LastBootUtc and ActivatedAtUtc. Down removes the column again.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260519081958_AddMaxObservedUtcToSystemActivations")]
    public partial class AddMaxObservedUtcToSystemActivations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default lets NOT NULL apply to existing rows. Their placeholder minimum date is
            // overwritten by the UPDATE below, so this step must run first.
            migrationBuilder.AddColumn<DateTime>(
                name: "MaxObservedUtc",
                table: "SystemActivations",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // Example: LastBootUtc 10:00 and ActivatedAtUtc 09:00 give 10:00. When the two are
            // equal, the ELSE branch takes ActivatedAtUtc.
            migrationBuilder.Sql(@"
                UPDATE SystemActivations
                SET MaxObservedUtc = CASE
                    WHEN LastBootUtc > ActivatedAtUtc THEN LastBootUtc
                    ELSE ActivatedAtUtc
                END;
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards the stored values. Running Up again recomputes them
            // from the two source columns.
            migrationBuilder.DropColumn(
                name: "MaxObservedUtc",
                table: "SystemActivations");
        }
    }
}
