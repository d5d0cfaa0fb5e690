/*
 * Adds a non-null IsCertified bit column, defaulting to 1, to SalesInvoices through raw SQL that
 * checks for the column before acting, and Down reverses it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260511042901_Add_IsCertified_To_SalesInvoice")]
    public partial class Add_IsCertified_To_SalesInvoice : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The sys.columns check makes reruns skip the ALTER; the DEFAULT lets a NOT NULL
            // column be added to a table that already holds rows.
            migrationBuilder.Sql(@"
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE Name = N'IsCertified' AND Object_ID = Object_ID(N'[dbo].[SalesInvoices]')
)
BEGIN
    ALTER TABLE [dbo].[SalesInvoices] ADD [IsCertified] bit NOT NULL CONSTRAINT [DF_SalesInvoices_IsCertified] DEFAULT (1);
END
");

            // Backfill existing rows to "certified" so behaviour for legacy data is unchanged.
            migrationBuilder.Sql(@"
UPDATE [dbo].[SalesInvoices]
SET [IsCertified] = 1
WHERE [IsCertified] = 0;
");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The named default constraint is dropped first because SQL Server rejects DROP COLUMN
            // while a constraint still depends on the column.
            migrationBuilder.Sql(@"
IF EXISTS (
    SELECT 1 FROM sys.default_constraints
    WHERE name = N'DF_SalesInvoices_IsCertified'
)
BEGIN
    ALTER TABLE [dbo].[SalesInvoices] DROP CONSTRAINT [DF_SalesInvoices_IsCertified];
END

IF EXISTS (
    SELECT 1 FROM sys.columns
    WHERE Name = N'IsCertified' AND Object_ID = Object_ID(N'[dbo].[SalesInvoices]')
)
BEGIN
    ALTER TABLE [dbo].[SalesInvoices] DROP COLUMN [IsCertified];
END
");
        }
    }
}
