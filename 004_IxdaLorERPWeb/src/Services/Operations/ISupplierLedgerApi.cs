/*
 * Reads one supplier's ledger between the start and end dates as a SupplierLedgerDto.
 */
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public interface ISupplierLedgerApi
{
    Task<ApiResult<SupplierLedgerDto>> GetLedgerAsync(Guid supplierId, DateTime start, DateTime end, CancellationToken ct = default);
}
