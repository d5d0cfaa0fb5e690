/*
 * Adds indexes to tables that already exist and leaves their columns unchanged. Up creates sixteen
 * indexes: some are unique to enforce one row per key, and the rest only speed up lookups. Down
 * drops exactly those sixteen by name, so rolling back leaves the earlier schema. The designer
 * half of this partial class records the full model after this step, and the tooling compares
 * against that when it builds the next migration.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class AddIndexesForLastEntities : Migration
    {
        /// <summary>
        /// Creating a unique index fails if the table already holds duplicate keys. If that
        /// happens, this migration stops at that index until the data is cleaned.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_Date",
                table: "Vouchers",
                column: "Date");

            // Uniqueness applies to the pair, not to each column. Number 5 with Type 1 and Number
            // 5 with Type 2 can both exist, but a second row with Number 5 and Type 1 is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_Vouchers_Number_Type",
                table: "Vouchers",
                columns: new[] { "Number", "Type" },
                unique: true);

            // Date is the leading column, so filters on Date alone or on a date range can seek
            // this index. A filter on ProcessType alone cannot seek it.
            migrationBuilder.CreateIndex(
                name: "IX_UserLogs_Date_ProcessType",
                table: "UserLogs",
                columns: new[] { "Date", "ProcessType" });

            migrationBuilder.CreateIndex(
                name: "IX_Suppliers_Number",
                table: "Suppliers",
                column: "Number",
                unique: true);

            // EndDate is nullable in the model. This index is not unique, so several sessions can
            // share a NULL end date.
            migrationBuilder.CreateIndex(
                name: "IX_Sessions_StartDate_EndDate",
                table: "Sessions",
                columns: new[] { "StartDate", "EndDate" });

            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_Number",
                table: "SalesInvoices",
                column: "Number",
                unique: true);

            // Date leads, then TotalValue, which serves queries that filter by date and then by
            // amount. Reordering the columns would change which queries can seek it.
            migrationBuilder.CreateIndex(
                name: "IX_SalesInvoices_Date_TotalValue",
                table: "SalesInvoices",
                columns: new[] { "Date", "TotalValue" });

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredSales_Date",
                table: "RecoveredSales",
                column: "Date");

            migrationBuilder.CreateIndex(
                name: "IX_RecoveredSales_Number",
                table: "RecoveredSales",
                column: "Number",
                unique: true);

            // Uses the same pair rule as the voucher index. A customer number can repeat only
            // across different Type values.
            migrationBuilder.CreateIndex(
                name: "IX_Customers_Number_Type",
                table: "Customers",
                columns: new[] { "Number", "Type" },
                unique: true);

            // A plain lookup index over the two phone columns plus the completeness flag. It
            // enforces nothing, so duplicate phone numbers are still allowed.
            migrationBuilder.CreateIndex(
                name: "IX_Customers_PhoneNumber_SecondPhoneNumber_IsCompletedData",
                table: "Customers",
                columns: new[] { "PhoneNumber", "SecondPhoneNumber", "IsCompletedData" });

            migrationBuilder.CreateIndex(
                name: "IX_AccountsTrees_Level",
                table: "AccountsTrees",
                column: "Level");

            migrationBuilder.CreateIndex(
                name: "IX_AccountsTrees_Name",
                table: "AccountsTrees",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountsTrees_Number",
                table: "AccountsTrees",
                column: "Number",
                unique: true);

            // Account numbers become unique across the whole Accounts table, not only within one
            // tree node.
            migrationBuilder.CreateIndex(
                name: "IX_Accounts_Number",
                table: "Accounts",
                column: "Number",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountDetails_Date_OperationNumber_OperationType",
                table: "AccountDetails",
                columns: new[] { "Date", "OperationNumber", "OperationType" });
        }

        /// <summary>
        /// Each DropIndex must use the same name and table as its CreateIndex in Up. If an index is
        /// added to Up without a matching drop here, a rollback leaves it in place. Since the
        /// indexes do not depend on each other, the drop order is free.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Vouchers_Date",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_Vouchers_Number_Type",
                table: "Vouchers");

            migrationBuilder.DropIndex(
                name: "IX_UserLogs_Date_ProcessType",
                table: "UserLogs");

            migrationBuilder.DropIndex(
                name: "IX_Suppliers_Number",
                table: "Suppliers");

            migrationBuilder.DropIndex(
                name: "IX_Sessions_StartDate_EndDate",
                table: "Sessions");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Number",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_SalesInvoices_Date_TotalValue",
                table: "SalesInvoices");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_Date",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_RecoveredSales_Number",
                table: "RecoveredSales");

            migrationBuilder.DropIndex(
                name: "IX_Customers_Number_Type",
                table: "Customers");

            migrationBuilder.DropIndex(
                name: "IX_Customers_PhoneNumber_SecondPhoneNumber_IsCompletedData",
                table: "Customers");

            migrationBuilder.DropIndex(
                name: "IX_AccountsTrees_Level",
                table: "AccountsTrees");

            migrationBuilder.DropIndex(
                name: "IX_AccountsTrees_Name",
                table: "AccountsTrees");

            migrationBuilder.DropIndex(
                name: "IX_AccountsTrees_Number",
                table: "AccountsTrees");

            migrationBuilder.DropIndex(
                name: "IX_Accounts_Number",
                table: "Accounts");

            migrationBuilder.DropIndex(
                name: "IX_AccountDetails_Date_OperationNumber_OperationType",
                table: "AccountDetails");
        }
    }
}
