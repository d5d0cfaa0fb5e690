/*
 * Fetches one supplier's ledger for a date range: an opening balance plus a list of entries. Each
 * entry is tied to an operation by id and number and carries creditor, debtor and balance amounts
 * with flags for modified or cancelled.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class SupplierLedgerEntryDto
{
    public Guid OperationId { get; set; }
    public int OperationNumber { get; set; }
    public int Family { get; set; }
    public DateTime Date { get; set; }
    public decimal Creditor { get; set; }
    public decimal Debtor { get; set; }
    public decimal Balance { get; set; }
    public bool WasModified { get; set; }
    public bool IsCancelled { get; set; }
    public string? Note { get; set; }
}

public sealed class SupplierLedgerDto
{
    public decimal OpeningBalance { get; set; }
    public List<SupplierLedgerEntryDto> Entries { get; set; } = new();
}

public sealed class SupplierLedgerApi : ApiClientBase, ISupplierLedgerApi
{
    public SupplierLedgerApi(HttpClient http, TokenStore ts) : base(http, ts) { }
    public Task<ApiResult<SupplierLedgerDto>> GetLedgerAsync(
        Guid supplierId, DateTime start, DateTime end, CancellationToken ct = default)
        => SendAsync<SupplierLedgerDto>(new HttpRequestMessage(HttpMethod.Get, FormattableString.Invariant($"api/Supplier/{supplierId}/ledger?startDate={start:yyyy-MM-dd}&endDate={end:yyyy-MM-dd}")), ct);
}
