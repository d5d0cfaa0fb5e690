using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Domains.Licensing;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Infrastructure.Licensing;
using IxdaLor.ERP.Infrastructure.Seeders;
using IxdaLor.ERP.Wpf;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Help;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Help;
using IxdaLor.ERP.Wpf.View.Licensing;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MediatR;
using Microsoft.Extensions;
using System.Linq;


namespace IxdaLor.ERP.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private IHost _host;
        private StartWindow _startWindow;
        // A second instance of the app is detected via this named mutex
        // (created in App.OnStartup) and refused before touching the database.
        // We hold the mutex for the app's lifetime via this field; the OS frees
        // it when the process exits.
        private Mutex _singleInstanceMutex;
        private const string SingleInstanceMutexName = "Local\\IxdaLor.ERP.SingleInstance";

        // Expose the service provider for DI access.
        public IServiceProvider ServiceProvider => _host.Services;
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Force the Core resource tables to Arabic and let enum display names
            // resolve through the WPF translation table.
            Messages.Culture = CultureInfo.GetCultureInfo("ar");
            Titles.Culture   = CultureInfo.GetCultureInfo("ar");
            EnumDisplayResolver.Resolve = key => TranslationSource.Instance[key];

            // Apply the user's chosen language before any window opens.
            AppLanguage.ApplySaved();

            // Wire the global in-app help key handler once; it fires in every window.
            EventManager.RegisterClassHandler(
                typeof(Window),
                Keyboard.KeyDownEvent,
                new KeyEventHandler(OnGlobalHelpKeyDown));

            // Refuse a second instance of the app before any database work
            // or UI is created.
            bool created;
            // Passing true requests initial ownership of the mutex. `created` is false when
            // another process in the same session already created the name. The "Local\\" prefix
            // limits the check to the current logon session, so other users on the same machine
            // can each run one instance.
            _singleInstanceMutex = new Mutex(true, SingleInstanceMutexName, out created);
            if (!created)
            {
                MessageBox.Show(
                    TranslationSource.Instance["SingleInstanceAlreadyRunningMessage"],
                    TranslationSource.Instance["SingleInstanceAlreadyRunningTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                // Exit code 0 marks this as a normal refusal. Returning here means this instance
                // never owns the mutex and never builds the host, so OnExit finds _host null.
                Shutdown(0);
                return;
            }

            // Wire the global exception handlers at startup so failures are logged
            // and, on the UI thread, shown to the user via the friendly-error dialog:
            // 1. DispatcherUnhandledException — UI-thread crashes.
            // 2. TaskScheduler.UnobservedTaskException — fire-and-forget
            // Tasks that throw after their caller has stopped awaiting.
            // 3. AppDomain.UnhandledException — worker-thread crashes and
            // anything that escaped the dispatcher chain.
            WireGlobalExceptionHandlers();

            // Improved shutdown configuration
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Create and show Start Window
            _startWindow = new StartWindow();
            _startWindow.Show();
            _startWindow.SetProgress(0, TranslationSource.Instance["StartupPreparing"]);

            try
            {
                // Get connection string from configuration
                var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"]?.ConnectionString
                                    ?? System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

                _startWindow.SetProgress(2, TranslationSource.Instance["StartupBuildingServices"]);

                // Build the host with our services configuration
                _host = Host.CreateDefaultBuilder()
                    .ConfigureAppConfiguration((context, config) =>
                    {
                        // Read appsettings.json from the executable directory.
                        config
                            .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
                            .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                            .AddInMemoryCollection(new Dictionary<string, string>
                            {
                                ["ConnectionStrings:ConnectionString"] = connectionString,
                            });
                    })
                    .ConfigureServices((context, services) =>
                    {
                        // This runs inside Build, after the in-memory connection string has been
                        // added to the configuration.
                        ConfigureServices(services, context.Configuration);
                    })
                    .Build();

                // Expose the DI provider via ServiceProviderHelper so view code
                // can resolve services.
                ServiceProviderHelper.ServiceProvider = ServiceProvider;

                // Wire the splash window to the host so it can resolve services.
                _startWindow.AttachServices(ServiceProvider);


                _startWindow.SetProgress(5, TranslationSource.Instance["StartupPreparingConfiguration"]);

                // Global initialization: DB (+ migrations), seeders, settings.
                // This runs on a background thread so the splash window can animate.
                // InitializeDatabaseAsync itself handles BeginCrawlTo/StopCrawl/SetProgress.
                await Task.Run(InitializeDatabaseAsync);

                // The steps report progress in rising order: 0, 2, 5, 20, 75, 82, 87, 91, 93, 98
                // and 100. A new step needs a value between its neighbours.
                _startWindow.SetProgress(87, TranslationSource.Instance["StartupStartingBackgroundServices"]);

                // The host must start before license enforcement.
                await _host.StartAsync();

                _startWindow.SetProgress(91, TranslationSource.Instance["StartupCheckingLicense"]);

                // License gate, after the host has started.
                // Returning false here means the operator cancelled the prompt and
                // we should exit cleanly without bringing up the main window.
                if (!await EnsureLicensedAsync())
                {
                    // Exit code 1 signals that startup ended without a licence after the operator
                    // cancelled.
                    Shutdown(1);
                    return;
                }
                // A version mismatch only warns and never stops startup.
                await WarnIfClientVersionBehindAsync();

                _startWindow.SetProgress(93, TranslationSource.Instance["StartupCheckingTreasuryBinding"]);

                // Verify / bind the configured treasury to this machine.
                await VerifyTreasuryBindingAsync();

                _startWindow.SetProgress(98, TranslationSource.Instance["StartupSigningIn"]);

                _startWindow.SetProgress(100, TranslationSource.Instance["StartupCompleted"]);

                // Start the main application
                _startWindow.StartApp();

                // Switch to normal shutdown behavior
                ShutdownMode = ShutdownMode.OnLastWindowClose;
            }
            catch (Exception ex)
            {
                // Log the original exception, then show a friendly error dialog.
                _host?.Services.GetService<ILogger<App>>()?.LogError(ex,
                    "An error occurred during application startup.");
                // The splash is hidden first so the error dialog is not covered by it.
                _startWindow?.Hide();
                UserFacingError.Show(
                    ex,
                    connectionString: System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                Shutdown();
            }
        }

        /// <summary>
        /// Relaunches the app: when this process exits, a fresh instance of this
        /// executable is started; this process shuts down through the normal
        /// WPF shutdown path.
        /// </summary>
        public void RestartApplication()
        {
            // Release the single-instance mutex before spawning the child,
            // otherwise the child finds it still held and refuses to start.
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                // This handler runs only as the process exits. Disposing the mutex here, before
                // Process.Start, lets the child create it as owner instead of finding it held and
                // refusing to start.
                _singleInstanceMutex?.Dispose();
                _singleInstanceMutex = null;

                // Environment.ProcessPath gives us THIS exe even if
                // we're typically launched via a shortcut.
                var exePath = Environment.ProcessPath;

                // UseShellExecute is true, so the path is started through the shell with the
                // executable's own directory as the working directory.
                Process.Start(new ProcessStartInfo
                {
                    FileName = exePath,
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                    UseShellExecute = true,
                });
            };

            // The child starts only once this shutdown reaches ProcessExit. If the process dies
            // without running ProcessExit handlers, no new instance is launched.
            Shutdown();
        }

        private void WireGlobalExceptionHandlers()
        {
            // 1. UI-thread crashes — log, show the friendly error and mark handled.
            this.DispatcherUnhandledException += (_, args) =>
            {
                // The logger is reached through _host, so exceptions raised before the host is
                // built are shown but not logged.
                _host?.Services.GetService<ILogger<App>>()?.LogError(args.Exception,
                    "Unhandled Dispatcher exception.");
                UserFacingError.Show(
                    args.Exception,
                    connectionString: System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],
                    titleKey: "ErrUnexpectedTitle");
                // Marking it handled stops WPF from ending the process after a UI-thread
                // exception.
                args.Handled = true;  // keep the app running so the user can recover
            };

            // 2. Fire-and-forget Tasks. Log and mark the exception observed.
            TaskScheduler.UnobservedTaskException += (_, args) =>
            {
                _host?.Services.GetService<ILogger<App>>()?.LogError(args.Exception,
                    "Unobserved Task exception.");
                // The exception is marked observed after logging, so the runtime's unobserved-task
                // handling does not escalate it.
                args.SetObserved();
            };

            // 3. Anything that escaped the dispatcher chain. Always logs.
            AppDomain.CurrentDomain.UnhandledException += (_, args) =>
            {
                // ExceptionObject is not always an Exception. In that case null is logged with the
                // message alone. The process may still terminate after this handler runs.
                _host?.Services.GetService<ILogger<App>>()?.LogError(
                    args.ExceptionObject as Exception, "Unhandled AppDomain exception.");
            };
        }

        private void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // Add infrastructure services
            IxdaLor.ERP.Infrastructure.InfrastructureContener.AddInfrastructureService(services, configuration);

            // Add application services
            IxdaLor.ERP.Application.ApplicationContener.AddApplicationService(services);

            // Add WPF-specific services
            IxdaLor.ERP.Wpf.WpfContener.AddWpfService(services);

            // ApplicationParameters is built from the container so it can be
            // resolved and injected into other services or components.
            services.AddScoped<ApplicationParameters>(provider =>
            {
                // These are resolved from the same scope that builds ApplicationParameters, so
                // they share one scoped unit of work.
                var unitOfWork                 = provider.GetRequiredService<IUnitOfWork>();
                var currentUser                = provider.GetRequiredService<ICurrentUser>();
                var mediator                   = provider.GetRequiredService<IMediator>();
                // Optional service, resolved with the nullable resolve.
                var passwordPolicy             = provider.GetService<PasswordPolicySettings>();

                // These optional dependencies are passed as null explicitly. Only the password
                // policy is looked up, and it is null when it is not registered.
                return new ApplicationParameters(unitOfWork, currentUser, mediator,
                    writeGuard:           null,
                    dateGuard:            null,
                    settings:             null,
                    passwordHasher:       null,
                    passwordPolicy:       passwordPolicy);
            });

            // Register ERPServices.
            services.AddTransient<IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices>();
        }

        /// <summary>
        /// Non-blocking client-version check: compares this client's version
        /// (AppVersion.Display) against the newest LastBootVersion recorded by any
        /// device in DeviceActivations and shows a warning when this client is older.
        /// It never blocks; any exception is swallowed and logged.
        /// </summary>
        private async Task WarnIfClientVersionBehindAsync()
        {
            try
            {
                // Assigned inside the Task.Run lambda and read only after the await completes.
                string newest = null;
                await Task.Run(() =>
                {
                    using var scope = ServiceProvider.CreateScope();
                    var context = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
                    // All LastBootVersion values are pulled into memory first, because
                    // Version.TryParse cannot be translated into SQL. Values that are null or fail
                    // to parse are dropped in the next step.
                    var all = context.DeviceActivations.Select(d => d.LastBootVersion).ToList();
                    // Ordering uses Version, not the string. As text "9.0" sorts above "10.0", but
                    // as versions 10.0 > 9.0, so "10.0" is picked as newest.
                    newest = all
                        .Where(v => Version.TryParse(v, out _))
                        .OrderByDescending(v => Version.Parse(v))
                        .FirstOrDefault();
                });

                // No device has recorded a parseable version, for example an empty
                // DeviceActivations table. With nothing to compare against, no warning is shown.
                if (newest is null || !Version.TryParse(newest, out var newestVersion))
                    return;
                // If this client's own version cannot be parsed, the check gives up silently. An
                // equal or newer client is not warned either: 2.1.0 against newest 2.1.0 returns
                // here.
                if (!Version.TryParse(AppVersion.Display, out var myVersion) || myVersion >= newestVersion)
                    return;

                MessageBox.Show(
                    string.Format(TranslationSource.Instance["ClientVersionBehindFormat"],
                        AppVersion.Display, newest),
                    TranslationSource.Instance["ClientVersionBehindTitle"],
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                _host?.Services.GetService<ILogger<App>>()?.LogError(ex,
                    "Client version check failed.");
            }
        }

        private async Task InitializeDatabaseAsync()
        {
            try
            {
                // Crawl the bar from 5% toward the 20% mark while the DB handshake
                // and migrations run, so the user sees movement on the splash.
                _startWindow?.BeginCrawlTo(
                    20,
                    TranslationSource.Instance["StartupInitializingDatabase"],
                    estimatedSeconds: 8);

                // Database:RunMigrations config key (default true).
                var runMigrations = _host.Services.GetRequiredService<IConfiguration>()
                    .GetValue<bool>("Database:RunMigrations", defaultValue: true);
                // When Database:RunMigrations is absent, migrations run by default (defaultValue
                // true).
                await InfrastructureContener.InitializeDatabaseAsync(ServiceProvider, runMigrations);

                _startWindow?.SetProgress(20,
                    TranslationSource.Instance["StartupSeedingInitialData"]);
                _startWindow?.BeginCrawlTo(
                    75,
                    TranslationSource.Instance["StartupSeedingInitialDataSeeder"],
                    estimatedSeconds: 25);

                // Seed while the current user is forced to anonymous; the flag is
                // cleared again once seeding is done.
                try
                {
                    // Seeding runs with no signed-in user. The finally block clears this static
                    // flag even when seeding throws, so later code never sees a forced anonymous
                    // user.
                    WpfCurrentUser.ForceAnonymous = true;
                    // A dedicated scope gives the seeder its own DbContext. It is disposed before
                    // the settings cache is loaded.
                    using var seedScope = ServiceProvider.CreateScope();
                    var seedContext = seedScope.ServiceProvider.GetRequiredService<ERPDbContext>();
                    var seedConfiguration = seedScope.ServiceProvider.GetRequiredService<IConfiguration>();
                    var seedMediator = seedScope.ServiceProvider.GetRequiredService<IMediator>();
                    await Seeder.SeedAsync(seedContext, seedConfiguration, seedMediator);
                }
                finally
                {
                    WpfCurrentUser.ForceAnonymous = false;
                }

                _startWindow?.StopCrawl();
                _startWindow?.SetProgress(75, TranslationSource.Instance["StartupLoadingSettings"]);

                // Populate the settings cache from the just-seeded database.
                var settings = ServiceProvider.GetRequiredService<ISettingsService>();
                // The cache is filled first because MigrateAsync works through the settings
                // service and reads these cached values.
                await settings.RefreshCacheAsync();

                // Migrate stored settings, then refresh the cache again so it
                // reflects the migrated values.
                await IxdaLor.ERP.Wpf.IxdaLorApp.SettingsMigrator.MigrateAsync(settings);

                // A second refresh is needed because MigrateAsync may change stored settings that
                // the first load captured before migration.
                await settings.RefreshCacheAsync();

                // Refresh the stored login session from the database.
                _startWindow?.SetProgress(82, TranslationSource.Instance["StartupRefreshingSessionData"]);
                await RefreshStoredSessionAsync();
            }
            catch (Exception ex)
            {
                // The error is rethrown, so startup fails in OnStartup's catch, which logs it and
                // shows the friendly error.
                Console.WriteLine($"خطأ في تهيئة قاعدة البيانات: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Refreshes ERPSettingProperty.UserLogin from the DB in a fresh scope.
        /// Calls ERPSettingProperty.LogOutUser when no login data is found for the
        /// stored user; on failure the stored session is kept as-is.
        /// </summary>
        private async Task RefreshStoredSessionAsync()
        {
            var stored = ERPSettingProperty.UserLogin;
            // With no stored login there is nothing to refresh, and no scope is created.
            if (stored is null) return;

            try
            {
                using var scope = ServiceProvider.CreateScope();
                var loginData = await scope.ServiceProvider
                    .GetRequiredService<IUnitOfWork>()
                    .Users.GetLoginDataAsync(stored.Id);

                if (loginData is null)
                {
                    // The stored user no longer has login data, so the saved session is dropped
                    // rather than kept with stale permissions.
                    ERPSettingProperty.LogOutUser();
                }
                else
                {
                    // A new UserLogin replaces the stored one so that name, permissions and
                    // department come from the database. Only TenantId is carried over from the
                    // stored session.
                    ERPSettingProperty.UserLogin = new UserLogin(
                        loginData.Id,
                        loginData.Name,
                        loginData.PermissionsNames,
                        loginData.DepartmentId,
                        loginData.IsMainDepartment)
                    {
                        // Keep the tenant this session was stored with.
                        TenantId = stored.TenantId,
                    };
                }
            }
            catch (Exception ex)
            {
                // Non-fatal: the stored session stays as-is.
                _host?.Services.GetService<ILogger<App>>()?.LogWarning(ex,
                    "فشل تحديث بيانات الجلسة المخزنة.");
            }
        }

        /// <summary>
        /// Enforces the per-device license. Tries to verify the on-disk license
        /// and attestation files; on any failure shows the modal ActivationWindow.
        /// Returns true when a valid license is in place and the app should continue;
        /// false when the operator cancelled the window and the app should exit.
        /// </summary>
        private async Task<bool> EnsureLicensedAsync()
        {
            var bootstrap = _host.Services.GetRequiredService<LicenseBootstrap>();
            var licensePath = ActivationWindow.FindExistingLicensePath();
            var attestationPath = ActivationWindow.FindExistingAttestationPath();

            // This loop ends only on a successful check (true) or a plain cancel (false). A rebind
            // or reset, whether it succeeds or fails, falls through and runs EnsureActivated again
            // with the same file paths.
            while (true)
            {
                string failureMessage = null;
                string currentFingerprint = null;

                // Verification runs off the UI thread so the splash keeps painting. Any failure is
                // turned into failureMessage rather than thrown, so the activation window always
                // gets a message to show.
                await Task.Run(() =>
                {
                    try
                    {
                        using var scope = ServiceProvider.CreateScope();
                        var ctx = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
                        bootstrap.EnsureActivated(ctx, licensePath, attestationPath);
                    }
                    catch (LicenseValidationException lex)
                    {
                        failureMessage = lex.Message;
                        // Only a LicenseValidationException carries the current fingerprint. For
                        // other errors it stays null and the window is given "".
                        currentFingerprint = lex.CurrentFingerprint;
                    }
                    catch (Exception ex)
                    {
                        failureMessage = string.Format(
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["LicenseCheckUnexpectedErrorFormat"],
                            ex.Message);
                    }
                });

                // failureMessage is null only when EnsureActivated returned without throwing.
                if (failureMessage is null) return true;

                var window = new ActivationWindow(currentFingerprint ?? "", failureMessage);
                // The splash window is the owner, so the modal dialog centres on it and stays
                // above it.
                window.Owner = _startWindow; // centre on the splash window
                window.ShowDialog();

                // A rebind needs a non-blank token. If ShouldRebind is set but the token is blank,
                // the flow falls to the reset and retry checks below instead.
                if (window.ShouldRebind && !string.IsNullOrWhiteSpace(window.SuppliedRebindToken))
                {
                    string rebindError = null;
                    await Task.Run(() =>
                    {
                        try
                        {
                            using var scope = ServiceProvider.CreateScope();
                            var ctx = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
                            bootstrap.ForceRebind(ctx, licensePath, attestationPath, window.SuppliedRebindToken);
                        }
                        catch (LicenseValidationException lex)
                        {
                            rebindError = lex.Message;
                        }
                        catch (Exception ex)
                        {
                            rebindError = string.Format(
                                IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["RebindFailedFormat"],
                                ex.Message);
                        }
                    });

                    if (rebindError != null)
                    {
                        MessageBox.Show(rebindError,
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["RebindFailedTitle"],
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (window.ShouldResetActivation)
                {
                    // Reset activation: clear the SystemActivations rows and record
                    // a LicenseAuditEvent for the reset.
                    string resetError = null;
                    await Task.Run(() =>
                    {
                        try
                        {
                            using var scope = ServiceProvider.CreateScope();
                            var ctx = scope.ServiceProvider.GetRequiredService<ERPDbContext>();
                            // ExecuteSqlRaw runs the DELETE at once, outside the change tracker.
                            // It has already taken effect before SaveChanges writes the audit row,
                            // so a failure in SaveChanges still leaves the rows deleted.
                            ctx.Database.ExecuteSqlRaw("DELETE FROM SystemActivations");
                            ctx.Set<LicenseAuditEvent>().Add(LicenseAuditEvent.Record(
                                LicenseEventType.ActivationReset, success: true,
                                details: "Activation reset from ActivationWindow on " + Environment.MachineName + "."));
                            // This saves only the LicenseAuditEvent added above. Any exception
                            // here is shown as a reset failure and the loop runs again.
                            ctx.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            resetError = string.Format(
                                IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ActivationResetFailedFormat"],
                                ex.Message);
                        }
                    });

                    if (resetError != null)
                    {
                        MessageBox.Show(resetError,
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ActivationResetFailedTitle"],
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (!window.ShouldRetry)
                {
                    // The operator neither rebound, reset nor asked to retry, so startup stops and
                    // OnStartup exits with code 1.
                    return false;
                }
                // else: loop and re-attempt.
            }
        }

        /// <summary>
        /// Walks the configured treasury's ownership state. No-op when no
        /// treasury is configured. Otherwise:
        /// - AvailableToBind / AlreadyBoundHere: silent success.
        /// - NotFoundInDatabase: warning that the configured treasury was not found.
        /// - BoundToAnotherMachine: confirm -&gt; force-rebind, or leave it as is when not consenting.
        /// </summary>
        private async Task VerifyTreasuryBindingAsync()
        {
            try
            {
                var treasuryId = ERPSettingProperty.TreasuryId;
                // Guid.Empty means no treasury is configured on this machine, so there is nothing
                // to verify or bind.
                if (treasuryId == Guid.Empty) return;

                var binding  = _host.Services.GetRequiredService<ITreasuryBindingService>();
                // userId is null when no user session is stored.
                var userId   = ERPSettingProperty.UserLogin?.Id;
                var result   = await binding.VerifyOrBindAsync(treasuryId, userId);

                switch (result.Status)
                {
                    case BindingStatus.Ok:
                    case BindingStatus.BoundNow:
                        return;

                    case BindingStatus.TreasuryNotFound:
                        MessageBox.Show(
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["BoundTreasuryNotFoundMessage"],
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["AlertTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;

                    case BindingStatus.BoundToOtherMachine:
                        var prompt = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TreasuryBoundToAnotherMachineHeader"] + "\n\n" +
                                     string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["MachineNameLabelFormat"], result.OtherMachineName) + "\n" +
                                     string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["BindingDateLabelFormat"], result.OtherBoundAt) + "\n\n" +
                                     IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["MoveTreasuryToThisMachineQuestion"] + "\n" +
                                     IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ParallelTreasuryUseWarning"];
                        // The default button is No, so pressing Enter does not move the treasury
                        // off the other machine.
                        var confirm = MessageBox.Show(
                            prompt,
                            IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TreasuryBindingConflictTitle"], MessageBoxButton.YesNo, MessageBoxImage.Question,
                            MessageBoxResult.No);
                        if (confirm == MessageBoxResult.Yes)
                        {
                            // This runs only after explicit consent. Declining leaves the treasury
                            // bound to the other machine and startup continues.
                            await binding.ForceRebindAsync(treasuryId, userId);
                        }
                        return;
                }
            }
            catch (Exception ex)
            {
                // A binding failure is logged as a warning and does not stop startup.
                _host?.Services.GetService<ILogger<App>>()?.LogWarning(ex,
                    "فشل التحقق من ربط الخزينة بالجهاز.");
            }
        }

        /// <summary>
        /// F1 opens this screen's help; Ctrl+F1 opens its help video. Acts on the
        /// window that raised the key (sender). Skipped while the focused control
        /// binds F1 itself, and in help windows.
        /// </summary>
        private void OnGlobalHelpKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F1) return;
            if (e.Handled) return;

            if (sender is not Window win) return;
            if (win is HelpWindow) return;
            // The match is exact, so Ctrl+Shift+F1 is not treated as Ctrl+F1 and falls through to
            // the plain help path below.
            bool ctrlF1 = Keyboard.Modifiers == ModifierKeys.Control;
            if (ctrlF1)
            {
                // Per-page help video: the dashboard's view model opens it,
                // elsewhere the window's Tag (or type name) is the key.
                if (win is Dashboard
                    && win.DataContext is ViewModel.TabPanelViewModel tp
                    && tp.OpenHelpVideoCommand is { } openCmd)
                {
                    openCmd.Execute(null);
                }
                else
                {
                    var key = win.Tag as string;
                    // For the video key, an empty or non-string Tag falls back to the window's
                    // type name.
                    HelpVideoProvider.Open(!string.IsNullOrEmpty(key) ? key : win.GetType().Name);
                }
                // Marking the event handled keeps other F1 handlers from also acting on Ctrl+F1.
                e.Handled = true;
                return;
            }
            // The Ctrl+F1 branch above runs before this check, so Ctrl+F1 is served even when the
            // focused screen binds F1 itself.
            if (FocusedScreenHasF1Binding()) return;

            string helpKey;
            string pageTitle;
            if (win is Dashboard)
            {
                // The dashboard's view model knows the active screen and its title.
                var tabVm = win.DataContext as ViewModel.TabPanelViewModel;
                // When the dashboard has no view model, or no active view, the help key falls back
                // to the last clicked view.
                helpKey   = tabVm?.ActiveViewKey() ?? ViewModel.Common.ClickedView;
                pageTitle = tabVm?.PageTitle;
            }
            else
            {
                // Other windows use their Tag, falling back to their type name.
                helpKey   = (win.Tag as string) is { Length: > 0 } t ? t : win.GetType().Name;
                // An untitled window uses its help key as the page title.
                pageTitle = string.IsNullOrWhiteSpace(win.Title) ? helpKey : win.Title;
            }
            try
            {
                // The window is modeless and owned by the current window, so it closes with that
                // window. The HelpWindow check above stops F1 inside help from opening another
                // one.
                new HelpWindow(helpKey, pageTitle) { Owner = win }.Show();
            }
            catch
            {
                // Help must never break a window.
            }
            e.Handled = true;
        }

        /// <summary>True while the focused control or one of its ancestors binds F1
        /// itself (a KeyBinding with Key.F1), so the page's own handler keeps F1.</summary>
        private static bool FocusedScreenHasF1Binding()
        {
            // With nothing focused, the node is null and the result is false.
            DependencyObject node = Keyboard.FocusedElement as DependencyObject;
            while (node is not null)
            {
                if (node is UIElement uie)
                {
                    foreach (InputBinding ib in uie.InputBindings)
                    {
                        if (ib.Gesture is KeyGesture kg && kg.Key == Key.F1) return true;
                    }
                }
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D. Other elements, such
                // as content elements inside text, are walked through the logical tree instead.
                // The walk ends at the root, where the parent is null.
                node = node is Visual || node is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(node)
                    : LogicalTreeHelper.GetParent(node);
            }
            return false;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Stop the host and dispose services
                if (_host != null)
                {
                    // StopAsync waits at most 5 seconds for hosted services to stop before the
                    // host is disposed.
                    Task.Run(() => _host.StopAsync(TimeSpan.FromSeconds(5))).GetAwaiter().GetResult();
                    _host.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"خطأ في إيقاف الخدمات: {ex.Message}");
            }

            // base.OnExit runs after the host has stopped, whether stopping the host succeeded or failed.
            base.OnExit(e);
        }
    }



}
