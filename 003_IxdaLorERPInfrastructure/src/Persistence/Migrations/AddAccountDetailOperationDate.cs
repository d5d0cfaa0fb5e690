/*
 * EF Core migration that adds a nullable datetime2 OperationDate column to AccountDetails with two
 * indexes on it; Down drops the indexes first and then the column.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

[DbContext(typeof(ERPDbContext))]
[Migration("20260513092321_AddAccountDetailOperationDate")]
public partial class AddAccountDetailOperationDate : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable, so rows already in the table take NULL and need no default value.
        migrationBuilder.AddColumn<DateTime>(
            name: "OperationDate",
            table: "AccountDetails",
            type: "datetime2",
            nullable: true);

        // AccountId leads, so this serves lookups of one account's details by date range.
        migrationBuilder.CreateIndex(
            name: "IX_AccountDetails_AccountId_OperationDate",
            table: "AccountDetails",
            columns: new[] { "AccountId", "OperationDate" });

        // Standalone date index for date filters that don't name an account.
        migrationBuilder.CreateIndex(
            name: "IX_AccountDetails_OperationDate",
            table: "AccountDetails",
            column: "OperationDate");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_AccountDetails_AccountId_OperationDate",
            table: "AccountDetails");

        migrationBuilder.DropIndex(
            name: "IX_AccountDetails_OperationDate",
            table: "AccountDetails");

        // Runs after both DropIndex calls, because the column can't be dropped while an index
        // still references it.
        migrationBuilder.DropColumn(
            name: "OperationDate",
            table: "AccountDetails");
    }
}
