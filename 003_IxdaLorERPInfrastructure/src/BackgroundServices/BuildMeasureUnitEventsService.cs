/*
 * When BuildEvents:IsBuildEventsForExistingMeasureUnits is true, sends one
 * BuildMeasureUnitEventsModel request through MediatR as the host starts. The boolean reply
 * decides between an information log and a warning, and any exception is logged so startup is not
 * aborted.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

public class BuildMeasureUnitEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildMeasureUnitEventsService> _logger;

	public BuildMeasureUnitEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildMeasureUnitEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// A missing key counts as false, leaving the service idle by default.
		var buildEventsForExisting = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingMeasureUnits", false);
		if (!buildEventsForExisting)
		{
			_logger.LogInformation("BuildMeasureUnitEventsService معطّل - IsBuildEventsForExistingMeasureUnits = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث وحدات القياس الموجودة...");

		try
		{
			// A fresh scope per run gives the handler its scoped services and disposes them after
			// the request.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildMeasureUnitEventsModel();

				var result = await mediator.Send(buildEventsModel, cancellationToken);

				// A false reply is logged as a warning rather than an error, and no exception is
				// raised for it.
				if (result)
				{
					_logger.LogInformation("اكتمل بناء أحداث وحدات القياس بنجاح");
				}
				else
				{
					_logger.LogWarning("بناء أحداث وحدات القياس انتهى مع مشاكل");
				}
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث وحدات القياس");
		}
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
