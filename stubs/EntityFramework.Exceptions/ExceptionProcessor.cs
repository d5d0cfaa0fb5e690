// Stand-in for EntityFramework.Exceptions.SqlServer (not the real library, which is not served here):
// UseExceptionProcessor() adds an interceptor that turns the database's constraint errors on SaveChanges
// into the EntityFramework.Exceptions.Common types. It reads SQL Server's error numbers and, for the
// SQL Server stand-in that runs EF Core on SQLite, SQLite's extended constraint codes.
using System.Text.RegularExpressions;
using EntityFramework.Exceptions.Common;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using SQLitePCL;

namespace EntityFramework.Exceptions.SqlServer;

public static class ExceptionProcessorExtensions
{
    public static DbContextOptionsBuilder UseExceptionProcessor(this DbContextOptionsBuilder self)
        => self.AddInterceptors(new ExceptionProcessorInterceptor());
}

internal sealed class ExceptionProcessorInterceptor : SaveChangesInterceptor
{
    public override void SaveChangesFailed(DbContextErrorEventData eventData)
    {
        var mapped = Map(eventData.Exception);
        if (mapped != null)
            throw mapped;
    }

    public override Task SaveChangesFailedAsync(DbContextErrorEventData eventData, CancellationToken cancellationToken = default)
    {
        SaveChangesFailed(eventData);
        return Task.CompletedTask;
    }

    private static Exception Map(Exception exception)
    {
        if (exception is not DbUpdateException update)
            return null;
        var entries = update.Entries;

        switch (update.InnerException)
        {
            case SqlException sql:
                // This stub maps only these four SQL Server error numbers. The library also maps
                // data truncation to MaxLengthExceededException and arithmetic overflow to
                // NumericOverflowException, whereas here those errors stay a plain
                // DbUpdateException.
                switch (sql.Number)
                {
                    case 2627:
                        return new UniqueConstraintException(sql.Message, sql, entries, Find(sql.Message, @"constraint '([^']+)'"));
                    case 2601:
                        return new UniqueConstraintException(sql.Message, sql, entries, Find(sql.Message, @"unique index '([^']+)'"));
                    case 547:
                        return new ReferenceConstraintException(sql.Message, sql, entries, Find(sql.Message, @"constraint ""([^""]+)"""));
                    case 515:
                        return new CannotInsertNullException(sql.Message, sql, entries);
                }
                break;

            case SqliteException sqlite:
                switch (sqlite.SqliteExtendedErrorCode)
                {
                    case raw.SQLITE_CONSTRAINT_UNIQUE:
                    case raw.SQLITE_CONSTRAINT_PRIMARYKEY:
                        return new UniqueConstraintException(sqlite.Message, sqlite, entries, Find(sqlite.Message, @"constraint failed: ([^']+)"));
                    case raw.SQLITE_CONSTRAINT_FOREIGNKEY:
                        return new ReferenceConstraintException(sqlite.Message, sqlite, entries, string.Empty);
                    case raw.SQLITE_CONSTRAINT_NOTNULL:
                        return new CannotInsertNullException(sqlite.Message, sqlite, entries);
                }
                break;
        }
        return null;
    }

    private static string Find(string message, string pattern)
    {
        var match = Regex.Match(message, pattern);
        return match.Success ? match.Groups[1].Value : string.Empty;
    }
}
