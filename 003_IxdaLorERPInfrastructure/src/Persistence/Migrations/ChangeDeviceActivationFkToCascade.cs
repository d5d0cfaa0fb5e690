/*
 * Changes the foreign key from DeviceActivations.SystemActivationId to SystemActivations.Id so
 * that deleting a system activation cascades to its device activations, and Down puts back the
 * restrict rule. Both directions drop the constraint and re-add it under the same name.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260521172453_ChangeDeviceActivationFkToCascade")]
    public partial class ChangeDeviceActivationFkToCascade : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // MigrationBuilder has no operation that changes a key's delete rule, so the
            // constraint is dropped here and recreated below under its old name.
            migrationBuilder.DropForeignKey(
                name: "FK_DeviceActivations_SystemActivations_SystemActivationId",
                table: "DeviceActivations");

            // With Cascade, deleting a SystemActivations row also deletes every DeviceActivations
            // row that references it.
            migrationBuilder.AddForeignKey(
                name: "FK_DeviceActivations_SystemActivations_SystemActivationId",
                table: "DeviceActivations",
                column: "SystemActivationId",
                principalTable: "SystemActivations",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_DeviceActivations_SystemActivations_SystemActivationId",
                table: "DeviceActivations");

            // With Restrict, deleting a system activation that still has device activations fails.
            migrationBuilder.AddForeignKey(
                name: "FK_DeviceActivations_SystemActivations_SystemActivationId",
                table: "DeviceActivations",
                column: "SystemActivationId",
                principalTable: "SystemActivations",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
