/*
 * Checks that the hosted services whose type names start with "Build" store a created event for
 * rows that have none. The factory turns on one rebuild setting per table before the host is
 * built. The test then creates rows through the Api and deletes their events straight from the
 * database context. It starts the services by hand and reads each row's events back through the
 * outbox replay route. The user log links are cleared before the events are deleted, because that
 * update finds its log lines through the same events query.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api with every BuildEvents:IsBuildEventsForExisting* setting on.
/// </summary>
public class BuildEventsApiFactory : ApiFactory
{
    /// <summary>
    /// The base configuration runs first, then one setting is added per table name. For example,
    /// "Users" yields the key "BuildEvents:IsBuildEventsForExistingUsers" with the value "true".
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        foreach (var rows in new[] { "Accounts", "AccountsTrees", "Banks", "Categories", "Currencies", "Departments", "Inventories", "ItemGroups",
                     "Items", "Lockers", "Marketers", "Markets", "MeasureUnits", "OrigenNumbers", "Places", "PurchaseInvoices", "Suppliers", "Users" })
            builder.UseSetting($"BuildEvents:IsBuildEventsForExisting{rows}", "true");
    }
}

/// <summary>
/// The event rebuild services storing the events of rows that have none when the host starts.
/// </summary>
public class BuildEventsTests(BuildEventsApiFactory api) : IClassFixture<BuildEventsApiFactory>
{
    /// <summary>
    /// Id of a seeded Department row whose history must hold only its created event at sequence 1.
    /// </summary>
    private const string MainBranch = "0dc0551c-96f4-434e-956c-08d86ef29811";

    /// <summary>
    /// Calls the replay route for one aggregate and keeps each event's type and sequence as a pair,
    /// in the order the response lists them, so a whole history can be compared in one assertion.
    /// </summary>
    private static async Task<(string Type, long Sequence)[]> EventsAsync(HttpClient client, string type, string id)
        => (await ApiFactory.ReadAsync(await client.GetAsync($"api/client/v1/Outbox/Outbox/replay/{type}/{id}")))["events"]!.AsArray()
            .Select(e => ((string)e!["eventType"]!, (long)e["sequence"]!)).ToArray();

    [Fact]
    public async Task Seeded_rows_and_rows_stored_without_events_get_their_created_event_at_start()
    {
        var client = await api.SignedInClientAsync();
        var stats = await client.GetOkAsync("api/EventStore/stats");
        // Superset lets the stats hold more aggregate types than these eleven seeded ones; it
        // fails only if one of the eleven is missing.
        Assert.Superset(new HashSet<string> { "Account", "AccountsTree", "Bank", "Category", "Currency", "Department", "Inventory", "Locker", "MeasureUnit", "Place", "User" },
            stats["aggregateTypes"]!.AsArray().Select(t => (string)t!["aggregateType"]!).ToHashSet());
        Assert.Equal(new[] { ("Created", 1L) }, await EventsAsync(client, "Department", MainBranch));

        // The first place of type 4 serves as the street for both the supplier and the marketer
        // posted below.
        var street = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!;
        var rows = new Dictionary<string, string>
        {
            ["ItemGroup"] = (string)(await client.PostOkAsync("api/ItemGroup", new { Name = "كرتونة 6", Sizelevel = 1, Quantity = 6m }))["id"]!,
            ["OrigenNumber"] = (string)(await client.PostOkAsync("api/OrigenNumber", new { Name = "تركيا" }))["id"]!,
            ["Supplier"] = (string)(await client.PostOkAsync("api/Supplier", new
            {
                Name = "مورد الأدوات", Number = 1, PhoneNumber = "0911111111", Classification = 1, StartDate = Books.Today, IsActive = true, StreetId = street
            }))["id"]!,
            ["Item"] = (await client.StockedItemAsync("مفك", 10m)).Item,
        };
        // The marketer's id is not read from this response; it is looked up in the database below
        // instead.
        await client.PostOkAsync("api/Marketer", new
        {
            Name = "مندوب سالم", Number = 1, PhoneNumber = "0922222222", IsActive = true, StartDate = Books.Today, StreetId = street,
            MarketingAreaId = (string)(await client.GetOkAsync("api/Marketer/preload"))["cities"]![0]!["key"]!, Classification = 1
        });
        using (var scope = api.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
            // SingleAsync throws unless the database holds exactly one marketer, and the same
            // holds for the purchase invoice on the next line.
            rows["Marketer"] = (await db.Marketers.SingleAsync()).Id.ToString();
            rows["PurchaseInvoice"] = (await db.PurchaseInvoices.SingleAsync()).Id.ToString();
            // Rows from before the event store: their events, and the user log lines' links to them, are gone.
            var events = db.EventStore.Where(e => rows.Keys.Contains(e.AggregateType));
            // This update must run before the delete, because its filter reads the events query;
            // once the events are gone, no log line would match and the links would stay.
            await db.UserLogs.Where(l => events.Any(e => e.Id == l.StoredEventId)).ExecuteUpdateAsync(s => s.SetProperty(l => l.StoredEventId, (Guid?)null));
            await events.ExecuteDeleteAsync();
        }

        // Only services whose type name begins with "Build" are started, and only after the events
        // are deleted, so they find these rows without events.
        foreach (var service in api.Services.GetServices<IHostedService>().Where(s => s.GetType().Name.StartsWith("Build")))
            await service.StartAsync(CancellationToken.None);

        // Each of the six rows must now show exactly one event, Created, at sequence 1.
        foreach (var (type, id) in rows)
            Assert.Equal(new[] { ("Created", 1L) }, await EventsAsync(client, type, id));
    }
}
