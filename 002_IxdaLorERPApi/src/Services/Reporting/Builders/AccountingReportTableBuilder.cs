/*
 * Builds the DataTables behind the trial balance, income statement and balance sheet reports from
 * TrialBalanceModel rows. Accounts are selected by the leading digits of their number string.
 * Totals are taken from top-level rows with exact numbers such as "1" or "3", not by summing
 * children. IncomeStatement and BalanceSheet share TwoColumnStatement, which lays two account
 * lists side by side in one table and puts totals and the print date into the first row only.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using System.Data;
using System.Globalization;

namespace IxdaLor.ERP.Api.Services.Reporting.Builders
{
    public static class AccountingReportTableBuilder
    {
        public static DataTable TrialBalance(IEnumerable<TrialBalanceModel> models)
        {
            // Split turns each signed balance into separate debtor and creditor amounts before any
            // totals are taken.
            var rows = TrialBalanceSplitter.Split(models);
            // Only rows whose number is one character long are counted, e.g. "1" and "2" but not
            // "101". Rows with a null number are skipped.
            var totalDebtor = rows.Where(r => r.Number?.Length == 1).Sum(r => r.Debtor);
            var totalCreditor = rows.Where(r => r.Number?.Length == 1).Sum(r => r.Creditor);
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Number", typeof(int));
            table.Columns.Add("Debtor", typeof(decimal));
            table.Columns.Add("Creditor", typeof(decimal));
            table.Columns.Add("SumCreditor", typeof(decimal));
            table.Columns.Add("SumDebtor", typeof(decimal));
            table.Columns.Add("StrDate", typeof(string));
            bool first = true;
            foreach (var row in rows)
            {
                var dataRow = table.NewRow();
                dataRow[0] = row.Name;
                // A number that is null or not an integer is stored as 0.
                dataRow[1] = int.TryParse(row.Number, out var num) ? num : 0;
                dataRow[2] = row.Debtor;
                dataRow[3] = row.Creditor;
                // Totals and today's date go into the first row only; with no rows they are not
                // written at all.
                if (first)
                {
                    dataRow[4] = totalCreditor;
                    dataRow[5] = totalDebtor;
                    dataRow[6] = Today();
                    first = false;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        public static DataTable IncomeStatement(IReadOnlyList<TrialBalanceModel> models)
        {
            var income = models.Where(a => a.Number?.StartsWith("3") == true).ToList();
            var expenses = models.Where(a => a.Number?.StartsWith("4") == true || a.Number?.StartsWith("5") == true).ToList();
            // Total income is the Balance of the row numbered exactly "3", and total expense is
            // the sum of rows "4" and "5". With 1000 income and 750 expense, Profit is "250.000".
            // Any missing total row contributes 0.
            var totalIncome = income.Where(i => i.Number == "3").Sum(i => i.Balance);
            var totalExpense = expenses.Where(e => e.Number == "4" || e.Number == "5").Sum(e => e.Balance);
            var profit = totalIncome - totalExpense;
            return TwoColumnStatement(
                ("IncomeName", "IncomeNumber", "IncomeBalance"),
                ("ExpenseName", "ExpenseNumber", "ExpenseBalance"),
                ("TotalIncome", "TotalExpens", "Profit"),
                income, expenses, (Money(totalIncome), Money(totalExpense), Money(profit)));
        }

        public static DataTable BalanceSheet(IReadOnlyList<TrialBalanceModel> models)
        {
            // Accounts numbered under "502" are listed with assets, and the exact "502" row is
            // added to "1" for the total. IncomeStatement, by contrast, counts them among expenses
            // under "5".
            var assets = models.Where(a => a.Number?.StartsWith("1") == true || a.Number?.StartsWith("502") == true).ToList();
            var liabilities = models.Where(a => a.Number?.StartsWith("2") == true).ToList();
            var totalAssets = assets.Where(i => i.Number == "1" || i.Number == "502").Sum(i => i.Balance);
            var totalLiabilities = liabilities.Where(e => e.Number == "2").Sum(e => e.Balance);
            // Null as the third column name leaves out the profit column entirely.
            return TwoColumnStatement(
                ("AssetsName", "AssetsNumber", "AssetsBalance"),
                ("LiabilitiesName", "LiabilitiesNumber", "LiabilitiesBalance"),
                ("TotalAssets", "TotalLiabilities", null),
                assets, liabilities, (Money(totalAssets), Money(totalLiabilities), null));
        }

        /// <summary>
        /// Left accounts fill columns 0 to 2 of rows 0 to left.Count-1. Right accounts then fill
        /// columns 3 to 5 of the same rows by index, appending new rows once they outnumber the
        /// left list; for example, 2 left and 3 right accounts give 3 rows, the last holding only
        /// right-hand cells. Scalar cells are addressed by column name because the optional profit
        /// column shifts the position of Date. If both lists are empty, the table has no rows and
        /// the totals are dropped.
        /// </summary>
        private static DataTable TwoColumnStatement(
            (string name, string number, string balance) leftColumns,
            (string name, string number, string balance) rightColumns,
            (string totalLeft, string totalRight, string? profit) scalarColumns,
            IReadOnlyList<TrialBalanceModel> left,
            IReadOnlyList<TrialBalanceModel> right,
            (string totalLeft, string totalRight, string? profit) scalars)
        {
            var table = new DataTable();
            table.Columns.Add(leftColumns.name, typeof(string));
            table.Columns.Add(leftColumns.number, typeof(string));
            table.Columns.Add(leftColumns.balance, typeof(string));
            table.Columns.Add(rightColumns.name, typeof(string));
            table.Columns.Add(rightColumns.number, typeof(string));
            table.Columns.Add(rightColumns.balance, typeof(string));
            table.Columns.Add(scalarColumns.totalLeft, typeof(string));
            table.Columns.Add(scalarColumns.totalRight, typeof(string));
            if (scalarColumns.profit != null)
            {
                table.Columns.Add(scalarColumns.profit, typeof(string));
            }
            table.Columns.Add("Date", typeof(string));
            for (var i = 0; i < left.Count; i++)
            {
                var row = table.NewRow();
                row[0] = left[i].Name;
                row[1] = left[i].Number;
                row[2] = Money(left[i].Balance);
                // If the left list is empty, the first row appended for the right list receives
                // the totals and date instead.
                if (i == 0)
                {
                    row[scalarColumns.totalLeft] = scalars.totalLeft;
                    row[scalarColumns.totalRight] = scalars.totalRight;
                    if (scalarColumns.profit != null)
                    {
                        row[scalarColumns.profit] = scalars.profit;
                    }
                    row["Date"] = Today();
                }
                table.Rows.Add(row);
            }
            for (var i = 0; i < right.Count; i++)
            {
                // At this point the table holds exactly i rows, so the new row lands at index i
                // and the writes below reach it.
                if (i >= left.Count)
                {
                    var extra = table.NewRow();
                    // This is true only when the left list was empty, since otherwise row 0
                    // already exists and holds the totals.
                    if (i == 0)
                    {
                        extra[scalarColumns.totalLeft] = scalars.totalLeft;
                        extra[scalarColumns.totalRight] = scalars.totalRight;
                        if (scalarColumns.profit != null)
                        {
                            extra[scalarColumns.profit] = scalars.profit;
                        }
                        extra["Date"] = Today();
                    }
                    table.Rows.Add(extra);
                }
                table.Rows[i][3] = right[i].Name;
                table.Rows[i][4] = right[i].Number;
                table.Rows[i][5] = Money(right[i].Balance);
            }
            return table;
        }

        private static string Money(decimal value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        /// <summary>
        /// Unlike Money, this formats with the current culture, so "/" is replaced by that
        /// culture's date separator.
        /// </summary>
        private static string Today() => DateTime.Now.ToString("dd/MM/yyyy");
    }
}
