/*
 * Extends the Marketers table with creation and update audit columns, a soft-delete flag, a
 * sequence counter and an optional link to Departments, then adds indexes and a foreign key over
 * those columns. Up adds the columns before the indexes and key that use them. Down reverses this
 * by removing the key and indexes first and the columns last, because SQL Server refuses to drop a
 * column still used by an index or constraint.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260526193457_MarketerUpgradeToAggregateRoot")]
    public partial class MarketerUpgradeToAggregateRoot : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // CreatedAt is required, so rows already in the table get this default, the earliest
            // DateTime value, instead of a real creation time.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                table: "Marketers",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // The column is required, so existing rows receive the supplied default creator id.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                table: "Marketers",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));

            // Nullable so existing marketers stay valid without a department.
            migrationBuilder.AddColumn<Guid>(
                name: "DepartmentId",
                table: "Marketers",
                type: "uniqueidentifier",
                nullable: true);

            // Defaulting to false keeps every existing row inside the IsDeleted = 0 filters of the
            // unique indexes below.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "Marketers",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Existing rows start with Sequence set to 0.
            migrationBuilder.AddColumn<long>(
                name: "Sequence",
                table: "Marketers",
                type: "bigint",
                nullable: false,
                defaultValue: 0L);

            // Nullable, so existing rows carry no update audit values.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                table: "Marketers",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                table: "Marketers",
                type: "uniqueidentifier",
                nullable: true);

            // Card numbers must be unique per department only among rows that have a card number
            // and are not soft-deleted. For example, two live rows with card 123 in the same
            // department clash, but if one has IsDeleted = 1 both are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_Marketers_CardNumber_DepartmentId",
                table: "Marketers",
                columns: new[] { "CardNumber", "DepartmentId" },
                unique: true,
                filter: "[CardNumber] IS NOT NULL AND [IsDeleted] = 0");

            // Plain index on the foreign key column, used for joins and for the Restrict check.
            migrationBuilder.CreateIndex(
                name: "IX_Marketers_DepartmentId",
                table: "Marketers",
                column: "DepartmentId");

            // Applies the same filtered per-department uniqueness rule to passport numbers.
            migrationBuilder.CreateIndex(
                name: "IX_Marketers_PassportNumber_DepartmentId",
                table: "Marketers",
                columns: new[] { "PassportNumber", "DepartmentId" },
                unique: true,
                filter: "[PassportNumber] IS NOT NULL AND [IsDeleted] = 0");

            // Restrict blocks deleting a department while any marketer still references it.
            migrationBuilder.AddForeignKey(
                name: "FK_Marketers_Departments_DepartmentId",
                table: "Marketers",
                column: "DepartmentId",
                principalTable: "Departments",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key goes first because DepartmentId cannot be dropped while this constraint uses
            // it.
            migrationBuilder.DropForeignKey(
                name: "FK_Marketers_Departments_DepartmentId",
                table: "Marketers");

            // The indexes are dropped before the columns they cover.
            migrationBuilder.DropIndex(
                name: "IX_Marketers_CardNumber_DepartmentId",
                table: "Marketers");

            migrationBuilder.DropIndex(
                name: "IX_Marketers_DepartmentId",
                table: "Marketers");

            migrationBuilder.DropIndex(
                name: "IX_Marketers_PassportNumber_DepartmentId",
                table: "Marketers");

            // Dropping these columns discards the stored audit, deletion and department values,
            // and running Up again does not restore them.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "Sequence",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "Marketers");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                table: "Marketers");
        }
    }
}
