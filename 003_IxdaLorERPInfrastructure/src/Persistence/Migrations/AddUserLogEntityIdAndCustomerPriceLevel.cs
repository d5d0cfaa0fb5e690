/*
 * An Entity Framework Core migration for SQL Server. Up adds a nullable GUID column with its own
 * index to UserLogs, and a required tinyint column to Customers. Down reverses those steps,
 * removing the index before the column it covers.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.SqlServer;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260722215738_AddUserLogEntityIdAndCustomerPriceLevel")]
    public partial class AddUserLogEntityIdAndCustomerPriceLevel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so log rows that already exist stay valid without a value.
            migrationBuilder.AddColumn<Guid>(
                name: "EntityId",
                table: "UserLogs",
                type: "uniqueidentifier",
                nullable: true);

            // The column is non-nullable, so existing customer rows are filled with the default 1.
            // A byte limits the values to 0–255.
            migrationBuilder.AddColumn<byte>(
                name: "PriceLevel",
                table: "Customers",
                type: "tinyint",
                nullable: false,
                defaultValue: (byte)1);

            migrationBuilder.CreateIndex(
                name: "IX_UserLogs_EntityId",
                table: "UserLogs",
                column: "EntityId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This goes first because SQL Server refuses to drop a column that an index still
            // references.
            migrationBuilder.DropIndex(
                name: "IX_UserLogs_EntityId",
                table: "UserLogs");

            migrationBuilder.DropColumn(
                name: "EntityId",
                table: "UserLogs");

            migrationBuilder.DropColumn(
                name: "PriceLevel",
                table: "Customers");
        }
    }
}
