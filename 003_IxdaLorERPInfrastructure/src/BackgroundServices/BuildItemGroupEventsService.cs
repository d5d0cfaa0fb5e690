/*
 * Runs a one-time rebuild request for item groups at host startup, gated by a configuration flag.
 * StartAsync checks the flag, opens a DI scope, sends a BuildItemGroupEventsModel through MediatR
 * and logs success or a warning from the boolean reply; any exception is logged instead of
 * rethrown.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

public class BuildItemGroupEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildItemGroupEventsService> _logger;

	public BuildItemGroupEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildItemGroupEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// An absent key reads as false, so the request is sent only when the setting is explicitly
		// true.
		var buildEventsForExistingItemGroups = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingItemGroups", false);
		if (!buildEventsForExistingItemGroups)
		{
			_logger.LogInformation("BuildItemGroupEventsService معطّل - IsBuildEventsForExistingItemGroups = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث مجموعات الأصناف الموجودة...");

		try
		{
			// The service itself lives for the whole host, so IMediator and its dependencies come
			// from a scope that is disposed once the request completes.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildItemGroupEventsModel();

				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث مجموعات الأصناف بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث مجموعات الأصناف انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث مجموعات الأصناف");
		}
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
