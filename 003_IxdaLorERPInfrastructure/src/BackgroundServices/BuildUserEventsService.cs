/*
 * During host startup, sends one BuildUserEventsModel request through MediatR if
 * BuildEvents:IsBuildEventsForExistingUsers is true. The request runs inside its own DI scope, its
 * boolean reply picks an information or warning log, and a thrown exception is logged so startup
 * goes on.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.User.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// خدمة ببناء أحداث المستخدمين الموجودين.
/// </summary>
public class BuildUserEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildUserEventsService> _logger;

	public BuildUserEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildUserEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// Absent configuration gives false, making the rebuild opt-in.
		var buildEventsForExistingUsers = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingUsers", false);
		if (!buildEventsForExistingUsers)
		{
			_logger.LogInformation("BuildUserEventsService معطّل — IsBuildEventsForExistingUsers = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث المستخدمين الموجودين...");

		try
		{
			// Handler dependencies resolved here are scoped to this run and disposed when the
			// using block ends, instead of living as long as this service.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildUserEventsModel();

				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث المستخدمين بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث المستخدمين انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث المستخدمين");
		}
	}

	/// <summary>
	/// Nothing is left running after StartAsync, so stopping completes immediately.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
