/*
 * Handles purchase invoices flagged as the first period. Listing reuses the general purchase
 * invoice filter with IsFirstProductos fixed to true. The preload and create calls use a separate
 * api/client/v1 route. The preload returns payment methods, currencies, inventories, an account
 * reference and the last invoice number, and create posts the form as JSON.
 */
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class FirstPeriodPreload
{
    public List<PaymentAccountOption> PaymentMethods { get; set; } = new();
    public List<CurrencyOption> Currencies { get; set; } = new();
    public List<KeyValueRef> Inventorys { get; set; } = new();
    public KeyValueRef Accounts { get; set; }
    public int LastInvoiceNumber { get; set; }
}

public sealed class FirstPeriodInvoiceForm
{
    public Guid AccountId { get; set; }
    public Guid CurrencyId { get; set; }
    public Guid PaymentMethodId { get; set; }
    public Guid InventoryId { get; set; }
    public Guid UserId { get; set; }
    public int Number { get; set; }
    /// <summary>
    /// Type and Classification default to 1 and 2. They are sent with those values unless the
    /// caller sets them.
    /// </summary>
    public int Type { get; set; } = 1;
    public int Classification { get; set; } = 2;
    /// <summary>
    /// Defaults to the local time when the form is constructed.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;
    public string? Note { get; set; }
    public decimal PaidValue { get; set; }
    public decimal TotelNet { get; set; }
    public List<PurchaseInvoiceLineForm> PurchaseInvoicedetails { get; set; } = new();
}

public sealed class FirstPeriodApi : ApiClientBase, IFirstPeriodApi
{
    public FirstPeriodApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<List<PurchaseInvoiceRow>>> ListAsync(DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<List<PurchaseInvoiceRow>>(
            new HttpRequestMessage(HttpMethod.Get,
                FormattableString.Invariant($"api/PurchaseInvoice/filter?DateFrom={start:yyyy-MM-dd}&DateTo={end:yyyy-MM-dd}&IsFirstProductos=true")),
            ct, auth: true);

    public Task<ApiResult<FirstPeriodPreload>> PreloadAsync(CancellationToken ct = default)
        => SendAsync<FirstPeriodPreload>(
            new HttpRequestMessage(HttpMethod.Get, "api/client/v1/PurchaseFirstProductos/preload"),
            ct, auth: true);

    public Task<ApiResult<object>> CreateAsync(FirstPeriodInvoiceForm form, CancellationToken ct = default)
        => SendAsync<object>(
            new HttpRequestMessage(HttpMethod.Post, "api/client/v1/PurchaseFirstProductos") { Content = JsonBody(form) },
            ct, auth: true);
}
