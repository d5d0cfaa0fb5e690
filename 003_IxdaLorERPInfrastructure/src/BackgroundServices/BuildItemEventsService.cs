/*
 * Runs a one-off job at host startup that builds events for items that already exist. The job runs
 * only when the BuildEvents:IsBuildEventsForExistingItems setting is true. The service opens a DI
 * scope, sends BuildItemEventsModel through MediatR and logs the result. Exceptions are caught so
 * that startup continues.
 */
using System;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Handlers.Item.Commands.BuildEvents;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices
{
    public class BuildItemEventsService : IHostedService
    {
        /// <summary>
        /// The root provider is stored so that scoped services are resolved inside a per-run scope.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly IConfiguration _configuration;
        private readonly ILogger<BuildItemEventsService> _logger;

        public BuildItemEventsService(
            IServiceProvider serviceProvider,
            IConfiguration configuration,
            ILogger<BuildItemEventsService> logger)
        {
            _serviceProvider = serviceProvider;
            _configuration = configuration;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // An absent key reads as false, which disables the item build.
            var isEnabled = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingItems", false);

            if (!isEnabled)
            {
                _logger.LogInformation("BuildItemEventsService معطّل - IsBuildEventsForExistingItems = false");
                return;
            }

            _logger.LogInformation("بدء بناء أحداث الأصناف الموجودة...");

            try
            {
                // The scope is disposed when StartAsync exits, together with everything resolved
                // from it.
                using var scope = _serviceProvider.CreateScope();
                var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();

                var command = new BuildItemEventsModel();
                // Because the call is awaited, application startup waits until the item build
                // finishes.
                var result = await mediator.Send(command, cancellationToken);

                // True logs success; false logs a warning that the build finished with problems.
                if (result)
                {
                    _logger.LogInformation("اكتمل بناء أحداث الأصناف بنجاح");
                }
                else
                {
                    _logger.LogWarning("بناء أحداث الأصناف انتهى مع مشاكل");
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged without rethrowing, so the host still starts.
                _logger.LogError(ex, "خطأ أثناء بناء أحداث الأصناف");
            }
        }

        /// <summary>
        /// There is nothing to stop, because all work happened in StartAsync.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
