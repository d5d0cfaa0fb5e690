/*
 * Flattens item movements into a DataTable for a report, one row per movement, with dates and
 * values preformatted as invariant-culture strings. The requested period goes only into the first
 * row's DateFrom and DateTo. An empty movement list therefore yields a table with no rows and no
 * period.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using System.Data;
using System.Globalization;

namespace IxdaLor.ERP.Api.Services.Reporting.Builders
{
    public static class ItemMovementTableBuilder
    {
        public static DataTable ItemMovement(IEnumerable<OutputModel> movements, DateTime dateFrom, DateTime dateTo)
        {
            var table = new DataTable();
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Note", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("MeasureUnitName", typeof(string));
            table.Columns.Add("ItemName", typeof(string));
            table.Columns.Add("DateFrom", typeof(string));
            table.Columns.Add("DateTo", typeof(string));
            table.Columns.Add("OperationNumber", typeof(string));
            table.Columns.Add("Value", typeof(string));
            var first = true;
            foreach (var movement in movements)
            {
                var row = table.NewRow();
                // Quantity stays a decimal while Value becomes formatted text, e.g. 3.25 becomes
                // "3.250".
                row[0] = movement.Quantity;
                // The counterpart account name is shown when present. A null, empty or
                // whitespace-only name falls back to the display name of the movement type.
                row[1] = string.IsNullOrWhiteSpace(movement.TargetAccountName)
                    ? movement.ItemMovementType.DisplayName()
                    : movement.TargetAccountName;
                row[2] = Date(movement.Date);
                row[3] = movement.MeasureUnitName ?? string.Empty;
                row[4] = movement.ItemName ?? string.Empty;
                // Later rows keep DBNull in the period columns.
                if (first)
                {
                    row[5] = Date(dateFrom);
                    row[6] = Date(dateTo);
                    first = false;
                }
                row[7] = movement.OperationNumber.ToString(CultureInfo.InvariantCulture);
                row[8] = Money(movement.Value);
                table.Rows.Add(row);
            }
            return table;
        }

        private static string Money(decimal value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        private static string Date(DateTime value) => value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    }
}
