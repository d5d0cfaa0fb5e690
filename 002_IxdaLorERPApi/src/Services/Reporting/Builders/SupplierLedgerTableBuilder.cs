/*
 * Flattens a supplier ledger into a DataTable: an optional opening-balance row first, then one row
 * per entry. Every row repeats the period start and end, and all amounts, Balance included, are
 * invariant-culture strings with three decimals.
 */
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using System.Data;
using System.Globalization;

namespace IxdaLor.ERP.Api.Services.Reporting.Builders
{
    public static class SupplierLedgerTableBuilder
    {
        public static DataTable SupplierLedger(SupplierLedgerResult ledger, DateTime startDate, DateTime endDate)
        {
            var table = new DataTable();
            table.Columns.Add("Debtor", typeof(string));
            table.Columns.Add("Creditor", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Balance", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
            var from = Date(startDate);
            var to = Date(endDate);
            // The opening row appears only for a non-zero opening balance. It shows zero debit and
            // credit, the period start as its date and a fixed Arabic label as its note; e.g. an
            // opening balance of -20 gives Balance "-20.000".
            if (ledger.OpeningBalance != 0M)
            {
                var openingRow = table.NewRow();
                openingRow[0] = Money(0M);
                openingRow[1] = Money(0M);
                openingRow[2] = Date(startDate);
                openingRow[3] = "رصيد سابق";
                openingRow[4] = Money(ledger.OpeningBalance);
                openingRow[5] = from;
                openingRow[6] = to;
                table.Rows.Add(openingRow);
            }
            foreach (var entry in ledger.Entries)
            {
                var row = table.NewRow();
                row[0] = Money(entry.Debtor);
                row[1] = Money(entry.Creditor);
                row[2] = Date(entry.Date);
                row[3] = entry.Note ?? string.Empty;
                row[4] = Money(entry.Balance);
                row[5] = from;
                row[6] = to;
                table.Rows.Add(row);
            }
            return table;
        }

        private static string Money(decimal value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        private static string Date(DateTime value) => value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    }
}
