// Part of the SQL Server stand-in (see StandIn.cs): the T-SQL that the program's statements and column
// defaults use, on SQLite. Each connection gets the T-SQL functions, doing their work: GETDATE, NEWID,
// JSON_VALUE, DATEPART, TRY_CAST to UNIQUEIDENTIFIER, and LIKE with T-SQL's patterns ([a-z], [^0-9],
// case-insensitive). Each command has the T-SQL forms SQLite cannot parse put in SQLite's: N'text'
// literals, (max) sizes of column types, ISNULL( (a keyword in SQLite) as IFNULL(, DATEPART's bare date
// part, TRY_CAST(x AS type) as TRY_CAST(x, 'type'), a table variable (DECLARE @t TABLE) as a temporary
// table, TOP (n) / TOP n of any SELECT (subqueries too) as LIMIT n, and UPDATE alias SET alias.col = ...
// FROM table alias [INNER] JOIN ... ON ... as SQLite's UPDATE table AS alias SET col = ... FROM ...
// WHERE join-condition. Not rewritten: TOP in a UNION, TOP PERCENT/WITH TIES, an UPDATE ... FROM whose
// target is not the first table, scalar variables (DECLARE @x type).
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

    private static readonly Regex TopPattern = new(@"(?<=\bSELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:\(\s*(\d+)\s*\)|(\d+)(?=\s))\s*", RegexOptions.IgnoreCase);

    // UPDATE alias SET alias.col = ... FROM table alias [[INNER] JOIN source ON condition [joins]] [WHERE w]: SQLite's
    // UPDATE table AS alias SET col = ... [FROM source joins] WHERE condition AND (w).
    private static readonly Regex UpdateFromPattern = new(@"\bUPDATE\s+(?<alias>\w+)\s+SET\s+(?<set>[^;]+?)\s+FROM\s+(?<table>[\w\[\].]+)\s+(?:AS\s+)?\k<alias>\b"
        + @"(?:\s+(?:INNER\s+)?JOIN\s+(?<source>[^;]+?)\s+ON\s+(?<on>[^;]+?)(?<joins>\s+(?:(?:INNER|LEFT|CROSS)\s+)?JOIN\s[^;]*?)?)?"
        + @"(?:\s+WHERE\s+(?<where>[^;]+?))?(?=\s*;|\s*$)", RegexOptions.IgnoreCase);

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
        sql = Regex.Replace(sql, @"\bTRY_CAST\((.+?)\s+AS\s+(\w+)\s*\)", "TRY_CAST($1, '$2')", RegexOptions.IgnoreCase);
        // A table variable is a temporary table of the connection, made afresh by the command declaring it.
        foreach (Match variable in Regex.Matches(sql, @"\bDECLARE\s+@(\w+)\s+TABLE\b", RegexOptions.IgnoreCase))
            sql = Regex.Replace(sql, $@"(?<![\w""])@{variable.Groups[1].Value}\b", $"\"@{variable.Groups[1].Value}\"");
        sql = Regex.Replace(sql, @"\bDECLARE\s+(""@\w+"")\s+TABLE\b", "DROP TABLE IF EXISTS temp.$1; CREATE TEMP TABLE $1", RegexOptions.IgnoreCase);
        // TOP of any SELECT, a subquery's too, as LIMIT at the end of that SELECT: before the parenthesis
        // closing it or the end of its statement.
        for (var top = TopPattern.Match(sql); top.Success; top = TopPattern.Match(sql))
        {
            var end = top.Index + top.Length;
            for (var depth = 0; end < sql.Length && (depth > 0 || sql[end] is not (')' or ';')); end++)
                if (sql[end] == '\'')
                    end = sql.IndexOf('\'', end + 1) is var close and >= 0 ? close : sql.Length - 1;
                else
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
            var last = sql[..end].TrimEnd().Length;
            sql = sql[..top.Index] + sql[(top.Index + top.Length)..last] + " LIMIT " + top.Groups[1].Value + top.Groups[2].Value + sql[last..];
        }
        return UpdateFromPattern.Replace(sql, update =>
        {
            var alias = update.Groups["alias"].Value;
            var set = Regex.Replace(update.Groups["set"].Value, $@"(^|,\s*){alias}\.(?=\[?\w+\]?\s*=)", "$1");
            var where = update.Groups["on"].Success
                ? update.Groups["on"].Value + (update.Groups["where"].Success ? $" AND ({update.Groups["where"].Value})" : "")
                : update.Groups["where"].Value;
            return $"UPDATE {update.Groups["table"].Value} AS {alias} SET {set}"
                   + (update.Groups["source"].Success ? $" FROM {update.Groups["source"].Value}{update.Groups["joins"].Value}" : "")
                   + (where.Length > 0 ? " WHERE " + where : "");
        });
    }

    private static void AddFunctions(SqliteConnection connection)
    {
        // SQL Server's GETDATE is the server's local time; the text is EF Core's SQLite date format.
        connection.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
        // Upper-case text, as EF Core's SQLite provider stores a Guid.
        connection.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant());
        connection.CreateFunction("JSON_VALUE", (string? json, string? path) => JsonValue(json, path));
        connection.CreateFunction("DATEPART", (string part, string? date) => date is null ? (int?)null : DatePart(part, date));
        // TRY_CAST(x AS UNIQUEIDENTIFIER), written TRY_CAST(x, 'UNIQUEIDENTIFIER'): the Guid as EF Core stores it, or null.
        connection.CreateFunction("TRY_CAST", (string? value, string type) => type.Equals("uniqueidentifier", StringComparison.OrdinalIgnoreCase)
            ? Guid.TryParse(value, out var guid) ? guid.ToString().ToUpperInvariant() : null
            : throw new NotSupportedException("TRY_CAST AS " + type));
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
