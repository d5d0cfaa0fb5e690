/*
 * Swaps the Bank table's unique index on Name for a filtered unique index that covers only rows
 * with IsDeleted = 0, so a name held only by deleted rows can be used again. Up drops the old
 * index, if present, before creating the new one, and Down does the reverse. Each guarded step
 * checks sys.indexes first, so a missing or existing index is skipped.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260526043904_BankNameUniqueFilteredByIsDeleted")]
    public partial class BankNameUniqueFilteredByIsDeleted : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Replace IX_Bank_Name (global unique) with
            // IX_Bank_Name_Active (unique WHERE IsDeleted = 0).
            migrationBuilder.Sql(
                "IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_Bank_Name' AND object_id = OBJECT_ID(N'[dbo].[Bank]')) " +
                "DROP INDEX [IX_Bank_Name] ON [dbo].[Bank];",
                suppressTransaction: false);

            // Unguarded, so this fails if IX_Bank_Name_Active already exists or if two rows with
            // IsDeleted = 0 share a Name.
            migrationBuilder.Sql(
                "CREATE UNIQUE INDEX [IX_Bank_Name_Active] ON [dbo].[Bank] ([Name]) WHERE [IsDeleted] = 0;",
                suppressTransaction: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(
                "IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_Bank_Name_Active' AND object_id = OBJECT_ID(N'[dbo].[Bank]')) " +
                "DROP INDEX [IX_Bank_Name_Active] ON [dbo].[Bank];",
                suppressTransaction: false);

            // This fails if a Name now appears more than once across all rows, deleted ones
            // included, which the filtered index allowed.
            migrationBuilder.Sql(
                "IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_Bank_Name' AND object_id = OBJECT_ID(N'[dbo].[Bank]')) " +
                "CREATE UNIQUE INDEX [IX_Bank_Name] ON [dbo].[Bank] ([Name]);",
                suppressTransaction: false);
        }
    }
}
