/*
 * Runs the reorder check for one sales invoice, creating drafts and returning an int.
 */
namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IAutoReorderService
    {
        Task<int> CheckAndCreateDraftsForSaleAsync(Guid salesInvoiceId, CancellationToken ct = default);
    }
}
