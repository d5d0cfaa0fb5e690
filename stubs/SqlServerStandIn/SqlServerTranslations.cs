// Part of the SQL Server stand-in (see StandIn.cs): LINQ that SQL Server's provider translates and
// SQLite's refuses, translated for SQLite. Math.Abs of a decimal becomes abs() (SQLite keeps decimals
// as text; abs reads it as a number, as the provider's ef_* decimal functions do); string.Trim() on a
// value whose type is not inferred yet (a word of a parameter list) gets the default string mapping
// first, then trim().
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace SqlServerStandIn;

internal sealed class SqlServerTranslations : IDbContextOptionsExtension
{
    public DbContextOptionsExtensionInfo Info => new ExtensionInfo(this);

    public void ApplyServices(IServiceCollection services)
        => new EntityFrameworkRelationalServicesBuilder(services).TryAdd<IMethodCallTranslatorPlugin, TranslatorPlugin>();

    public void Validate(IDbContextOptions options)
    {
    }

    private sealed class ExtensionInfo(IDbContextOptionsExtension extension) : DbContextOptionsExtensionInfo(extension)
    {
        public override bool IsDatabaseProvider => false;
        public override string LogFragment => "using SQL Server translations ";
        public override int GetServiceProviderHashCode() => 0;
        public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other) => other is ExtensionInfo;
        public override void PopulateDebugInfo(IDictionary<string, string> debugInfo) => debugInfo["SqlServerStandIn:Translations"] = "1";
    }

    private sealed class TranslatorPlugin(ISqlExpressionFactory sql) : IMethodCallTranslatorPlugin
    {
        public IEnumerable<IMethodCallTranslator> Translators { get; } = [new Translator(sql)];
    }

    private sealed class Translator(ISqlExpressionFactory sql) : IMethodCallTranslator
    {
        private static readonly MethodInfo DecimalAbs = typeof(Math).GetMethod(nameof(Math.Abs), [typeof(decimal)])!;
        private static readonly MethodInfo Trim = typeof(string).GetMethod(nameof(string.Trim), Type.EmptyTypes)!;

        public SqlExpression? Translate(SqlExpression? instance, MethodInfo method, IReadOnlyList<SqlExpression> arguments,
            IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (method.Equals(DecimalAbs))
                return sql.Function("abs", arguments, nullable: true, argumentsPropagateNullability: [true], typeof(decimal), arguments[0].TypeMapping);
            if (method.Equals(Trim) && instance is { TypeMapping: null })
            {
                var text = sql.ApplyDefaultTypeMapping(instance);
                return sql.Function("trim", [text], nullable: true, argumentsPropagateNullability: [true], typeof(string), text.TypeMapping);
            }
            return null;
        }
    }
}
