/*
 * Sends account and general emails either at once or through an in-memory queue that a hosted loop
 * drains. When EnableEmailQueue is on, EnqueueEmailAsync only adds the request to the shared
 * ConcurrentQueue. When it is off, EnqueueEmailAsync resolves IEmailService in a fresh scope and
 * sends immediately. ExecuteAsync wakes every QueueProcessingIntervalSeconds, handles the requests
 * present at the start of each pass, and re-queues failures until RetryCount reaches
 * RetryAttempts. Queued requests exist only in this object's memory, so any not yet sent are lost
 * if the process stops.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Infrastructure.Services;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices
{
    public class EmailBackgroundService : BackgroundService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<EmailBackgroundService> _logger;
        private readonly EmailSettings _settings;

        /// <summary>
        /// Shared between callers of EnqueueEmailAsync and the ExecuteAsync loop; the concurrent
        /// type lets both add and remove items without extra locking.
        /// </summary>
        private readonly ConcurrentQueue<EmailRequest> _queue = new();
        /// <summary>
        /// A binary semaphore taken for each drain pass in ExecuteAsync and released before the
        /// interval delay, so the wait itself does not hold it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1, 1);

        public EmailBackgroundService(
            IServiceProvider serviceProvider,
            IOptions<EmailSettings> options,
            ILogger<EmailBackgroundService> logger)
        {
            _serviceProvider = serviceProvider;
            _settings = options.Value;
            _logger = logger;
        }

        /// <summary>
        /// With the queue on, the returned bool only means the request was accepted, and a later
        /// send failure shows up only in the log. With it off, the bool is the real result from
        /// IEmailService.
        /// </summary>
        public async Task<bool> EnqueueEmailAsync(EmailRequest request)
        {
            if (_settings.EnableEmailQueue)
            {
                // Add to queue for background processing
                _queue.Enqueue(request);
                return true; // Always return true for queued emails
            }
            else
            {
                // Send immediately if queue is disabled
                using var scope = _serviceProvider.CreateScope();
                // A new scope per call lets this long-lived service use IEmailService even if that
                // is registered as scoped; the scope and what it resolved are disposed when the
                // method returns.
                var emailService = scope.ServiceProvider.GetRequiredService<IEmailService>();

                // Confirmation and PasswordReset use Link, passing an empty string when it is
                // null. Every other type goes to SendEmailAsync with Subject and Body, which are
                // asserted non-null rather than checked.
                return request.Type switch
                {
                    EmailType.Confirmation => await emailService.SendEmailConfirmationAsync(request.To, request.Link ?? ""),
                    EmailType.PasswordReset => await emailService.SendPasswordResetAsync(request.To, request.Link ?? ""),
                    _ => await emailService.SendEmailAsync(request.To, request.Subject!, request.Body!)
                };
            }
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("EmailBackgroundService started");

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await _semaphore.WaitAsync(stoppingToken);
                    try
                    {
                        // Process emails from queue
                        var pending = _queue.Count;
                        // The count is taken first so a pass handles only what was queued when it
                        // began. With 3 items, pending reads 3, 2, 1 and the loop stops, so
                        // retries re-queued during the pass, or emails added meanwhile, wait for
                        // the next cycle instead of looping within this one.
                        while (pending-- > 0 && _queue.TryDequeue(out var request))
                        {
                            try
                            {
                                using var scope = _serviceProvider.CreateScope();
                                var emailService = scope.ServiceProvider.GetRequiredService<IEmailService>();

                                var success = request.Type switch
                                {
                                    EmailType.Confirmation => await emailService.SendEmailConfirmationAsync(request.To, request.Link ?? ""),
                                    EmailType.PasswordReset => await emailService.SendPasswordResetAsync(request.To, request.Link ?? ""),
                                    _ => await emailService.SendEmailAsync(request.To, request.Subject!, request.Body!)
                                };

                                // A false result and a thrown exception follow the same rule. With
                                // RetryAttempts = 3, a request is tried once plus up to three
                                // retries; after the fourth failure RetryCount is 3, which is not
                                // below 3, so it is logged and dropped.
                                if (!success)
                                {
                                    // Retry logic
                                    if (request.RetryCount < _settings.RetryAttempts)
                                    {
                                        request.RetryCount++;
                                        _queue.Enqueue(request); // Re-queue for retry
                                    }
                                    else
                                    {
                                        _logger.LogError("Email failed permanently for {To} after {RetryCount} retries",
                                            request.To, request.RetryCount);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(ex, "Error processing email for {To}", request.To);

                                // Retry on error
                                if (request.RetryCount < _settings.RetryAttempts)
                                {
                                    request.RetryCount++;
                                    _queue.Enqueue(request);
                                }
                                else
                                {
                                    _logger.LogError("Email failed permanently for {To} after {RetryCount} retries",
                                        request.To, request.RetryCount);
                                }
                            }
                        }
                    }
                    finally
                    {
                        _semaphore.Release();
                    }

                    // Wait before next processing cycle
                    await Task.Delay(_settings.QueueProcessingIntervalSeconds * 1000, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in EmailBackgroundService");
                    // Any other error backs off a fixed five seconds instead of the configured
                    // interval before the next pass.
                    await Task.Delay(5000, stoppingToken); // Wait 5 seconds on error
                }
            }

            _logger.LogInformation("EmailBackgroundService stopped");
        }

        /// <summary>
        /// Reads the live queue length and echoes the configured values; the count is only a
        /// snapshot and can change as soon as it is returned.
        /// </summary>
        public QueueStatistics GetQueueStatistics()
        {
            return new QueueStatistics
            {
                QueueSize = _queue.Count,
                IsQueueEnabled = _settings.EnableEmailQueue,
                ProcessingIntervalSeconds = _settings.QueueProcessingIntervalSeconds,
                RateLimitPerMinute = _settings.EmailRateLimit,
                MaxRetryAttempts = _settings.RetryAttempts
            };
        }
    }
}
