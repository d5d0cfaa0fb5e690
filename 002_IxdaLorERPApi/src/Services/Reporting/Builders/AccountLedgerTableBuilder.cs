/*
 * Flattens an account ledger into a DataTable for a report, one row per entry, with amounts and
 * dates preformatted as invariant-culture strings. The account title and the period start and end
 * are written only into the first row; later rows leave those columns as DBNull. An empty ledger
 * gives a table with columns but no rows, and so no header either.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;
using System.Data;
using System.Globalization;

namespace IxdaLor.ERP.Api.Services.Reporting.Builders
{
    public static class AccountLedgerTableBuilder
    {
        public static DataTable AccountLedger(AccountLedgerModel ledger)
        {
            var table = new DataTable();
            table.Columns.Add("Debtor", typeof(string));
            table.Columns.Add("Creditor", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Balance", typeof(decimal));
            table.Columns.Add("OperationType", typeof(string));
            table.Columns.Add("OperationNumber", typeof(string));
            table.Columns.Add("AccountName", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
            var first = true;
            foreach (var entry in ledger.Entries)
            {
                var row = table.NewRow();
                row[0] = Money(entry.Debtor);
                row[1] = Money(entry.Creditor);
                row[2] = Date(entry.Date);
                row[3] = entry.Note ?? string.Empty;
                // Balance stays a decimal while Debtor and Creditor become text, e.g. 12.5 becomes
                // "12.500".
                row[4] = entry.Balance;
                row[5] = entry.OperationType.DisplayName();
                // A missing operation number becomes an empty string rather than DBNull.
                row[6] = entry.OperationNumber?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                if (first)
                {
                    // The account name is appended straight after the Titles.AccountStatement
                    // resource text, with no separator added here.
                    row[7] = Titles.AccountStatement + ledger.AccountName;
                    row[8] = Date(ledger.StartDate);
                    row[9] = Date(ledger.EndDate);
                    first = false;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        private static string Money(decimal value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        private static string Date(DateTime value) => value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    }
}
