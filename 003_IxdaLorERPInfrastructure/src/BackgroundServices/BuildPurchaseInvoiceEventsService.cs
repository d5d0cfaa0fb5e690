/*
 * If BuildEvents:IsBuildEventsForExistingPurchaseInvoices is true, sends a single
 * BuildPurchaseInvoiceEventsModel through MediatR during host startup, inside a dedicated DI
 * scope. A true reply logs information, false logs a warning, and any exception is logged without
 * stopping the host.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MediatR;
using IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.BuildEvents;

namespace IxdaLor.ERP.Infrastructure.BackgroundServices;

/// <summary>
/// خدمة ببناء أحداث فواتير المشتريات الموجودة.
/// </summary>
public class BuildPurchaseInvoiceEventsService : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IConfiguration _configuration;
	private readonly ILogger<BuildPurchaseInvoiceEventsService> _logger;

	public BuildPurchaseInvoiceEventsService(IServiceProvider serviceProvider, IConfiguration configuration, ILogger<BuildPurchaseInvoiceEventsService> logger)
	{
		_serviceProvider = serviceProvider;
		_configuration = configuration;
		_logger = logger;
	}

	public async Task StartAsync(CancellationToken cancellationToken)
	{
		// Missing configuration reads as false, so the service only logs that it is disabled and
		// returns.
		var buildEventsForExist = _configuration.GetValue<bool>("BuildEvents:IsBuildEventsForExistingPurchaseInvoices", false);
		if (!buildEventsForExist)
		{
			_logger.LogInformation("BuildPurchaseInvoiceEventsService معطّل — IsBuildEventsForExistingPurchaseInvoices = false");
			return;
		}

		_logger.LogInformation("بدء بناء أحداث فواتير المشتريات الموجودة...");

		try
		{
			// The scope is disposed after the request, releasing whatever scoped services the
			// handler used instead of keeping them for the host's lifetime.
			using (var scope = _serviceProvider.CreateScope())
			{
				var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
				var buildEventsModel = new BuildPurchaseInvoiceEventsModel();
				// StartAsync is awaited by the host, so the application does not finish starting
				// until this request returns.
				var result = await mediator.Send(buildEventsModel, cancellationToken);
				if (result) _logger.LogInformation("اكتمل بناء أحداث فواتير المشتريات بنجاح");
				else _logger.LogWarning("بناء أحداث فواتير المشتريات انتهى مع مشاكل");
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "خطأ أثناء بناء أحداث فواتير المشتريات");
		}
	}

	/// <summary>
	/// All work is done in StartAsync, so shutdown has nothing to wait for.
	/// </summary>
	public Task StopAsync(CancellationToken cancellationToken)
	{
		return Task.CompletedTask;
	}
}
