/*
 * Switches AccountingVouchers.Note between a 500-character and an unbounded nvarchar type: Up
 * widens it and Down restores the narrow definition. The Note index can exist only with the
 * bounded type, so each direction orders its index and column steps around that.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

/// <summary>
/// Widens AccountingVouchers.Note from NVARCHAR(500) to NVARCHAR(MAX) so that
/// encrypted notes fit without truncation.
/// </summary>
[DbContext(typeof(ERPDbContext))]
[Migration("20260515090552_WidenVoucherNoteForEncryption")]
public partial class WidenVoucherNoteForEncryption : Migration
{
    /// <summary>
    /// SQL Server cannot use an nvarchar(max) column as an index key, so the index is dropped here
    /// and not recreated.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Drop the existing index on Note before altering the column type.
        migrationBuilder.DropIndex(
            name: "IX_AccountingVouchers_Note",
            table: "AccountingVouchers");

        // The old* arguments record the previous definition; the new definition sets no default
        // value or comment.
        migrationBuilder.AlterColumn<string>(
            name: "Note",
            table: "AccountingVouchers",
            type: "nvarchar(max)",
            maxLength: null,
            nullable: true,
            oldClrType: typeof(string),
            oldType: "nvarchar(500)",
            oldMaxLength: 500,
            oldDefaultValue: "",
            oldDefaultValueSql: "''",
            oldComment: "\u05D4\u05E2\u05E8\u05D5\u05EA / \u05EA\u05D9\u05D0\u05D5\u05E8");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Narrowing fails if any stored note now exceeds 500 characters, since SQL Server will not
        // truncate existing data here.
        migrationBuilder.AlterColumn<string>(
            name: "Note",
            table: "AccountingVouchers",
            type: "nvarchar(500)",
            maxLength: 500,
            nullable: true,
            defaultValue: "",
            defaultValueSql: "''",
            comment: "הערות / תיאור",
            oldClrType: typeof(string),
            oldType: "nvarchar(max)",
            oldMaxLength: null,
            oldNullable: true);

        // The index is recreated last, once the column is bounded again and can serve as an index
        // key.
        migrationBuilder.CreateIndex(
            name: "IX_AccountingVouchers_Note",
            table: "AccountingVouchers",
            column: "Note");
    }
}
