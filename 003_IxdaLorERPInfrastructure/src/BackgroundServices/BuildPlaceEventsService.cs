/*
 * Gated by BuildEvents:IsBuildEventsForExistingPlaces, sends one BuildPlaceEventsModel request
 * through MediatR while the host starts and logs whether the boolean reply was true or false.
 * Errors are logged and swallowed, and StopAsync does nothing.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.Place.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// Has no background loop; its whole job happens inside StartAsync.
/// </summary>
public class BuildPlaceEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildPlaceEventsService> _logger;

	public BuildPlaceEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildPlaceEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// With no value configured the flag is false, so the request is skipped.
		var buildEventsForExisting = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingPlaces", false);
		if (!buildEventsForExisting)
		{
			_logger.LogInformation("BuildPlaceEventsService معطّل - IsBuildEventsForExistingPlaces = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث الأماكن الموجودة...");

		try
		{
			// IMediator is resolved from a scope so scoped services used by the handler are
			// released when the block exits.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildPlaceEventsModel();

				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث الأماكن بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث الأماكن انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث الأماكن");
		}
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
