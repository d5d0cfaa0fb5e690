/*
 * Runs a one-off job at host startup that builds events for inventories that already exist. The
 * job runs only when BuildEvents:IsBuildEventsForExistingInventories is true. The service resolves
 * IMediator from a new DI scope, sends BuildInventoryEventsModel and logs the boolean result. Any
 * exception is logged and not rethrown.
 */
using System;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.BuildEvents;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices
{
    public class BuildInventoryEventsService : IHostedService
    {
        /// <summary>
        /// The root provider is kept so that a fresh scope can be created per run.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly IConfiguration _configuration;
        private readonly ILogger<BuildInventoryEventsService> _logger;

        public BuildInventoryEventsService(
            IServiceProvider serviceProvider,
            IConfiguration configuration,
            ILogger<BuildInventoryEventsService> logger)
        {
            _serviceProvider = serviceProvider;
            _configuration = configuration;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // The setting defaults to false, so the inventory build is opt-in.
            var isEnabled = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingInventories", false);

            if (!isEnabled)
            {
                _logger.LogInformation("BuildInventoryEventsService معطّل - IsBuildEventsForExistingInventories = false");
                return;
            }

            _logger.LogInformation("بدء بناء أحداث المخازن الموجودة...");

            try
            {
                // Disposing the scope at the end of the method releases the services created for
                // this run.
                using var scope = _serviceProvider.CreateScope();
                var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();

                var command = new BuildInventoryEventsModel();
                // The host awaits this call before it finishes starting, so a long inventory build
                // delays startup.
                var result = await mediator.Send(command, cancellationToken);

                if (result)
                {
                    _logger.LogInformation("اكتمل بناء أحداث المخازن بنجاح");
                }
                else
                {
                    // Logged when the handler returns false, meaning it completed with problems.
                    _logger.LogWarning("بناء أحداث المخازن انتهى مع مشاكل");
                }
            }
            catch (System.Exception ex)
            {
                // The error is only logged; startup proceeds even if the inventory build throws.
                _logger.LogError(ex, "خطأ أثناء بناء أحداث المخازن");
            }
        }

        /// <summary>
        /// StopAsync completes immediately, because the job ends within StartAsync.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
