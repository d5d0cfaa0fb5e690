/*
 * Sends a BuildOrigenNumberEventsModel request through MediatR once during host startup, but only
 * if BuildEvents:IsBuildEventsForExistingOrigenNumbers is true. The request runs in its own DI
 * scope, its boolean reply is logged as success or as a warning, and exceptions are logged rather
 * than propagated.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

public class BuildOrigenNumberEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildOrigenNumberEventsService> _logger;

	public BuildOrigenNumberEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildOrigenNumberEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		var buildEventsForExisting = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingOrigenNumbers", false);
		if (!buildEventsForExisting)
		{
			_logger.LogInformation("BuildOrigenNumberEventsService معطّل - IsBuildEventsForExistingOrigenNumbers = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث الأرقام الأصلية الموجودة...");

		try
		{
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildOrigenNumberEventsModel();

				// Because the host awaits StartAsync, startup waits for this call; the startup
				// token is passed on so the handler can observe host cancellation.
				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث الأرقام الأصلية بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث الأرقام الأصلية انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			// Catching every exception type means a failed rebuild does not stop the host from
			// starting.
			_logger.LogError(ex, "خطأ أثناء بناء أحداث الأرقام الأصلية");
		}
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
