using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Infrastructure.Persistence.Services;
using IxdaLor.ERP.Infrastructure.Services;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Business.Departments;
using IxdaLor.ERP.Infrastructure.BackgroundServices;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Infrastructure.Services.Payments;
using RabbitMQ.Client;
using IxdaLor.ERP.Application.Contracts.Messaging;
using IxdaLor.ERP.Infrastructure.Messaging;
using IxdaLor.ERP.Infrastructure.Licensing;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Helpers;
using Microsoft.Data.SqlClient;
using IxdaLor.ERP.Infrastructure.Persistence.Interceptors;
using EntityFramework.Exceptions.SqlServer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
namespace IxdaLor.ERP.Infrastructure;
public static class InfrastructureContener
{
    /// <summary>
    /// Registers application services, repositories, configuration bindings, hosted background services,
    /// and optional RabbitMQ messaging into the service collection for the host.
    /// </summary>
    /// <param name="services">The service collection to populate with infrastructure registrations.</param>
    /// <param name="configuration">Application configuration used to bind options and detect connection strings.</param>
    /// <returns>The same <paramref name="services"/> instance to allow chaining.</returns>
    public static IServiceCollection AddInfrastructureService(this IServiceCollection services, IConfiguration configuration)
    {
        configuration.GetConnectionString("ConnectionString");

        services.AddScoped<DepartmentStampingInterceptor>();

        services.AddSingleton<BarcodeCharsetCacheInterceptor>();

        services.AddDbContext<ERPDbContext>((sp, options) =>
        {
            var connectionString = configuration.GetConnectionString("ConnectionString");

            options.UseSqlServer(connectionString, sqlOptions =>
            {
                // With this retrying execution strategy, EF Core rejects user-started transactions
                // unless they run inside the strategy
                // (context.Database.CreateExecutionStrategy().Execute...). Up to 5 retries, with
                // the delay between retries capped at 30 seconds.
                sqlOptions.EnableRetryOnFailure(
                    maxRetryCount: 5,
                    maxRetryDelay: TimeSpan.FromSeconds(30),
                    errorNumbersToAdd: null);

                // This is the 120-second default per command. InitializeDatabaseAsync raises it to
                // 600 only while migrating.
                sqlOptions.CommandTimeout(120); // ⏳ زيادة زمن التنفيذ للعمليات الثقيلة
            });
            options.UseExceptionProcessor();

            // The interceptors receive the ICurrentUser from the same scope the context is created
            // in, so each request stamps its own user.
            ErpInterceptorRegistration.AddErpInterceptors(options, sp.GetRequiredService<ICurrentUser>());

            options.EnableSensitiveDataLogging(true);
            options.EnableDetailedErrors(true);
        }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);

        // This registration comes after AddDbContext, so resolving ERPDbContext uses this factory
        // instead of the default one. GetService is used rather than GetRequiredService, so when
        // no ICurrentUser is registered the context is built with the options-only constructor.
        services.AddScoped<ERPDbContext>(serviceProvider =>
        {
            var options = serviceProvider.GetRequiredService<DbContextOptions<ERPDbContext>>();
            var currentUser = serviceProvider.GetService<ICurrentUser>();
            if (currentUser is null)
                return new ERPDbContext(options);
            return new ERPDbContext(options, currentUser);
        });


        services.AddScoped<UserLogin>();

        services.AddScoped<IUnitOfWork, UnitOfWork>();

        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<IActivityContext, ActivityContext>();
        services.AddSingleton<IMachineIdProvider, MachineIdProvider>();
        services.AddSingleton<ILicenseValidator, LicenseValidator>();
        services.AddSingleton<LicenseBootstrap>();

        services.AddSingleton<ITreasuryBindingService, TreasuryBindingService>();

        services.AddScoped<ApplicationParameters>();
        services.AddTransient<IItemRepository, ItemRepository>();

        services.AddScoped<ApplicationParameters>();


        services.AddScoped<IAuthenticator, Authenticator>();


        // خدمة فلترة الأقسام
        services.AddScoped<IDepartmentFilterService, DepartmentFilterService>();

        // خدمة التحقق من صحة الهيكل الشجري
        services.AddScoped<IDepartmentHierarchyValidator, DepartmentHierarchyValidator>();

        //Branch Defaults seeder
        services.AddScoped<IBranchDefaultsSeeder, BranchDefaultsSeeder>();

        //Inter-Branch posting
        services.AddScoped<IInterBranchAccountResolver, InterBranchAccountResolver>();
        services.AddScoped<IInternalCounterpartyResolver, InternalCounterpartyResolver>();

        // خدمات الاتصال بقواعد البيانات الخارجية
        services.AddScoped<IJalnolixConnectionService, JalnolixConnectionService>();
        services.AddScoped<IShwehdiSoftConnectionService, ShwehdiSoftConnectionService>();
        services.AddScoped<ITraderSystemConnectionService, TraderSystemConnectionService>();


        // تحديد ما إذا كان ناشر الرسائل مفعلاً أم لا
        // تسجيل الخدمات بناءً على حالة MessageBroker
        var outboxConfigSection = configuration.GetSection("OutboxPublisher");
        services.Configure<OutboxPublisherOptions>(outboxConfigSection);

        var messageBrokerConfigSection = configuration.GetSection("MessageBroker");
        services.Configure<MessageBrokerOptions>(messageBrokerConfigSection);
        // A missing MessageBroker:Enabled key counts as enabled. Only an explicit false switches
        // to the no-op publisher.
        var isMessageBrokerEnabled = configuration.GetValue<bool?>("MessageBroker:Enabled") ?? true;
        // A missing OutboxPublisher:Enabled key also counts as enabled. It only has an effect when
        // the broker is enabled too.
        var isOutboxEnabled = configuration.GetValue<bool?>("OutboxPublisher:Enabled") ?? true;
        if (isMessageBrokerEnabled)
        {
            // RabbitMQ Connection Factory & Connection — Singleton
            services.AddSingleton<IConnection>(sp =>
            {
                var options = sp.GetRequiredService<IOptions<MessageBrokerOptions>>().Value;
                var factory = new ConnectionFactory()
                {
                    HostName = options.HostName,
                    Port = options.Port,
                    UserName = options.UserName,
                    Password = options.Password,
                    VirtualHost = options.VirtualHost,
                    AutomaticRecoveryEnabled = true, // إعادة الاتصال التلقائي
                    NetworkRecoveryInterval = TimeSpan.FromSeconds(10)
                };

                try
                {
                    var connection = factory.CreateConnection();
                    Console.WriteLine($"تم الاتصال بـ RabbitMQ على {options.HostName}:{options.Port}");
                    return connection;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("فشل الاتصال بـ RabbitMQ: " + ex.Message);
                    throw;
                }


            });


            // The pool shares the single IConnection. Its size comes from
            // MessageBroker:ChannelPoolSize.
            services.AddSingleton<ChannelPool>(sp =>
            {
                var connection = sp.GetRequiredService<IConnection>();
                var options = sp.GetRequiredService<IOptions<MessageBrokerOptions>>().Value;
                var logger = sp.GetRequiredService<ILogger<ChannelPool>>();
                return new ChannelPool(connection, options.ChannelPoolSize, logger);
            });


            // Scoped
            services.AddScoped<IMessageBrokerPublisher, RabbitMQPublisher>();
        }
        else
        {
            // إذا لم يكن مفعل، نسجل الخدمة الوهمية
            services.AddScoped<IMessageBrokerPublisher, NoOpMessageBrokerPublisher>();
        }

        services.AddScoped<IEventStoreRepository, EventStoreRepository>();
        services.AddScoped<IOutboxMessageRepository, OutboxMessageRepository>();
        services.AddScoped<IFiscalYearRepository, FiscalYearRepository>();


        // تسجيل خدمات في الخلفية مع تحديد ما إذا كان OutboxPublisher مفعلاً
        if (isMessageBrokerEnabled && isOutboxEnabled)
        {
            services.AddHostedService<OutboxPublisherService>();
        }

        // خدمات خلفية لإعادة بناء الأحداث
        services.AddHostedService<BuildSupplierEventsService>();
        services.AddHostedService<BuildMeasureUnitEventsService>();
        services.AddHostedService<BuildUserEventsService>();
        services.AddHostedService<BuildItemEventsService>();
        services.AddHostedService<BuildPurchaseInvoiceEventsService>();
        services.AddHostedService<BuildAccountEventsService>();
        services.AddHostedService<BuildDepartmentEventsService>();
        services.AddHostedService<BuildLockerEventsService>();
        services.AddHostedService<BuildPlaceEventsService>();
        services.AddHostedService<BuildCurrencyEventsService>();

        services.AddHostedService<BuildInventoryEventsService>();
        services.AddHostedService<BuildAccountsTreeEventsService>();
        services.AddHostedService<BuildCategoryEventsService>();
        services.AddHostedService<BuildOrigenNumberEventsService>();
        services.AddHostedService<BuildItemGroupEventsService>();
        services.AddHostedService<BuildBankEventsService>();
        services.AddHostedService<BuildMarketerEventsService>();
        services.AddHostedService<BuildMarketEventsService>();


        // --- WhatsApp Settings & HttpClient ---
        services.Configure<WhatsAppSettings>(
            configuration.GetSection("WhatsAppSettings")
        );

        // This is read once at registration. A later change to WhatsAppSettings:TimeoutSeconds
        // does not reach the HttpClient timeout until restart.
        var whatsAppSettings = configuration.GetSection("WhatsAppSettings").Get<WhatsAppSettings>();

        services.AddHttpClient<IWhatsAppService, WhatsAppService>(client =>
        {
            client.BaseAddress = new Uri("https://api.ultramsg.com/");
            // The timeout falls back to 30 seconds when the WhatsAppSettings section is absent.
            // For example, TimeoutSeconds = 45 gives a 45-second timeout.
            client.Timeout = TimeSpan.FromSeconds(whatsAppSettings?.TimeoutSeconds ?? 30);
        });


        // --- Payments (Moamalat) ---
        services.Configure<MoamalatOptions>(configuration.GetSection("Moamalat"));

        services.AddHttpClient<IMoamalatGateway, MoamalatGateway>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(30);
        });



        #region Email Services

        // ===== سياسة كلمات المرور =====
        // تُحمَّل مرة واحدة من appsettings عند تسجيل الخدمات
        // ولا تتغير إلا بتغيير appsettings وإعادة تشغيل الخدمة
        services.Configure<PasswordPolicySettings>(
            configuration.GetSection("Security:PasswordPolicy"));
        // The bound values are exposed directly as a singleton, so consumers can take
        // PasswordPolicySettings without IOptions. This is a single snapshot taken on first
        // resolution.
        services.AddSingleton(sp =>
            sp.GetRequiredService<IOptions<PasswordPolicySettings>>().Value);

        // ===== Email Service Configuration =====
        // تحميل الإعدادات من appsettings.json
        services.Configure<EmailSettings>(configuration.GetSection("EmailSettings"));

        // ===== تشفير كلمة مرور إيميل المستخدم المرسل =====
        services.AddSingleton<ISecretProtector, AesSecretProtector>();

        // ===== تسجيل جميع خدمات الإيميل =====
        // EmailSender - خدمة إرسال الإيميلات الخام عبر SMTP
        services.AddScoped<IEmailSender, SmtpEmailSender>();

        // تحديد معدلات إرسال الإيميلات
        services.AddSingleton<IEmailRateLimiter, EmailRateLimiter>();

        // Email Validator - خدمة التحقق من صحة الإيميلات
        services.AddScoped<IEmailValidator, EmailValidator>();

        // Email Service - خدمة الأعلى مستوى لإدارة الإيميلات
        services.AddScoped<IEmailService, EmailService>();

        // ===== تسجيل خدمة الإيميلات في الخلفية =====
        services.AddHostedService<EmailBackgroundService>();

        #endregion

        return services;
    }

    /// <summary>
    /// Ensures the database is ready for use: applies any pending EF Core migrations, creates the database if absent,
    /// and prints status messages. This method performs asynchronous database initialization work within a DI scope.
    /// </summary>
    /// <param name="serviceProvider">The application's service provider used to resolve the DbContext and other services.</param>
    /// <returns>A task that completes when database initialization (including migrations) has finished.</returns>
    /// <param name="allowMigrations">
    /// عند false لا يطبّق أي ترحيلات معلّقة، ويرمي استثناءً يطلب تحديث الخادم أولاً إن وُجدت ترحيلات معلّقة.
    /// </param>
    public static async Task InitializeDatabaseAsync(this IServiceProvider serviceProvider, bool allowMigrations = true)
    {
        // The scope lets the scoped context, and the interceptors it pulls in, be disposed once
        // initialisation finishes.
        using var scope = serviceProvider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<ERPDbContext>();

        try
        {
            // This has to run before any migration query. Otherwise a database that exists but
            // cannot be opened would surface as a generic login error instead of the targeted
            // explanation.
            await ThrowIfDatabaseExistsButInaccessibleAsync(context);

            var all = context.Database.GetMigrations();          // إجمالي
            // When the assembly has no migrations, the schema is created straight from the model,
            // and the method returns before any migration checks.
            if (!all.Any())
            {
                await context.Database.EnsureCreatedAsync();
                Console.WriteLine("تم إنشاء قاعدة البيانات بدون migrations");
                return;
            }

            // Migration ids are compared exactly, including case.
            var knownMigrations = all.ToHashSet(StringComparer.Ordinal);
            var applied = (await context.Database.GetAppliedMigrationsAsync()).ToList();
            // An applied migration this build does not know means the database was upgraded by a
            // newer build. This check runs before the pending check, so an older build never
            // migrates or writes over a newer schema.
            var unknown = applied.Where(m => !knownMigrations.Contains(m)).ToList();
            if (unknown.Count > 0)
            {
                // نسخة قديمة فوق قاعدة محدَّثة: أوقف التهيئة
                throw new UserFacingException(
                    $"قاعدة البيانات أحدث من النسخة المركّبة على هذا الجهاز ({unknown.Count} ترحيل " +
                    $"لا يعرفه). حدّث هذا الجهاز بمثبّت الأجهزة ثم أعد تشغيل البرنامج.");
            }

            var pending = (await context.Database.GetPendingMigrationsAsync()).ToList(); // المعلق فقط
            // When migrations are pending but not allowed, the method throws before anything is
            // changed. With no pending migrations, allowMigrations has no effect.
            if (pending.Any() && !allowMigrations)
            {
                throw new UserFacingException(
                    $"قاعدة البيانات تحتاج تحديثاً ({pending.Count} ترحيل معلّق) وهذا الجهاز غير " +
                    $"مخوَّل بتنفيذه. حدّث الخادم أولاً ثم أعد تشغيل البرنامج.");
            }
            if (pending.Any())
            {
                Console.WriteLine($"تم العثور على {pending.Count} migration جديدة:");
                foreach (var m in pending) Console.WriteLine("- " + m);

                // ═══ سقف الانتظار لتطبيق الترحيل ═══
                // ترحيلات الجداول الضخمة قد تتجاوز السقف الافتراضي، فيُرفع السقف مؤقتاً أثناء الترحيل فقط.
                var defaultTimeout = context.Database.GetCommandTimeout();
                // The limit is 600 seconds, compared with the 120 configured per command. The
                // finally block restores the previous value even when MigrateAsync fails, because
                // the same context may still be used afterwards.
                context.Database.SetCommandTimeout(600);
                try
                {
                    await context.Database.MigrateAsync();
                }
                finally
                {
                    // إعادة السقف إلى حاله حتى لا يؤثر على باقي العمليات
                    context.Database.SetCommandTimeout(defaultTimeout);
                }
            }
            else
            {
                Console.WriteLine("لا توجد migrations معلّقة — قاعدة البيانات محدَّثة.");
            }
            Console.WriteLine("تم تهيئة قاعدة البيانات بنجاح");
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlEx) when (sqlEx.Number == 1801)
        {
            // القاعدة موجودة على الخادم بالفعل لكن تعذّر فتحها — رسالة تشرح السبب والحل
            throw new InvalidOperationException(
                BuildInaccessibleDatabaseMessage(context), sqlEx);
        }
        catch (Exception ex)
        {
            // UserFacingException and the diagnostic exceptions also pass through here. They are
            // logged and rethrown unchanged, so their messages reach the caller. Error 1801 is
            // handled separately above and never reaches this block.
            Console.WriteLine("خطأ في تهيئة قاعدة البيانات: " + ex.Message);
            throw; // أعِد الخطأ ليفشل التطبيق بدلًا من المتابعة على قاعدة ناقصة
        }
    }

    /// <summary>
    /// يميّز «القاعدة غير موجودة» عن «موجودة لكن تعذّر فتحها».
    ///
    /// الأول طبيعي: يُترك للمسار المعتاد لإنشاء القاعدة.
    /// أما الثاني فيُشخَّص بسؤال قاعدة master عن حالة القاعدة، ويُرمى استثناء يشرح السبب والحل
    /// بدلاً من المضي في التهيئة.
    /// </summary>
    private static async Task ThrowIfDatabaseExistsButInaccessibleAsync(ERPDbContext context)
    {
        // قادرون على الدخول: كل شيء على ما يرام
        if (await context.Database.CanConnectAsync())
            return;

        // The context was built from a configured connection string, so a null value is not
        // expected here.
        var connString = context.Database.GetConnectionString()!;
        var builder = new SqlConnectionStringBuilder(connString);
        var dbName = builder.InitialCatalog;

        // Without an Initial Catalog there is no named database to ask master about. The usual
        // creation path is left to run.
        if (string.IsNullOrWhiteSpace(dbName))
            return; // مسار ملف: لا قاعدة على الخادم — سلوك EF الطبيعي

        // محاولة فتح مباشرة لمعرفة سبب الفشل
        try
        {
            // If a direct open succeeds, CanConnectAsync failed for another reason, so there is
            // nothing to diagnose.
            await using (var probe = new SqlConnection(connString))
            {
                await probe.OpenAsync();
                return; // تُفتح مباشرة — لا خطأ
            }
        }
        catch (SqlException ex) when (ex.Number == 4060)
        {
            // تعذّر فتح القاعدة المطلوبة — نتابع التشخيص عبر master
        }
        catch
        {
            // Only error 4060 (cannot open the requested database) moves on to the master
            // diagnosis. Any other failure returns without throwing.
            return; // فشل آخر (مزوّد/شبكة) — لسنا بصدد تشخيصه هنا
        }

        string state;
        string userAccess;
        string? login;
        try
        {
            // The builder is reused with the same server and credentials, pointed at master.
            // dbName has already been captured from the original catalog.
            builder.InitialCatalog = "master";
            await using (var direct = new SqlConnection(builder.ConnectionString))
            {
                await direct.OpenAsync();
                await using var command = direct.CreateCommand();
                command.CommandText =
                    "SELECT state_desc, user_access_desc, SUSER_SNAME() FROM sys.databases WHERE name = @name";
                command.Parameters.AddWithValue("@name", dbName);
                await using var reader = await command.ExecuteReaderAsync();
                // No row in sys.databases means the database really is absent, so creation can
                // proceed normally.
                if (!await reader.ReadAsync())
                    return;

                state = reader.GetString(0);
                userAccess = reader.GetString(1);
                // SUSER_SNAME() gives the login the server actually authenticated. It can differ
                // from the User ID in the connection string, for example under integrated
                // security.
                login = reader.IsDBNull(2) ? null : reader.GetString(2);
            }
        }
        catch
        {
            // تعذّر استعلام master — لا نكسر المسار العام
            return;
        }

        // A database that is not ONLINE cannot be opened by anyone, so state is checked before
        // user access and permissions. The switch on the upper-cased state picks the matching
        // remedy text.
        if (!string.Equals(state, "ONLINE", StringComparison.OrdinalIgnoreCase))
        {
            // ليست صلاحيات — القاعدة نفسها غير جاهزة للاستخدام
            var fix = state.ToUpperInvariant() switch
            {
                "RECOVERING"      => "الخادم يستردّ القاعدة بعد إعادة تشغيل — انتظر قليلاً ثم أعد تشغيل البرنامج.",
                "RESTORING"       => $"استعادة لم تكتمل — أتمِمها بـ RESTORE DATABASE [{dbName}] WITH RECOVERY.",
                "OFFLINE"         => $"أعدها بـ ALTER DATABASE [{dbName}] SET ONLINE;",
                "RECOVERY_PENDING" or "SUSPECT" or "EMERGENCY"
                                  => "القاعدة تحتاج تدخّل مسؤول الخادم — راجع سجلّ SQL Server قبل أي إجراء.",
                _                 => "راجع حالة القاعدة على الخادم.",
            };
            throw new InvalidOperationException(
                $"قاعدة البيانات '{dbName}' موجودة على الخادم لكن حالتها {state} — ليست مشكلة صلاحيات.\n{fix}");
        }

        // SINGLE_USER or RESTRICTED_USER blocks the application's connection even when the account
        // has rights.
        if (!string.Equals(userAccess, "MULTI_USER", StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException(
                $"قاعدة البيانات '{dbName}' في وضع {userAccess} فلا يُقبل اتصال التطبيق بها.\n" +
                $"الحل: ALTER DATABASE [{dbName}] SET MULTI_USER;");

        // The database is ONLINE and MULTI_USER but still refused the connection, so the remaining
        // cause is the account's mapping or permissions.
        throw new InvalidOperationException(BuildInaccessibleDatabaseMessage(context, login));
    }

    private static string BuildInaccessibleDatabaseMessage(ERPDbContext context, string? login = null)
    {
        var connString = context.Database.GetConnectionString()!;
        var builder = new SqlConnectionStringBuilder(connString);
        // The account name is chosen in order: the server-reported login, then the connection
        // string User ID, then "erp_app" when both are empty.
        var dbName = builder.InitialCatalog;
        // يُمرَّر من التشخيص: الحساب الفعلي على الخادم (قد يختلف عن حساب سلسلة الاتصال)
        var userId = !string.IsNullOrWhiteSpace(login) ? login
            : (string.IsNullOrWhiteSpace(builder.UserID) ? "erp_app" : builder.UserID);

        // The names are interpolated only into text shown to an administrator. Nothing here is
        // executed against the server.
        return
            $"قاعدة البيانات '{dbName}' موجودة على الخادم لكن حساب التطبيق '{userId}' لا يملك صلاحية " +
            $"الدخول إليها — غالباً أُنشئت يدوياً من SSMS بحساب آخر، أو استُعيدت من خادم آخر فبقي " +
            $"مستخدمها يتيماً.\n" +
            $"الحل: اربط مستخدم التطبيق بها من SSMS بتنفيذ:\n" +
            $"USE [{dbName}];\n" +
            $"IF EXISTS (SELECT 1 FROM sys.database_principals WHERE name = N'{userId}')\n" +
            $"    ALTER USER [{userId}] WITH LOGIN = [{userId}];\n" +
            $"ELSE\n" +
            $"    CREATE USER [{userId}] FOR LOGIN [{userId}];\n" +
            $"ALTER ROLE [db_owner] ADD MEMBER [{userId}];\n\n" +
            $"⚠️ لا تحذف القاعدة إلا إن تأكّدت أنها جديدة فارغة بلا بيانات — عندها يكفي حذفها " +
            $"ليُنشئها النظام بنفسه.";
    }
}
