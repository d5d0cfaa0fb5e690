// Part of the SQL Server stand-in (see StandIn.cs): the T-SQL that the program's statements and column
// defaults use, on SQLite. Each connection gets the T-SQL functions, doing their work: GETDATE, NEWID,
// JSON_VALUE, DATEPART, and LIKE with T-SQL's patterns ([a-z], [^0-9], case-insensitive). Each command
// has the T-SQL forms SQLite cannot parse put in SQLite's: N'text' literals, (max) sizes of column
// types, ISNULL( (a keyword in SQLite) as IFNULL(, DATEPART's bare date part, and a leading SELECT TOP n
// as LIMIT n.
using System.Collections.Concurrent;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace SqlServerStandIn;

internal sealed class TSqlDialect : DbCommandInterceptor, IDbConnectionInterceptor
{
    private static readonly ConcurrentDictionary<(string, string?), Regex> LikePatterns = new();

    public void ConnectionOpened(DbConnection connection, ConnectionEndEventData eventData) => AddFunctions((SqliteConnection)connection);

    public Task ConnectionOpenedAsync(DbConnection connection, ConnectionEndEventData eventData, CancellationToken cancellationToken = default)
    {
        AddFunctions((SqliteConnection)connection);
        return Task.CompletedTask;
    }

    public override DbCommand CommandInitialized(CommandEndEventData eventData, DbCommand result)
    {
        result.CommandText = Translate(result.CommandText);
        return result;
    }

    internal static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
        sql = Regex.Replace(sql, @"\b(n?varchar|varbinary)\s*\(\s*max\s*\)", "$1", RegexOptions.IgnoreCase);
        // ISNULL is a keyword in SQLite (x ISNULL); its IFNULL does the same work.
        sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bDATEPART\(\s*(\w+)\s*,", "DATEPART('$1',", RegexOptions.IgnoreCase);
        var top = Regex.Match(sql, @"^(\s*SELECT\s+)TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
        if (top.Success)
            sql = top.Groups[1].Value + sql[top.Length..].TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
        return sql;
    }

    private static void AddFunctions(SqliteConnection connection)
    {
        // SQL Server's GETDATE is the server's local time; the text is EF Core's SQLite date format.
        connection.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
        // Upper-case text, as EF Core's SQLite provider stores a Guid.
        connection.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant());
        connection.CreateFunction("JSON_VALUE", (string? json, string? path) => JsonValue(json, path));
        connection.CreateFunction("DATEPART", (string part, string? date) => date is null ? (int?)null : DatePart(part, date));
        connection.CreateFunction("like", (string? pattern, string? value) => Like(pattern, value, null));
        connection.CreateFunction("like", (string? pattern, string? value, string? escape) => Like(pattern, value, escape));
    }

    /// <summary>
    /// A scalar at a lax path of $.name.name...; null for a missing member, an object or an array.
    /// </summary>
    private static string? JsonValue(string? json, string? path)
    {
        if (json is null || path is null)
            return null;
        try
        {
            using var document = JsonDocument.Parse(json);
            var element = document.RootElement;
            foreach (var name in path.Replace("lax ", "").Trim().TrimStart('$').Split('.', StringSplitOptions.RemoveEmptyEntries))
                if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(name, out element))
                    return null;
            return element.ValueKind switch
            {
                JsonValueKind.String => element.GetString(),
                JsonValueKind.Number => element.GetRawText(),
                JsonValueKind.True => "true",
                JsonValueKind.False => "false",
                _ => null
            };
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static int DatePart(string part, string date)
    {
        var value = DateTime.Parse(date, CultureInfo.InvariantCulture);
        return part.ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => value.Year,
            "quarter" or "qq" or "q" => (value.Month + 2) / 3,
            "month" or "mm" or "m" => value.Month,
            "dayofyear" or "dy" or "y" => value.DayOfYear,
            "day" or "dd" or "d" => value.Day,
            "weekday" or "dw" => (int)value.DayOfWeek + 1,
            "hour" or "hh" => value.Hour,
            "minute" or "mi" or "n" => value.Minute,
            "second" or "ss" or "s" => value.Second,
            _ => throw new ArgumentException("DATEPART: unknown date part " + part)
        };
    }

    /// <summary>
    /// T-SQL's LIKE: % any run, _ one character, [abc] [a-z] [^0-9] classes, an optional escape
    /// character; case-insensitive, as SQL Server's default collation compares.
    /// </summary>
    private static long? Like(string? pattern, string? value, string? escape)
    {
        if (pattern is null || value is null)
            return null;
        var regex = LikePatterns.GetOrAdd((pattern, escape), key =>
        {
            var (text, esc) = key;
            var built = new StringBuilder("^");
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (esc is { Length: 1 } && c == esc[0] && i + 1 < text.Length)
                    built.Append(Regex.Escape(text[++i].ToString()));
                else if (c == '%')
                    built.Append(".*");
                else if (c == '_')
                    built.Append('.');
                else if (c == '[' && text.IndexOf(']', i + 1) is var close and > 0)
                {
                    var set = text[(i + 1)..close];
                    built.Append('[').Append(set.StartsWith('^') ? "^" + Regex.Escape(set[1..]) : Regex.Escape(set)).Append(']');
                    i = close;
                }
                else
                    built.Append(Regex.Escape(c.ToString()));
            }
            return new Regex(built.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        });
        return regex.IsMatch(value) ? 1 : 0;
    }
}
