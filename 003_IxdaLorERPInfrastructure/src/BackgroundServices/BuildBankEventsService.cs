/*
 * Runs a one-off job at host startup that builds events for banks that already exist. The job runs
 * only when BuildEvents:IsBuildEventsForExistingBanks is true. The service creates a DI scope,
 * sends BuildBankEventsModel through MediatR and logs the bool result. Any exception is logged
 * without failing startup.
 */
using System;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.BuildEvents;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices
{
    public class BuildBankEventsService : IHostedService
    {
        /// <summary>
        /// This holds the root provider, and a new scope is created from it on each start.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly IConfiguration _configuration;
        private readonly ILogger<BuildBankEventsService> _logger;

        public BuildBankEventsService(
            IServiceProvider serviceProvider,
            IConfiguration configuration,
            ILogger<BuildBankEventsService> logger)
        {
            _serviceProvider = serviceProvider;
            _configuration = configuration;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // An absent setting yields false, which skips the build and logs that it is disabled.
            var isEnabled = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingBanks", false);

            if (!isEnabled)
            {
                _logger.LogInformation("BuildBankEventsService معطّل - IsBuildEventsForExistingBanks = false");
                return;
            }

            _logger.LogInformation("بدء بناء أحداث البنوك الموجودة...");

            try
            {
                // The scope gives scoped services behind the mediator a lifetime that ends when
                // StartAsync returns.
                using var scope = _serviceProvider.CreateScope();
                var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();

                var command = new BuildBankEventsModel();
                // Because the call is awaited, host startup is held until the bank build
                // completes.
                var result = await mediator.Send(command, cancellationToken);

                // True is logged as success. False means the build completed with problems, and a
                // warning is logged instead.
                if (result)
                {
                    _logger.LogInformation("اكتمل بناء أحداث البنوك بنجاح");
                }
                else
                {
                    _logger.LogWarning("بناء أحداث البنوك انتهى مع مشاكل");
                }
            }
            catch (System.Exception ex)
            {
                // The error is swallowed after logging, so a bank build failure does not abort
                // startup.
                _logger.LogError(ex, "خطأ أثناء بناء أحداث البنوك");
            }
        }

        /// <summary>
        /// StopAsync has nothing to do, because the job completes inside StartAsync.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
