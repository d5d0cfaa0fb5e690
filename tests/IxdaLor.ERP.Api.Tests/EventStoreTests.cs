/*
 * Tests the event store browse and stats routes, the outbox replay and sequence routes, and the
 * outbox retry route. The factory turns off the outbox publisher, so pending messages stay
 * readable through the outbox repository. Each test first signs in and stores the event sourcing
 * setting, so the rows it writes afterwards get events. A group created, renamed and optionally
 * deleted gives a known history with sequences 1, 2 and 3.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts.IRepositories;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api without its outbox publisher, so the outbox messages the jobs write stay where the test
/// can reach them.
/// </summary>
public class OutboxKeptApiFactory : ApiFactory
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        // With the publisher off, messages written by the jobs remain pending in the outbox for
        // the retry test to find.
        builder.UseSetting("OutboxPublisher:Enabled", "false");
    }
}

/// <summary>
/// The event store browse and stats, the replay routes and the outbox retry, over events the jobs
/// stored with event sourcing switched on through the settings.
/// </summary>
public class EventStoreTests(OutboxKeptApiFactory api) : IClassFixture<OutboxKeptApiFactory>
{
    private const string Outbox = "api/client/v1/Outbox/Outbox";

    /// <summary>
    /// Signs in and stores "EventSourcing.Enabled" as "true"; each test calls this before writing
    /// anything whose events it checks.
    /// </summary>
    private async Task<HttpClient> ClientAsync()
    {
        var client = await api.SignedInClientAsync();
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "EventSourcing.Enabled", Value = "true", Scope = 0 }));
        return client;
    }

    /// <summary>
    /// Creates a group, renames it by appending " 2", and deletes it when asked. This yields
    /// Created 1 and Updated 2, plus Deleted 3 if deleted. The id is returned so callers can filter
    /// on it.
    /// </summary>
    private static async Task<string> GroupWithHistoryAsync(HttpClient client, string name, bool delete)
    {
        var id = (string)(await Books.OkAsync(client.PostAsJsonAsync("api/Group", new { Name = name, PermissionNames = new[] { "ViewUser" } })))["id"]!;
        await Books.OkAsync(client.PutAsJsonAsync($"api/Group/{id}", new { Name = name + " 2", PermissionNames = new[] { "ViewUser" } }));
        if (delete)
            await Books.OkAsync(client.DeleteAsync($"api/Group/{id}"));
        return id;
    }

    [Fact]
    public async Task Browse_and_stats_show_the_events_the_jobs_stored()
    {
        var client = await ClientAsync();
        var group = await GroupWithHistoryAsync(client, "مجموعة الأرشيف", delete: true);

        // Searching by the group's id keeps out the events other tests in the shared fixture have
        // stored.
        var browsed = await Books.OkAsync(client.GetAsync($"api/EventStore/browse?page=1&pageSize=25&search={group}"));
        var items = browsed["items"]!.AsArray();
        Assert.Equal(3, (int)browsed["total"]!);
        // Browse lists the newest first, so the sequences come back 3, 2, 1.
        Assert.Equal(new[] { ("Deleted", 3L), ("Updated", 2L), ("Created", 1L) }, items.Select(e => ((string)e!["eventType"]!, (long)e["sequenceNumber"]!)));
        Assert.All(items, e => Assert.Equal("Group", (string)e!["aggregateType"]!));
        // The payload is a JSON string that needs its own parse. The Updated event, second in the
        // list, carries both the new name and the old one.
        var updated = JsonNode.Parse((string)items[1]!["payload"]!)!["data"]!;
        Assert.Equal(("مجموعة الأرشيف 2", "مجموعة الأرشيف"), ((string)updated["name"]!, (string)updated["oldName"]!));

        // With three events and a page size of two, page 2 holds only the oldest one, sequence 1,
        // while the total stays 3.
        var page = await Books.OkAsync(client.GetAsync($"api/EventStore/browse?page=2&pageSize=2&search={group}"));
        Assert.Equal((3, 1L), ((int)page["total"]!, (long)page["items"]![0]!["sequenceNumber"]!));
        // Single holds because this is the only test in the class that deletes a group.
        var deleted = await Books.OkAsync(client.GetAsync("api/EventStore/browse?aggregateType=Group&eventType=Deleted"));
        Assert.Equal(group, (string)deleted["items"]!.AsArray().Single()!["aggregateId"]!);
        // The round-trip "o" format of a local time carries an offset such as "+03:00", and it is
        // escaped so the "+" is not read as a space. Nothing is stored a day ahead, so the total
        // is 0.
        var later = Uri.EscapeDataString(DateTime.Now.AddDays(1).ToString("o"));
        Assert.Equal(0, (int)(await Books.OkAsync(client.GetAsync($"api/EventStore/browse?from={later}")))["total"]!);

        var stats = await Books.OkAsync(client.GetAsync("api/EventStore/stats"));
        var all = await Books.OkAsync(client.GetAsync("api/EventStore/browse"));
        // The stats total must match the unfiltered browse total, and each type's count must match
        // browse filtered by that type.
        Assert.Equal((int)all["total"]!, (int)stats["total"]!);
        var groups = await Books.OkAsync(client.GetAsync("api/EventStore/browse?aggregateType=Group"));
        Assert.Equal((int)groups["total"]!, (int)stats["aggregateTypes"]!.AsArray().Single(t => (string)t!["aggregateType"]! == "Group")!["count"]!);
        Assert.Superset(new HashSet<string> { "Created", "Updated", "Deleted" }, stats["eventTypes"]!.AsArray().Select(t => (string)t!).ToHashSet());
        Assert.True((DateTime)stats["firstAt"]! <= (DateTime)stats["lastAt"]!);
    }

    [Fact]
    public async Task Replay_routes_give_an_aggregates_events_in_sequence_and_its_last_sequence()
    {
        var client = await ClientAsync();
        var group = await GroupWithHistoryAsync(client, "مجموعة الإعادة", delete: false);

        // Unlike browse, replay lists an aggregate's events in ascending sequence.
        var replay = await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/replay/Group/{group}"));
        Assert.Equal(new[] { ("Created", 1L), ("Updated", 2L) }, replay["events"]!.AsArray().Select(e => ((string)e!["eventType"]!, (long)e["sequence"]!)));
        // Both events fit in one batch, so hasMore is false and lastSequence is the last one
        // returned, 2.
        Assert.Equal((false, 2L), ((bool)replay["hasMore"]!, (long)replay["lastSequence"]!));

        // Starting after sequence 0 with a batch of one returns only Created; hasMore turns true
        // and lastSequence is 1.
        var batch = await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/replay/Group/{group}?afterSequence=0&batchSize=1"));
        Assert.Equal((1, true, 1L), (batch["events"]!.AsArray().Count, (bool)batch["hasMore"]!, (long)batch["lastSequence"]!));
        Assert.Equal(2, (await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/replay/Group/{group}/all")))["events"]!.AsArray().Count);
        // Without an id, replay covers every group, so this group's events must appear among them.
        Assert.Contains((await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/replay/Group")))["events"]!.AsArray(), e => (string)e!["aggregateId"]! == group);

        Assert.Equal(2L, (long)(await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/sequence/Group/{group}")))["lastSequence"]!);
        // Across all groups the last sequence is at least this group's 2; other groups may have
        // reached higher.
        Assert.True((long)(await ApiFactory.ReadAsync(await client.GetAsync($"{Outbox}/sequence/Group")))["lastSequence"]! >= 2L);
    }

    [Fact]
    public async Task Retry_puts_a_failed_outbox_message_back_in_the_queue()
    {
        var client = await ClientAsync();
        // Posting a bank writes an outbox message on the topic "default.bank.created", which stays
        // pending because the publisher is off.
        await Books.OkAsync(client.PostAsJsonAsync("api/Bank", new { Name = "مصرف الصحارى" }));
        using var scope = api.Services.CreateScope();
        var outbox = scope.ServiceProvider.GetRequiredService<IOutboxMessageRepository>();
        var message = (await outbox.GetPendingAsync()).Single(m => m.TopicName == "default.bank.created");
        await outbox.MarkAsFailedAsync(message.Id, "broker unreachable");

        // The request sends the real message id plus a random one that matches nothing. So 2 ids
        // are requested and only 1 is reset.
        var retried = await ApiFactory.ReadAsync(await client.PostAsJsonAsync($"{Outbox}/retry", new { MessageIds = new[] { message.Id, Guid.NewGuid() } }));

        Assert.Equal((1, 2), ((int)retried["resetCount"]!, (int)retried["requestedCount"]!));
        // A fresh scope reads the queue as it stands after the retry.
        using var after = api.Services.CreateScope();
        Assert.Contains(await after.ServiceProvider.GetRequiredService<IOutboxMessageRepository>().GetPendingAsync(), m => m.Id == message.Id);
        // An empty id list is refused with 400 rather than answered with zero counts.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"{Outbox}/retry", new { MessageIds = Array.Empty<Guid>() })).StatusCode);
    }
}
