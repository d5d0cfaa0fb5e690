/*
 * Moves boot-fingerprint tracking from columns on SystemActivations into a new DeviceActivations
 * table, so one activation can hold several devices. Up creates the table and its index, copies
 * each activation's existing fingerprint into it, and only then drops the old columns, because the
 * copy reads them. Down re-adds the columns, fills them from each activation's latest device, and
 * then drops the table, so any other devices are lost.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260520213832_MultiDeviceActivation")]
    public partial class MultiDeviceActivation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DeviceActivations",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    SystemActivationId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    FingerprintHash = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    LastBootBinaryHash = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: false),
                    FirstBootUtc = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastBootUtc = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Each device row gets its own Guid key rather than being keyed by activation,
                    // which lets one activation own many rows.
                    table.PrimaryKey("PK_DeviceActivations", x => x.Id);
                    // Restrict blocks deleting a SystemActivations row while device rows still
                    // point at it.
                    table.ForeignKey(
                        name: "FK_DeviceActivations_SystemActivations_SystemActivationId",
                        column: x => x.SystemActivationId,
                        principalTable: "SystemActivations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The unique pair lets a fingerprint appear at most once per activation, while the
            // same fingerprint may still appear under different activations.
            migrationBuilder.CreateIndex(
                name: "IX_DeviceActivations_SystemActivationId_FingerprintHash",
                table: "DeviceActivations",
                columns: new[] { "SystemActivationId", "FingerprintHash" },
                unique: true);

            // This copies at most one row per activation, so the unique index cannot be violated,
            // and ActivatedAtUtc becomes FirstBootUtc. Activations whose fingerprint column is
            // blank get no device row.
            migrationBuilder.Sql(@"
                INSERT INTO DeviceActivations (Id, SystemActivationId, FingerprintHash, LastBootBinaryHash, FirstBootUtc, LastBootUtc)
                SELECT
                    NEWID(),
                    Id,
                    LastBootFingerprintHash,
                    LastBootBinaryHash,
                    ActivatedAtUtc,
                    LastBootUtc
                FROM SystemActivations
                WHERE LastBootFingerprintHash <> '';
            ");

            // Dropped only after the copy above has read it.
            migrationBuilder.DropColumn(
                name: "LastBootBinaryHash",
                table: "SystemActivations");

            migrationBuilder.DropColumn(
                name: "LastBootFingerprintHash",
                table: "SystemActivations");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The default is needed because the column is non-nullable and existing rows need a
            // value, and activations without devices keep it.
            migrationBuilder.AddColumn<string>(
                name: "LastBootBinaryHash",
                table: "SystemActivations",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "LastBootFingerprintHash",
                table: "SystemActivations",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: false,
                defaultValue: "");

            // ROW_NUMBER ranks each activation's devices by LastBootUtc, newest first, and rn = 1
            // keeps only the newest. For example, with boots at 09:00 and 10:00, the 10:00 device
            // is copied back. The inner join leaves activations without devices unchanged.
            migrationBuilder.Sql(@"
                WITH LatestDevice AS (
                    SELECT
                        SystemActivationId,
                        FingerprintHash,
                        LastBootBinaryHash,
                        ROW_NUMBER() OVER (PARTITION BY SystemActivationId ORDER BY LastBootUtc DESC) AS rn
                    FROM DeviceActivations
                )
                UPDATE sa
                SET sa.LastBootFingerprintHash = ld.FingerprintHash,
                    sa.LastBootBinaryHash = ld.LastBootBinaryHash
                FROM SystemActivations sa
                INNER JOIN LatestDevice ld ON ld.SystemActivationId = sa.Id AND ld.rn = 1;
            ");

            // Runs after the copy-back so the newest device's data is kept.
            migrationBuilder.DropTable(
                name: "DeviceActivations");
        }
    }
}
