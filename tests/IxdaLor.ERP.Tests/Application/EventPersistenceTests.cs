/*
 * Checks what a write stores besides its own rows when a DTO event is published through
 * EventPublisher or persisted directly. The UnitOfWork helper builds three proxies of the same
 * Store class. The unit-of-work proxy answers the event-sourcing flag and hands out the other two.
 * The event-store and user-log proxies collect whatever AddAsync receives in their Added lists,
 * which the asserts then read.
 */
using System.Reflection;
using System.Text.Json;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Dtos.Send.Banks.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.IRepositories.UserLogs;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;

namespace IxdaLor.ERP.Tests.Application;

/// <summary>
/// What a write stores beside its own rows: the event, its outbox message and the audit line.
/// </summary>
public class EventPersistenceTests
{
    /// <summary>
    /// Records AddAsync calls and answers the unit of work's flag and stores; any other member throws.
    /// </summary>
    public class Store : DispatchProxy
    {
        /// <summary>
        /// Each proxy is its own Store instance with its own list, so stored events and audit lines
        /// are asserted apart.
        /// </summary>
        public List<object> Added = [];
        public bool EventSourcing;
        public object? EventStore, UserLogs;

        /// <summary>
        /// Dispatches on the interface member's name, and property reads arrive as get_ methods.
        /// Any other member the code under test touches throws NotSupportedException, so a new
        /// dependency surfaces as a failing test rather than a silent default.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "AddAsync" => Record(args![0]!),
            "get_IsEventSourcingEnabled" => EventSourcing,
            "get_EventStore" => EventStore,
            "get_UserLogs" => UserLogs,
            _ => throw new NotSupportedException(method.Name)
        };

        /// <summary>
        /// Returns a completed task so awaiting callers continue at once.
        /// </summary>
        private Task Record(object entity) { Added.Add(entity); return Task.CompletedTask; }
    }

    private sealed class User : ICurrentUser
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string? TenantId => "acme";
        public string Name => "u";
        /// <summary>
        /// Shares the branch Guid, and the first test expects the stored event's DepartmentId to
        /// equal CurrentBranchId.
        /// </summary>
        public Guid? DepartmentId => CurrentBranchId;
        public Guid? CurrentBranchId { get; } = Guid.NewGuid();
        public bool IsAuthenticated => true;
        public bool IsMainDepartment => true;
        public bool HasPermission(EnumPermission permission) => true;
    }

    /// <summary>
    /// The casts go through object because DispatchProxy.Create returns the interface type while
    /// the instance is really a Store.
    /// </summary>
    private static (IUnitOfWork UnitOfWork, Store Events, Store Logs) UnitOfWork(bool eventSourcing)
    {
        var events = DispatchProxy.Create<IEventStoreRepository, Store>();
        var logs = DispatchProxy.Create<IUserLogRepository, Store>();
        var unitOfWork = DispatchProxy.Create<IUnitOfWork, Store>();
        // Fields are set on the unit-of-work proxy only; the event and log proxies need no
        // configuration beyond recording.
        var store = (Store)(object)unitOfWork;
        store.EventSourcing = eventSourcing;
        store.EventStore = events;
        store.UserLogs = logs;
        return (unitOfWork, (Store)(object)events, (Store)(object)logs);
    }

    [Fact]
    public async Task A_published_event_is_stored_with_its_outbox_message_and_audit_line()
    {
        var (unitOfWork, events, logs) = UnitOfWork(eventSourcing: true);
        var user = new User();
        var bankId = Guid.NewGuid();

        var dto = new BankCreatedDto { Id = bankId, Name = "Sahara" };
        await new EventPublisher(unitOfWork, user).PublishAsync(dto, bankId, 3);

        var stored = Assert.IsType<StoredEvent>(Assert.Single(events.Added));
        // The 3 passed to PublishAsync comes back as SequenceNumber 3L, and the aggregate and
        // event types come from the DTO kind.
        Assert.Equal(("Bank", "Created", 3L, bankId, user.CurrentBranchId), (stored.AggregateType, stored.EventType, stored.SequenceNumber, stored.AggregateId, stored.DepartmentId));
        // The topic is the tenant id followed by the lower-cased aggregate and event type, joined
        // by dots.
        Assert.Equal("acme.bank.created", stored.OutboxMessage!.TopicName);
        // The outbox message points back at its stored event by id.
        Assert.Equal(stored.Id, stored.OutboxMessage.EventId);
        using var payload = JsonDocument.Parse(stored.Payload);
        Assert.Equal(user.Id.ToString(), payload.RootElement.GetProperty("userId").GetString());
        Assert.Equal("Sahara", payload.RootElement.GetProperty("data").GetProperty("name").GetString());

        var log = Assert.IsType<UserLog>(Assert.Single(logs.Added));
        // The audit line links to the stored event and uses the bank id as its entity id.
        Assert.Equal((user.Id, LogProcessType.Add, (Guid?)stored.Id, (Guid?)bankId), (log.UserId, log.ProcessType, log.StoredEventId, log.EntityId));
        Assert.Equal(dto.BuildAuditDescription(), log.Description);
    }

    [Fact]
    public void Without_event_sourcing_no_outbox_message_is_written_and_backfills_name_the_system_user()
    {
        var (unitOfWork, events, _) = UnitOfWork(eventSourcing: false);

        new BankCreatedDto { Name = "Sahara" }.PersistAsync(Guid.NewGuid(), 1, new User(), unitOfWork).GetAwaiter().GetResult();
        var backfill = new BankCreatedDto().ToBackfillStoredEvent(Guid.NewGuid());

        // With the flag off, the event is still stored but carries no outbox message.
        Assert.Null(Assert.IsType<StoredEvent>(Assert.Single(events.Added)).OutboxMessage);
        // A backfill event starts at sequence 1 and names the BackfillConstants user and tenant in
        // its payload, not a signed-in user.
        Assert.Equal(1, backfill.SequenceNumber);
        using var payload = JsonDocument.Parse(backfill.Payload);
        Assert.Equal(BackfillConstants.UserId, payload.RootElement.GetProperty("userId").GetString());
        Assert.Equal(BackfillConstants.TenantId, payload.RootElement.GetProperty("tenantId").GetString());
    }
}
