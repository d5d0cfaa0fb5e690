/*
 * Configures and starts the web front end as an interactive server-rendered Blazor app that talks
 * to a separate HTTP API. Per-circuit auth services hold the signed-in user's token and
 * authentication state. Every typed API client shares one base address read from configuration.
 * After Build, the middleware pipeline runs in a fixed order: error handling, status-code pages,
 * HTTPS redirection and antiforgery, and only then static assets and the root component are
 * mapped.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.DataProtection;
using MudBlazor.Services;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Services.Auth;
using IxdaLor.ERP.Web.Services.Items;
using IxdaLor.ERP.Web.Services.Categories;
using IxdaLor.ERP.Web.Services.MeasureUnits;
using IxdaLor.ERP.Web.Services.Operations;
using IxdaLor.ERP.Web.Services.Admin;

var builder = WebApplication.CreateBuilder(args);

// Run as a Windows Service; no-op when launched directly.
builder.Host.UseWindowsService();

// Persist DataProtection keys to the folder in DataProtection:KeysPath when it is configured.
var dataProtectionKeysPath = builder.Configuration["DataProtection:KeysPath"];
if (!string.IsNullOrWhiteSpace(dataProtectionKeysPath))
{
    // Without this block, the framework's default key storage is used. The fixed application name
    // keeps protected data, such as auth cookies and antiforgery tokens, readable after the
    // content root path changes, because the default isolation is tied to that path.
    builder.Services.AddDataProtection()
        .PersistKeysToFileSystem(new DirectoryInfo(dataProtectionKeysPath))
        .SetApplicationName("Quanevik.Web");
}

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();

builder.Services.AddMudServices();

// Auth + token store — session-scoped (Blazor Server has one DI scope per circuit).
builder.Services.AddScoped<TokenStore>();
builder.Services.AddScoped<AuthSession>();
builder.Services.AddScoped<JwtAuthStateProvider>();
// This forwards to the scoped JwtAuthStateProvider, so both service types resolve to one instance
// per circuit. A second AddScoped with the concrete type would create a separate provider, and its
// state changes would not reach AuthorizeView.
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<JwtAuthStateProvider>());
// This is registered before AddAuthorizationCore, which only adds its default policy provider if
// none is present, so this one wins. As a singleton, it must not capture scoped services such as
// AuthSession.
builder.Services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
builder.Services.AddAuthorizationCore();
builder.Services.AddCascadingAuthenticationState();

var apiBaseUrl = builder.Configuration["Api:BaseUrl"] ?? "http://localhost:8080/";

// Typed clients are transient and get their HttpClient from the factory. The Uri is built when a
// client is created, so a malformed Api:BaseUrl fails on first use, not at startup.
builder.Services.AddHttpClient<IAuthApi, AuthApi>(c => c.BaseAddress = new Uri(apiBaseUrl));

builder.Services.AddHttpClient<IItemApi, ItemApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ICategoryApi, CategoryApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IMeasureUnitApi, MeasureUnitApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IxdaLor.ERP.Web.Services.Reference.IReferenceApi, IxdaLor.ERP.Web.Services.Reference.ReferenceApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IxdaLor.ERP.Web.Services.Reference.ICurrencyApi, IxdaLor.ERP.Web.Services.Reference.CurrencyApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IxdaLor.ERP.Web.Services.Reference.IExpenseApi, IxdaLor.ERP.Web.Services.Reference.ExpenseApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IDepartmentApi, DepartmentApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IGroupApi, GroupApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IUserApi, UserApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ISupplierApi, SupplierApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ITreasuryApi, TreasuryApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ICustomerApi, CustomerApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IMarketApi, MarketApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IMarketerApi, MarketerApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IWarehouseApi, WarehouseApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IPurchaseInvoiceApi, PurchaseInvoiceApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ISalesInvoiceApi, SalesInvoiceApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IFiscalYearApi, FiscalYearApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IItemGroupApi, ItemGroupApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IAccountsTreeApi, AccountsTreeApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IInventoryAdjustmentApi, InventoryAdjustmentApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IAccountTransferApi, AccountTransferApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IVoucherApi, VoucherApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IRecoveredPurchaseApi, RecoveredPurchaseApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IRecoveredSaleApi, RecoveredSaleApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ISupplierLedgerApi, SupplierLedgerApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IAccountApi, AccountApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IxdaLor.ERP.Web.Services.Reference.IPlacesApi, IxdaLor.ERP.Web.Services.Reference.PlacesApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IAccountingReportApi, AccountingReportApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ISettingsApi, SettingsApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ICompanyInfoApi, CompanyInfoApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IFirstPeriodApi, FirstPeriodApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IManufacturingApi, ManufacturingApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ITransferVoucherApi, TransferVoucherApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<ICommissionApi, CommissionApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IInterBranchTransferApi, InterBranchTransferApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IInternalSaleApi, InternalSaleApi>(c => c.BaseAddress = new Uri(apiBaseUrl));
builder.Services.AddHttpClient<IEventStoreApi, EventStoreApi>(c => c.BaseAddress = new Uri(apiBaseUrl));

var app = builder.Build();

// In Development, the developer exception page stays active and HSTS is not sent.
if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Error", createScopeForErrors: true);
    app.UseHsts();
}

// Responses that end with an error status and no body, such as an unmatched route's 404, are
// re-executed through /not-found while the original status code is kept.
app.UseStatusCodePagesWithReExecute("/not-found", createScopeForStatusCodePages: true);
app.UseHttpsRedirection();

// Endpoints from MapRazorComponents require this middleware to validate form posts. It must stay
// before the mapping calls.
app.UseAntiforgery();

app.MapStaticAssets();
// Interactive server render mode runs components on the server over a persistent connection. That
// is why the scoped registrations above live for the length of one user circuit.
app.MapRazorComponents<IxdaLor.ERP.Web.Components.App>()
    .AddInteractiveServerRenderMode();

// This blocks until the host shuts down, including a stop request from the Windows Service
// manager.
app.Run();
