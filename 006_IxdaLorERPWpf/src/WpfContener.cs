/*
 * Extension method that registers the WPF layer's services on an IServiceCollection: WPF
 * implementations of application contracts, the view models, and the Login and Dashboard windows.
 * AddWpfService returns the same collection, so registrations can be chained. StartWindow later
 * resolves Login, Dashboard, IAuthenticator and the login FormViewModel from the resulting
 * provider.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.View.Login;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.Login;
using IxdaLor.ERP.Wpf.ViewModel.Settings.AutoReorder;
using IxdaLor.ERP.Wpf.ViewModel.Settings.Printing;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Service;

namespace IxdaLor.ERP.Wpf
{
    public static class WpfContener
    {
        public static IServiceCollection AddWpfService(this IServiceCollection services)
        {
            // ── WPF implementations of application contracts ───────────────────────
            services.AddSingleton<IxdaLor.ERP.Application.Contracts.ICurrentUser, WpfCurrentUser>();
            services.AddScoped<ISalesBatchAllocationModeProvider, WpfBatchAllocationModeProvider>();
            services.AddSingleton<IxdaLor.ERP.Application.Contracts.ISessionStore, WpfSessionStore>();
            services.AddScoped<Connect>();
            // DesktopAuthenticator is registered once as a singleton under IDesktopAuthenticator.
            services.AddSingleton<IxdaLor.ERP.Wpf.Service.IDesktopAuthenticator, IxdaLor.ERP.Wpf.Service.DesktopAuthenticator>();
            // IAuthenticator is forwarded to the IDesktopAuthenticator registration, so both
            // interfaces resolve to the same DesktopAuthenticator instance instead of two separate
            // ones.
            services.AddSingleton<IxdaLor.ERP.Application.Service.IAuthenticator>(
                sp => sp.GetRequiredService<IxdaLor.ERP.Wpf.Service.IDesktopAuthenticator>());

            // Register View Models
            RegisterViewModels(services);

            // Register Views
            RegisterViews(services);

            return services;
        }

        private static void RegisterViewModels(IServiceCollection services)
        {
            // Several view models share a short name across namespaces, such as IndexViewModel and
            // FormViewModel, so each is registered by its full name to keep the registrations
            // distinct.
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.IndexViewModel>();
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item.BoxFormViewModel>();
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.Login.FormViewModel>();
            services.AddTransient<SecondFormViewModel>();
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice.FormViewModel>();
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.Settings.Printing.IndexViewModel>();
            services.AddTransient<IxdaLor.ERP.Wpf.ViewModel.Settings.AutoReorder.IndexViewModel>();
            // Transient, so every resolution creates a new instance; StartWindow does not resolve
            // this one and builds its TabPanelViewModel with new instead.
            services.AddTransient<TabPanelViewModel>();
        }

        private static void RegisterViews(IServiceCollection services)
        {
            // Windows are transient because a closed WPF window cannot be shown again, so each
            // resolution must yield a fresh instance.
            services.AddTransient<Login>();
            services.AddTransient<Dashboard>();
        }

    }
}
