/*
 * Sends one BuildSupplierEventsModel request through MediatR at host startup when
 * BuildEvents:IsBuildEventsForExistingSuppliers is true, using a scope created for that run. The
 * boolean result is logged at information or warning level, and exceptions are caught and logged.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// خدمة ببناء أحداث الموردين الموجودين.
/// </summary>
public class BuildSupplierEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildSupplierEventsService> _logger;

	public BuildSupplierEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildSupplierEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// The default of false keeps the request from being sent unless the setting is turned on.
		var buildEventsForExistingSuppliers = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingSuppliers", false);
		if (!buildEventsForExistingSuppliers)
		{
			_logger.LogInformation("BuildSupplierEventsService معطّل - IsBuildEventsForExistingSuppliers = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث الموردين الموجودين...");

		try
		{
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildSupplierEventsModel();

				// The startup cancellation token is forwarded; if the handler throws on
				// cancellation, the catch below logs it as an error and startup continues.
				var result = await mediator.Send(buildEventsModel, cancellationToken);

				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث الموردين بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث الموردين انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث الموردين");
		}
	}

	/// <summary>
	/// Returns at once, as no work outlives StartAsync.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
