/*
 * At host startup, sends one BuildMarketEventsModel request through MediatR when configuration
 * enables it, inside its own DI scope, and logs start, completion or the exception.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.Market.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// خدمة ببناء أحداث الأسواق الموجودة.
/// </summary>
public class BuildMarketEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildMarketEventsService> _logger;

	public BuildMarketEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildMarketEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// Defaults to false when the key is missing, so the rebuild stays off unless configured.
		var buildEventsForExistingMarkets = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingMarkets", false);
		if (!buildEventsForExistingMarkets)
		{
			_logger.LogInformation("BuildMarketEventsService معطّل");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث الأسواق...");
		try
		{
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildMarketEventsModel();
				// The reply is not inspected, so the completion message is logged whenever Send
				// returns without throwing.
				await mediator.Send(buildEventsModel, cancellationToken);
				_logger.LogInformation("اكتمل بناء أحداث الأسواق");
			}
		}
		catch (Exception ex)
		{
			// Swallowing the exception after logging it lets the host keep starting even if the
			// rebuild fails or is cancelled.
			_logger.LogError(ex, "خطأ أثناء بناء أحداث الأسواق");
		}
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
