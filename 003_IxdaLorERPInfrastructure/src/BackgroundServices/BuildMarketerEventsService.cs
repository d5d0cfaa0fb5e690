/*
 * Optionally sends one BuildMarketerEventsModel request through MediatR during host startup,
 * controlled by BuildEvents:IsBuildEventsForExistingMarketers, and logs when it starts, finishes
 * or throws.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// خدمة ببناء أحداث المسوّقين الموجودين.
/// </summary>
public class BuildMarketerEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildMarketerEventsService> _logger;

	public BuildMarketerEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildMarketerEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		var buildEventsForExistingMarketers = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingMarketers", false);
		if (!buildEventsForExistingMarketers)
		{
			_logger.LogInformation("BuildMarketerEventsService معطّل");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث المسوّقين الموجودين...");

		try
		{
			// IMediator is resolved from a scope created for this run, so scoped dependencies are
			// disposed when the block ends rather than held for the host's lifetime.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildMarketerEventsModel();

				// The host awaits StartAsync, so startup blocks until this request completes; its
				// return value is ignored and success is assumed unless it throws.
				await mediator.Send(buildEventsModel, cancellationToken);

				_logger.LogInformation("اكتمل بناء أحداث المسوّقين");
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث المسوّقين");
		}
	}

	/// <summary>
	/// The work finishes inside StartAsync, leaving nothing to stop on shutdown.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
