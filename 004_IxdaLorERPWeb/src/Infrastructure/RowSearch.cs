namespace IxdaLor.ERP.Web.Infrastructure;

/// <summary>
/// Substring match of a search term against a row's public properties:
/// case-insensitive for text, invariant-culture text form for numbers.
/// </summary>
public static class RowSearch
{
    public static bool Match<T>(T row, string term)
    {
        // An empty or whitespace-only term matches every row.
        if (string.IsNullOrWhiteSpace(term)) return true;
        if (row is null) return false;
        // Surrounding spaces are removed before matching.
        term = term.Trim();
        foreach (var p in typeof(T).GetProperties())
        {
            object? v;
            // A property whose getter throws is skipped, so one bad property cannot stop the other
            // fields from matching.
            try { v = p.GetValue(row); } catch { continue; }
            if (v is null) continue;
            if (v is string s)
            {
                if (s.Contains(term, StringComparison.OrdinalIgnoreCase)) return true;
            }
            else if (v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float)
            {
                // Numbers are matched in invariant form with a dot decimal separator, so "2.5"
                // finds 2.5 under any culture. "2,5" does not.
                if (Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)!.Contains(term)) return true;
            }
        }
        return false;
    }
}
