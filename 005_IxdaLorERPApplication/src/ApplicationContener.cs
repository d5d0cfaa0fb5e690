/*
 * Registers the application layer in a dependency-injection container: MediatR handlers found in
 * this assembly, wrapped by validation and database-exception pipeline behaviors, the
 * FluentValidation validators, and the business and service classes. Most registrations are
 * scoped, so each request scope gets its own instance, while the session store and password hasher
 * are singletons. The batch allocation strategy is picked per scope by a factory that asks the
 * mode provider. The same collection is returned so the call can be chained.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Behaviors;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Business.CompanyInfos;
using IxdaLor.ERP.Application.Business.Departments;
using IxdaLor.ERP.Application.Business.InventoryAdjustments;
using IxdaLor.ERP.Application.Business.ManufacturingProcesses;
using IxdaLor.ERP.Application.Business.PurchaseFirstProductos;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.Business.SalesInvoices;
using IxdaLor.ERP.Application.Business.Suppliers;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IBusiness.AccountingModels;
using IxdaLor.ERP.Application.IBusiness.BarcodeReader;
using IxdaLor.ERP.Application.IBusiness.CompanyInfo;
using IxdaLor.ERP.Application.IBusiness.InventoryAdjustment;
using IxdaLor.ERP.Application.IBusiness.Login;
using IxdaLor.ERP.Application.IBusiness.ManufacturingProcesses;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Helpers;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.PurchaseFirstProductos;
using System.Reflection;

namespace IxdaLor.ERP.Application;

public static class ApplicationContener
{
    public static IServiceCollection AddApplicationService(this IServiceCollection services)
    {
        services.AddMediatR(m =>
        {
            // Handlers are discovered only in the assembly holding this class, so handlers defined
            // elsewhere are not registered here.
            m.RegisterServicesFromAssemblies(Assembly.GetExecutingAssembly());

            // MediatR nests open behaviors in registration order, so ValidationBehavior wraps
            // DbExceptionBehavior and runs before it reaches the handler.
            m.AddOpenBehavior(typeof(ValidationBehavior<,>), ServiceLifetime.Transient);
            m.AddOpenBehavior(typeof(DbExceptionBehavior<,>), ServiceLifetime.Transient);
        });
        // Validators are scoped rather than singleton, so they can take scoped dependencies such
        // as the IUnitOfWork used by the voucher validators.
        services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly(), lifetime: ServiceLifetime.Scoped);

        // One NullSessionStore instance serves the whole application lifetime.
        services.AddSingleton<ISessionStore, NullSessionStore>();

        services.AddScoped<IDepartmentFilterService, DepartmentFilterService>();
        services.AddScoped<IDepartmentHierarchyValidator, DepartmentHierarchyValidator>();
        services.AddScoped<Contracts.Services.IDepartmentWriteGuard, Services.DepartmentWriteGuard>();
        services.AddScoped<IDateGuard, DateGuard>();
        services.AddScoped<IEventPublisher, EventPublisher>();

        // The two concrete auto strategies are registered as scoped TYPES
        // first (no IBatchAllocationStrategy service -> no mutual recursion)
        // and the mode-selecting IBatchAllocationStrategy is registered by
        // a factory that depends on the concrete types via implementation
        // -type resolution, never on the IBatchAllocationStrategy service.
        services.AddScoped<AutoFefoStrategy>();
        services.AddScoped<AutoFifoStrategy>();
        services.AddScoped<ISalesBatchAllocationModeProvider, DefaultBatchAllocationModeProvider>();
        // The mode is read each time a scope first resolves the strategy: AutoFefo yields
        // AutoFefoStrategy, and any other mode value falls through to AutoFifoStrategy.
        services.AddScoped<IBatchAllocationStrategy>(sp =>
            sp.GetRequiredService<ISalesBatchAllocationModeProvider>().GetMode()
                == Core.Models.Enums.SalesBatchAllocationMode.AutoFefo
                ? sp.GetRequiredService<AutoFefoStrategy>()
                : sp.GetRequiredService<AutoFifoStrategy>());
        services.AddScoped<IAutoReorderService, AutoReorderService>();

        // As a singleton the hasher lives for the whole application, so it should not take scoped
        // dependencies.
        services.AddSingleton<IPasswordHasherService, PasswordHasherService>();
        services.AddScoped<IPasswordResetService, PasswordResetService>();

        services.AddScoped<ILoginBusiness, LoginBusiness>();
        services.AddScoped<IInventoryAdjustmentBusiness, InventoryAdjustmentBusiness>();
        services.AddScoped<ICompanyInfoBusiness, CompanyInfoBusiness>();
        services.AddScoped<IManufacturingBusiness, ManufacturingBusiness>();
        services.AddScoped<ISalesInvoiceBusiness, SalesInvoiceBusiness>();
        services.AddScoped<IAccountTreeReportBusiness, AccountTreeReportBusiness>();

        // These are registered by concrete type only, so consumers must request the class itself,
        // not an interface.
        services.AddScoped<ItemBusiness>();
        services.AddScoped<UserBusiness>();
        services.AddScoped<SupplierBusiness>();
        services.AddScoped<GroupBusiness>();
        services.AddScoped<DepartmentBusiness>();
        services.AddScoped<PurchaseInvoiceBusiness>();
        services.AddScoped<IPurchaseFirstProductosBusiness, PurchaseFirstProductosBusiness>();
        services.AddScoped<IBarcodeReaderBusiness, BarcodeReaderBusiness>();

        services.AddScoped<TestDataGenerator>();

        return services;
    }
}
