/*
 * Adds the TransferVouchers table to the database schema and removes it again on rollback. Up
 * creates the table with its primary key, three foreign keys into Accounts and Users, and five
 * indexes. Down drops the table, which also removes those keys and indexes. The other part of this
 * partial class records the model that results, including the matching TransferVoucher entity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure.Persistence;
using System;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    public partial class Add_Transfer_Voucher : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column except Note is non-nullable, so inserts must supply both account ids
            // and a user id.
            migrationBuilder.CreateTable(
                name: "TransferVouchers",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Number = table.Column<int>(nullable: false),
                    Type = table.Column<byte>(nullable: false),
                    Date = table.Column<DateTime>(nullable: false),
                    Value = table.Column<decimal>(type: "decimal(18, 3)", nullable: false),
                    Balance = table.Column<decimal>(type: "decimal(18, 3)", nullable: false),
                    Paid = table.Column<decimal>(type: "decimal(18, 3)", nullable: false),
                    Note = table.Column<string>(maxLength: 500, nullable: true),
                    TargetAccountId = table.Column<Guid>(nullable: false),
                    PaymentAccountId = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    IsCancel = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransferVouchers", x => x.Id);
                    // With Restrict, an account cannot be deleted while any voucher still uses it
                    // as the payment account.
                    table.ForeignKey(
                        name: "FK_TransferVouchers_Accounts_PaymentAccountId",
                        column: x => x.PaymentAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting the target account also deletes its vouchers. A second cascading
                    // key into Accounts would create two cascade paths from the same table, which
                    // SQL Server rejects, so the payment-account key uses Restrict.
                    table.ForeignKey(
                        name: "FK_TransferVouchers_Accounts_TargetAccountId",
                        column: x => x.TargetAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a user also deletes the vouchers that user recorded.
                    table.ForeignKey(
                        name: "FK_TransferVouchers_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_Date",
                table: "TransferVouchers",
                column: "Date");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_PaymentAccountId",
                table: "TransferVouchers",
                column: "PaymentAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_TargetAccountId",
                table: "TransferVouchers",
                column: "TargetAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_UserId",
                table: "TransferVouchers",
                column: "UserId");

            // Numbers are unique only within a Type. For example, Number 5 can exist with Type 1
            // and with Type 2, but a second row with Number 5 and Type 1 fails.
            migrationBuilder.CreateIndex(
                name: "IX_TransferVouchers_Number_Type",
                table: "TransferVouchers",
                columns: new[] { "Number", "Type" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also discards all stored transfer vouchers.
            migrationBuilder.DropTable(
                name: "TransferVouchers");
        }
    }
}
