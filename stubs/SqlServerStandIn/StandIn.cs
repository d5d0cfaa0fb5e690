// Stand-in for SQL Server (not SQL Server, which does not run here). It starts the Api's own entry point
// (Program) with its own registrations, interceptors and start-up work, and points ERPDbContext at a
// SQLite file instead: the options the program builds (UseSqlServer, the exception processor, its
// interceptors, logging) are built as written, then SQL Server's provider is taken out and EF Core's
// SQLite provider put in. With no migrations loaded, InitializeDatabaseAsync creates the schema from the
// model (EnsureCreated). TSqlDialect gives the connection the T-SQL functions the program's statements
// and column defaults call; SqlServerTranslations translates the LINQ that SQL Server's provider takes
// and SQLite's refuses; before EF translates a query, SkippedObjectSubqueries rewrites the catalogue
// sync's second packaging unit as single-value subqueries, and OuterRowsInCollections a collection's
// projection that reads its outer row (the sales return opened for edit) to reach that row from each
// element through the navigation back: both shapes need SQL Server's APPLY.
//
// Run: dotnet run --project stubs/SqlServerStandIn (it runs in the Api's folder and reads the Api's
// appsettings.json). The file is SqlServerStandIn:DataSource, by default IxdaLorERP.db beside this
// program; a missing file starts a fresh database. The Api's tests apply the same IHostingStartup to
// their WebApplicationFactory<Program>. Run this way, the Api also reaches the card gateway's stand-in
// (stubs/MoamalatBilling).
//
// What still cannot run on it (also in the README, "Stand-ins"):
// - T-SQL forms TSqlDialect does not rewrite (named in its header): TOP in a UNION, TOP PERCENT/WITH
//   TIES, UPDATE ... FROM whose target is not the first table, scalar variables, TRY_CAST to other
//   types than UNIQUEIDENTIFIER.
// - A projection that needs SQL Server's APPLY in another shape than the two SkippedObjectSubqueries
//   and OuterRowsInCollections rewrite; EF Core's SQLite provider refuses it.
// - rowversion columns are not stamped, so there is no optimistic concurrency check.
// - SQLite's = and ORDER BY are case-sensitive where SQL Server's default collation is not; a [ in
//   searched text reads as a LIKE class, as EF Core's SQLite provider does not escape it.
// - A date stored as 0001-01-01 reads as '0001-01-01 00:00:00', so the Seeder's operation-date backfill
//   only fills empty ones.
// - The importers and the diagnosis of an unreachable database speak to real SQL Servers over SqlClient.
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection.Extensions;
using IxdaLor.ERP.Infrastructure;

[assembly: HostingStartup(typeof(SqlServerStandIn.StandIn))]

namespace SqlServerStandIn;

public sealed class StandIn : IHostingStartup
{
    public const string DataSourceSetting = "SqlServerStandIn:DataSource";

    public static void Main(string[] args)
    {
        // The Api's builder runs this assembly's IHostingStartup, and the card gateway's billing stand-in's,
        // before the program's registrations.
        Environment.SetEnvironmentVariable("ASPNETCORE_HOSTINGSTARTUPASSEMBLIES",
            $"{typeof(StandIn).Assembly.GetName().Name};{typeof(MoamalatBilling.BillingService).Assembly.GetName().Name}");
        typeof(Program).Assembly.EntryPoint!.Invoke(null, [args]);
    }

    public void Configure(IWebHostBuilder builder) => builder.ConfigureServices(services =>
    {
        // AddDbContext only adds its options when none are registered, so this holds before or after it.
        services.RemoveAll<DbContextOptions<ERPDbContext>>();
        services.AddScoped(OptionsOnSqlite);
    });

    private static DbContextOptions<ERPDbContext> OptionsOnSqlite(IServiceProvider services)
    {
        var program = new DbContextOptionsBuilder<ERPDbContext>(
            new DbContextOptions<ERPDbContext>(new Dictionary<Type, IDbContextOptionsExtension>()));
        program.UseApplicationServiceProvider(services);
        foreach (var configuration in services.GetServices<IDbContextOptionsConfiguration<ERPDbContext>>())
            configuration.Configure(services, program);

        var kept = program.Options.Extensions
            .Where(extension => extension is not RelationalOptionsExtension)
            .ToDictionary(extension => extension.GetType());
        kept[typeof(SqlServerTranslations)] = new SqlServerTranslations();
        var dataSource = services.GetRequiredService<IConfiguration>()[DataSourceSetting]
                         ?? Path.Combine(AppContext.BaseDirectory, "IxdaLorERP.db");
        return new DbContextOptionsBuilder<ERPDbContext>(new DbContextOptions<ERPDbContext>(kept))
            .UseSqlite("Data Source=" + dataSource)
            .AddInterceptors(new TSqlDialect(), SkippedObjectSubqueries.Instance, OuterRowsInCollections.Instance)
            .Options;
    }
}
