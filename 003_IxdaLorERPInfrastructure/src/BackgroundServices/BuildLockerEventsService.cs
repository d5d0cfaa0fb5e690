/*
 * Sends a single BuildLockerEventsModel request through MediatR while the host starts, if the
 * BuildEvents:IsBuildEventsForExistingLockers setting is true. The boolean reply selects an
 * information or a warning log entry, and exceptions end in an error log so host startup
 * continues.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.Locker.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

public class BuildLockerEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildLockerEventsService> _logger;

	public BuildLockerEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildLockerEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		var buildEventsForExistingLockers = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingLockers", false);
		if (!buildEventsForExistingLockers)
		{
			_logger.LogInformation("BuildLockerEventsService معطّل - IsBuildEventsForExistingLockers = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث الخزنات الموجودة...");

		try
		{
			// Resolving from a scope created here keeps IMediator and the handler's dependencies
			// from living as long as this service; the scope is disposed after the request.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildLockerEventsModel();

				// The host awaits StartAsync, so startup waits here until the handler returns.
				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث الخزنات بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث الخزنات انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث الخزنات");
		}
	}

	/// <summary>
	/// Nothing runs after StartAsync returns, so there is no work to stop.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
