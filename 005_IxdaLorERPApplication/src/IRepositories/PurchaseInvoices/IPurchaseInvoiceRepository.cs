/*
 * Declares data access for PurchaseInvoice records: invoice numbering, overall or per department,
 * filtered search with a caller-chosen projection, loading an invoice with its details by id or
 * number, existence and count checks, automatic draft invoices tied to a suspense account, and
 * per-item purchase price figures.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;

public interface IPurchaseInvoiceRepository : IRepository<PurchaseInvoice>
{
    Task<int> GetLastInvoiceNumberAsync();

    Task<int> GetNextInvoiceNumberAsync();

    /// <summary>
    /// Numbering scoped to one department, beside the invoice-wide GetNextInvoiceNumberAsync above.
    /// </summary>
    Task<int> GetNextInvoiceNumberForDepartmentAsync(Guid departmentId);

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<PurchaseInvoice, TResult>> target);

    Task<decimal> GetTotalOfPortProcedurePurchaseInvoice();

    Task<PurchaseInvoice?> GetPurchaseWithDetailsById(Guid id);

    Task<PurchaseInvoice> GetPurchaseWithDetailsByNumber(int number);

    Task<CustemExtendOutputModel?> GetExtendPurchaseWithDetailsById(Guid id);

    Task<bool> HasInventoryDetails(Guid purchaseInvoiceDetailsId);

    Task<bool> IsMoreOneHandredAsync();

    Task<bool> IsExistAsync(int number);

    Task<bool> IsExistAsync(Guid id, int number);

    /// <summary>Indica si ya existe un borrador automático abierto para el ítem concreto.</summary>
    Task<bool> HasOpenAutoDraftAsync(Guid itemId, Guid suspenseAccountId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Counterpart of the open-draft check above: returns the draft invoices themselves for a
    /// suspense account instead of a yes or no for one item, and likewise accepts an optional
    /// cancellation token.
    /// </summary>
    Task<IEnumerable<PurchaseInvoice>> GetAutoDraftsAsync(Guid suspenseAccountId, CancellationToken cancellationToken = default);

    Task<decimal> GetLastPurchasePriceForItemAsync(Guid itemId, CancellationToken cancellationToken = default);

    Task<decimal> GetAveragePurchasePriceForItemAsync(Guid itemId, CancellationToken cancellationToken = default);

    Task<DateTime?> GetFirstInvoiceDateAsync();

    Task<List<PurchaseInvoice>> GetAllWithDetailsAsync();
}
