/*
 * Moves stored domain events from the outbox table to the message broker in a polling loop. On
 * start it resets messages left in Processing past a five-minute threshold. Each cycle then reads
 * a batch of pending rows and a batch of failed rows eligible for retry, publishes each through
 * ProcessMessageAsync, and waits PollingIntervalSeconds. Each pass creates its own DI scope, so
 * the outbox repository, event store and publisher for one batch share it. A row is claimed with
 * an instance id before publishing and deleted after, and failures are recorded on the row so
 * later passes can pick it up again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Contracts.Messaging;
using IxdaLor.ERP.Core.Entities.Outbox;
using RabbitMqNs = RabbitMQ.Client;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices
{
    /// <summary>
    /// Configuration options for OutboxPublisher
    /// </summary>
    public class OutboxPublisherOptions
    {
        /// <summary>
        /// Enable or disable the outbox publisher
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// How often to poll for pending messages (in seconds)
        /// </summary>
        public int PollingIntervalSeconds { get; set; } = 10;

        /// <summary>
        /// Maximum number of messages to process per batch
        /// </summary>
        public int BatchSize { get; set; } = 100;

        /// <summary>
        /// Maximum retry attempts before giving up
        /// </summary>
        public int MaxRetryCount { get; set; } = 5;

        /// <summary>
        /// Topic names
        /// </summary>
        public string SupplierCreatedTopic { get; set; } = "supplier.created";
        public string SupplierUpdatedTopic { get; set; } = "supplier.updated";
        public string SupplierDeletedTopic { get; set; } = "supplier.deleted";
    }

    /// <summary>
    /// Background service that polls the Outbox table and publishes events to the message broker.
    /// Implements the Outbox Pattern for reliable event publishing.
    /// </summary>
    public class OutboxPublisherService : BackgroundService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<OutboxPublisherService> _logger;
        private readonly OutboxPublisherOptions _options;

        public OutboxPublisherService(
            IServiceProvider serviceProvider,
            ILogger<OutboxPublisherService> logger,
            IOptions<OutboxPublisherOptions> options)
        {
            _serviceProvider = serviceProvider;
            _logger = logger;
            _options = options.Value;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("OutboxPublisher Service started");

            // Reset any messages stuck in "Processing" status from previous crashes
            await ResetStuckMessagesAsync();

            // Within a cycle, pending rows are handled before failed ones, so new events go out
            // ahead of retries. Each batch is requested with BatchSize, so the default of 100
            // allows up to 200 messages per cycle.
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await ProcessPendingMessagesAsync(stoppingToken);
                    await ProcessFailedMessagesAsync(stoppingToken);

                    // Wait before next polling cycle
                    await Task.Delay(
                        TimeSpan.FromSeconds(_options.PollingIntervalSeconds),
                        stoppingToken);
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    // Only cancellation of the host's token ends the loop; an
                    // OperationCanceledException from anything else falls to the general handler
                    // below and is logged like any other error.
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in OutboxPublisher service");
                    // Backs off a fixed five seconds after an unexpected error, rather than the
                    // configured interval, then starts a new cycle.
                    await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);
                }
            }

            _logger.LogInformation("OutboxPublisher Service stopped");
        }

        private async Task ProcessPendingMessagesAsync(CancellationToken cancellationToken)
        {
            // The scope lives for the whole batch and is disposed at the end, so every message in
            // the batch uses the same scoped services.
            using var scope = _serviceProvider.CreateScope();
            var outboxRepository = scope.ServiceProvider.GetRequiredService<IOutboxMessageRepository>();
            var eventStore = scope.ServiceProvider.GetRequiredService<IEventStoreRepository>();
            var publisher = scope.ServiceProvider.GetRequiredService<IMessageBrokerPublisher>();

            var pendingMessages = await outboxRepository.GetPendingAsync(_options.BatchSize);

            foreach (var message in pendingMessages)
            {
                // Cancellation is checked only between messages; ProcessMessageAsync takes no
                // token, so a message already started runs to completion.
                if (cancellationToken.IsCancellationRequested)
                    break;

                await ProcessMessageAsync(message, outboxRepository, eventStore, publisher);
            }
        }

        private async Task ProcessFailedMessagesAsync(CancellationToken cancellationToken)
        {
            using var scope = _serviceProvider.CreateScope();
            var outboxRepository = scope.ServiceProvider.GetRequiredService<IOutboxMessageRepository>();
            var eventStore = scope.ServiceProvider.GetRequiredService<IEventStoreRepository>();
            var publisher = scope.ServiceProvider.GetRequiredService<IMessageBrokerPublisher>();

            var failedMessages = await outboxRepository.GetFailedForRetryAsync(
                _options.MaxRetryCount,
                _options.BatchSize);

            foreach (var message in failedMessages)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;

                // The logged attempt number is the stored RetryCount plus one, so a row that has
                // failed twice is logged as attempt 3. Which rows qualify is left to the
                // repository, given MaxRetryCount.
                _logger.LogInformation("Retrying outbox message {MessageId}, attempt {RetryCount}",
                    message.Id, message.RetryCount + 1);

                await ProcessMessageAsync(message, outboxRepository, eventStore, publisher);
            }
        }

        private async Task ProcessMessageAsync(
            OutboxMessage message,
            IOutboxMessageRepository outboxRepository,
            IEventStoreRepository eventStore,
            IMessageBrokerPublisher publisher)
        {
            // A fresh id per message: the machine name, a dash and a 32-character hex GUID, cut to
            // the first 20 characters. For a machine named APP01 that keeps the 6-character prefix
            // and 14 hex digits. The GUID makes the string at least 20 long, so the slice cannot
            // throw.
            var instanceId = $"{Environment.MachineName}-{Guid.NewGuid():N}"[..20];

            try
            {
                // Get the stored event
                var storedEvent = await eventStore.GetByIdAsync(message.EventId);
                // A missing event means there is nothing to publish, so the outbox row is removed
                // rather than retried.
                if (storedEvent == null)
                {
                    _logger.LogWarning(
                        "Event {EventId} not found in EventStore, removing outbox message",
                        message.EventId);
                    await outboxRepository.MarkAsProcessedAndDeleteAsync(message.Id);
                    return;
                }

                // The steps below must stay in order: claim the row with the instance id, publish
                // the payload, then delete the row. If the claim hits a concurrency conflict, the
                // DbUpdateConcurrencyException handler skips the message. If the delete fails
                // after a successful publish, the row is marked failed instead of removed, and a
                // later retry may publish the same event again.
                _logger.LogInformation(
                    "Processing outbox message {MessageId} for {AggregateType}/{AggregateId}, event {EventType}, sequence {Sequence}",
                    message.Id, storedEvent.AggregateType, storedEvent.AggregateId, storedEvent.EventType, storedEvent.SequenceNumber);

                // Mark as processing (with optimistic concurrency)
                await outboxRepository.MarkAsProcessingAsync(message.Id, instanceId);

                // Publish to the message broker
                await publisher.PublishAsync<string>(message.TopicName, storedEvent.Payload);

                // Mark as processed and delete
                await outboxRepository.MarkAsProcessedAndDeleteAsync(message.Id);

                _logger.LogInformation(
                    "Successfully published event {EventId} to {Topic}",
                    message.EventId, message.TopicName);
            }
            catch (DbUpdateConcurrencyException)
            {
                // Another instance is processing this message - skip
                _logger.LogInformation(
                    "Outbox message {MessageId} is being processed by another instance, skipping",
                    message.Id);
            }
            catch (Exception ex) when (IsTransientException(ex))
            {
                _logger.LogWarning(ex,
                    "Transient error publishing outbox message {MessageId}, will retry: {Error}",
                    message.Id, ex.Message);

                // A concurrency conflict while recording the failure means another instance
                // changed the row, so it is ignored and the message is left to that instance.
                try
                {
                    await outboxRepository.MarkAsFailedAsync(message.Id, ex.Message);
                    WarnIfRetriesExhausted(message, ex.Message);
                }
                catch (DbUpdateConcurrencyException) { }
            }
            catch (Exception ex)
            {
                // Non-transient errors are logged at error level and stored with a [PERMANENT]
                // prefix, so the row shows the kind of failure; WarnIfRetriesExhausted gets the
                // text without the prefix.
                _logger.LogError(ex,
                    "Permanent error processing outbox message {MessageId}: {Error}",
                    message.Id, ex.Message);

                try
                {
                    // Mark as failed so it doesn't block other messages forever
                    // The message will be retried via GetFailedForRetryAsync
                    await outboxRepository.MarkAsFailedAsync(message.Id, $"[PERMANENT] {ex.Message}");
                    WarnIfRetriesExhausted(message, ex.Message);
                }
                catch (DbUpdateConcurrencyException) { }
            }
        }

        private void WarnIfRetriesExhausted(OutboxMessage message, string error)
        {
            // Compares the message's RetryCount with MaxRetryCount: with the default of 5, a count
            // of 5 or more logs the error, while 4 logs nothing.
            if (message.RetryCount >= _options.MaxRetryCount)
            {
                _logger.LogError(
                    "Outbox message {MessageId} for topic {Topic} exhausted {MaxRetry} retries and will never be published: {Error}",
                    message.Id, message.TopicName, _options.MaxRetryCount, error);
            }
        }

        /// <summary>
        /// Returns true for exceptions that indicate a temporary infrastructure problem (broker down,
        /// connection lost, timeout) where retrying is safe and expected to succeed later.
        /// All other exceptions are treated as permanent failures so they are clearly visible in logs
        /// and do not silently exhaust the retry budget indistinguishably from transient errors.
        /// </summary>
        private static bool IsTransientException(Exception ex) =>
            ex is System.Net.Sockets.SocketException
            || ex is RabbitMqNs.Exceptions.BrokerUnreachableException
            || ex is RabbitMqNs.Exceptions.AlreadyClosedException
            || ex is TimeoutException
            || ex is IOException
            || ex is RabbitMqNs.Exceptions.OperationInterruptedException oie
                && oie.ShutdownReason?.ReplyCode >= 500;

        private async Task ResetStuckMessagesAsync()
        {
            try
            {
                // Runs once, before the polling loop, with no cancellation token. Rows the
                // repository reports as stuck in Processing past five minutes are reset with
                // ResetForRetry and saved through the ERPDbContext from the same scope. The save
                // persists them only if the repository returned entities tracked by that context.
                using var scope = _serviceProvider.CreateScope();
                var outboxRepository = scope.ServiceProvider.GetRequiredService<IOutboxMessageRepository>();
                var context = scope.ServiceProvider.GetRequiredService<ERPDbContext>();

                var stuckMessages = await outboxRepository.GetStuckInProcessingAsync(TimeSpan.FromMinutes(5));

                if (stuckMessages.Any())
                {
                    _logger.LogWarning(
                        "Found {Count} stuck messages, resetting to Pending",
                        stuckMessages.Count);

                    foreach (var message in stuckMessages)
                    {
                        message.ResetForRetry();
                    }

                    await context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and swallowed so the service still enters the polling
                // loop; the reset is not attempted again while the service runs.
                _logger.LogError(ex, "Error resetting stuck messages");
            }
        }
    }
}
