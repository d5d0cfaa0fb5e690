// Stand-in for EntityFramework.Exceptions.Common (not the real library, which is not served here):
// the exception types the ERP catches, raised by ExceptionProcessorInterceptor when SaveChanges fails.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace EntityFramework.Exceptions.Common;

/// <summary>A unique key or unique index was violated (SQL Server 2627/2601, SQLite UNIQUE/PRIMARY KEY).</summary>
public class UniqueConstraintException : DbUpdateException
{
    public UniqueConstraintException(string message, Exception innerException, IReadOnlyList<EntityEntry> entries, string constraintName)
        : base(message, innerException, entries) => ConstraintName = constraintName;

    /// <summary>The constraint or index name the database reported (SQLite reports the columns instead).</summary>
    public string ConstraintName { get; }
}

/// <summary>A foreign key was violated (SQL Server 547, SQLite FOREIGN KEY).</summary>
public class ReferenceConstraintException : DbUpdateException
{
    public ReferenceConstraintException(string message, Exception innerException, IReadOnlyList<EntityEntry> entries, string constraintName)
        : base(message, innerException, entries) => ConstraintName = constraintName;

    /// <summary>The foreign key name the database reported (empty where SQLite names none).</summary>
    public string ConstraintName { get; }
}

/// <summary>NULL was written to a NOT NULL column (SQL Server 515, SQLite NOT NULL).</summary>
public class CannotInsertNullException : DbUpdateException
{
    public CannotInsertNullException(string message, Exception innerException, IReadOnlyList<EntityEntry> entries)
        : base(message, innerException, entries) { }
}
