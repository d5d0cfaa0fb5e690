/*
 * Integration tests that check events stored by the Api leave the database outbox and reach a
 * RabbitMQ broker on localhost. OutboxApiFactory gives the fixture a random tenant, so exchange
 * names such as "{tenant}.bank" are new on each run, and it shortens the polling interval and
 * retry limit so the tests finish in seconds. Each test signs in and switches event sourcing on
 * through the settings route. It then declares its own broker objects and creates a record through
 * the Api. Finally it polls the broker and the OutboxMessages table with EventuallyAsync until the
 * publisher has acted.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RabbitMQ.Client;
using IxdaLor.ERP.Core.Entities.Outbox;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api with its outbox publisher polling the outbox every second and giving a message up after two
/// failed publishes, under a tenant of its own, which names the exchanges it publishes to.
/// </summary>
public class OutboxApiFactory : ApiFactory
{
    /// <summary>
    /// Format N gives 32 hex digits with no hyphens, so the tenant is a "t" plus those 32
    /// characters.
    /// </summary>
    public readonly string Tenant = $"t{Guid.NewGuid():N}";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The base runs first, so the three settings below replace any value it gave the same
        // keys.
        base.ConfigureWebHost(builder);
        builder.UseSetting("ApplicationSettings:TenantId", Tenant);
        builder.UseSetting("OutboxPublisher:PollingIntervalSeconds", "1");
        // With this limit the failing test expects RetryCount to stop at 2 and the message to end
        // as Failed.
        builder.UseSetting("OutboxPublisher:MaxRetryCount", "2");
    }
}

/// <summary>
/// The outbox publisher taking the jobs' events to the local RabbitMQ, with event sourcing switched on
/// through the settings.
/// </summary>
public class OutboxTests(OutboxApiFactory api) : IClassFixture<OutboxApiFactory>, IDisposable
{
    /// <summary>
    /// xUnit builds the class once per test, so each test opens its own connection. If no broker
    /// listens on localhost, construction throws and the test fails before it runs.
    /// </summary>
    private readonly IConnection _broker = new ConnectionFactory { HostName = "localhost" }.CreateConnection();

    private async Task<HttpClient> ClientAsync()
    {
        var client = await api.SignedInClientAsync();
        // This is done before any record is created, so the events the tests wait for are written
        // to the outbox.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "EventSourcing.Enabled", Value = "true", Scope = 0 }));
        return client;
    }

    private async Task<List<OutboxMessage>> OutboxAsync(string topic)
    {
        // A new scope on each call gives a fresh DbContext, so every poll reads the rows as they
        // are now; the scope and context are disposed on return.
        using var scope = api.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<ERPDbContext>().OutboxMessages.AsNoTracking()
            .Where(m => m.TopicName == topic).ToListAsync();
    }

    /// <summary>
    /// Reads once, then up to 100 more times 100 ms apart while done is false, so it waits about
    /// ten seconds at most. It returns the last value whether or not done held, and callers assert
    /// on that value.
    /// </summary>
    internal static async Task<T> EventuallyAsync<T>(Func<Task<T>> read, Func<T, bool> done)
    {
        var value = await read();
        for (var i = 0; i < 100 && !done(value); i++)
        {
            await Task.Delay(100);
            value = await read();
        }
        return value;
    }

    [Fact]
    public async Task Stored_event_is_published_to_its_exchange_and_its_outbox_message_removed()
    {
        var client = await ClientAsync();
        using var channel = _broker.CreateModel();
        // Declared before the bank is created, so the queue can be bound before the event is
        // published.
        channel.ExchangeDeclare($"{api.Tenant}.bank", ExchangeType.Topic, durable: true);
        // The parameterless declare makes a server-named, exclusive, auto-deleted queue; binding
        // it with "#" lets it receive every routing key on the exchange.
        var queue = channel.QueueDeclare().QueueName;
        channel.QueueBind(queue, $"{api.Tenant}.bank", "#");

        var bank = (string)(await client.PostOkAsync("api/Bank", new { Name = "مصرف الجمهورية" }))["id"]!;

        // BasicGet returns null while the queue is empty, so this polls until a message arrives;
        // autoAck removes it from the queue.
        var message = await EventuallyAsync(() => Task.FromResult(channel.BasicGet(queue, autoAck: true)), m => m is not null);
        Assert.Equal("created", message.RoutingKey);
        var data = JsonNode.Parse(Encoding.UTF8.GetString(message.Body.Span))!["data"]!;
        Assert.Equal((bank, "مصرف الجمهورية"), ((string)data["id"]!, (string)data["name"]!));
        // The outbox topic is the exchange name plus the routing key. The test waits until the row
        // is gone, which happens only after a publish has succeeded.
        Assert.Empty(await EventuallyAsync(() => OutboxAsync($"{api.Tenant}.bank.created"), m => m.Count == 0));
    }

    [Fact]
    public async Task Failed_publish_is_retried_up_to_the_limit_then_left_failed()
    {
        var client = await ClientAsync();
        using var channel = _broker.CreateModel();
        // A fanout exchange under the name the publisher declares as a topic one: the broker refuses each publish.
        channel.ExchangeDeclare($"{api.Tenant}.group", ExchangeType.Fanout);
        // The finally block removes the fanout exchange even when an assertion fails.
        try
        {
            await client.PostOkAsync("api/Group", new { Name = "مجموعة الرسائل", PermissionNames = new[] { "ViewUser" } });

            var topic = $"{api.Tenant}.group.created";
            // This waits until the only message for the topic has been tried twice, the limit set
            // in the factory.
            await EventuallyAsync(() => OutboxAsync(topic), m => m.SingleOrDefault()?.RetryCount == 2);
            // This covers three more one-second polls, in which a third attempt would show up as
            // RetryCount 3.
            await Task.Delay(3000);
            var failed = (await OutboxAsync(topic)).Single();
            Assert.Equal((OutboxStatus.Failed, 2), (failed.Status, failed.RetryCount));
            // PRECONDITION_FAILED is the AMQP reply to redeclaring an exchange with another type;
            // the publisher keeps it in ErrorMessage.
            Assert.Contains("PRECONDITION_FAILED", failed.ErrorMessage);
        }
        finally
        {
            channel.ExchangeDelete($"{api.Tenant}.group");
        }
    }

    /// <summary>
    /// Only the bank exchange is deleted here, since the first test declared it durable; the group
    /// test removes its own exchange.
    /// </summary>
    public void Dispose()
    {
        using (var channel = _broker.CreateModel())
            channel.ExchangeDelete($"{api.Tenant}.bank");
        _broker.Dispose();
    }
}
