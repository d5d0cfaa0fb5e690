/*
 * Declares data access for SalesInvoice records: the highest number, filtered search and lookups
 * returning ExtendOutputModel by id or number, the full entity by id or by client request id, and
 * checks for existence, quantity left to recover and invoice count.
 */
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using System.Linq.Expressions;
using System.Threading.Tasks;
using InvoiceFilterModel = IxdaLor.ERP.Core.Models.SalesInvoice.FilterModel;
using SalesInvoiceFilterModel = IxdaLor.ERP.Core.Models.RecoveredSales.SalesInvoiceFilterModel;

namespace IxdaLor.ERP.Application.IRepositories.SalesInvoices;

public interface ISalesInvoiceRepository : IRepository<SalesInvoice>
{
    Task<int> GetMaxNumber();

    Task<IEnumerable<TResult>> SearchAsync<TResult>(InvoiceFilterModel model, Expression<Func<SalesInvoice, TResult>> target);

    Task<ExtendOutputModel?> GetSalesInvoiceAsync(Guid salesInvoiceId);

    Task<ExtendOutputModel?> GetSalesInvoiceByNumberAsync(int number);

    /// <summary>
    /// Takes the SalesInvoiceFilterModel from the RecoveredSales models, aliased above, and
    /// projects matches through the selector, while the Guid overload above returns one
    /// ExtendOutputModel.
    /// </summary>
    Task<IEnumerable<TResult>> GetSalesInvoiceAsync<TResult>(SalesInvoiceFilterModel model, Expression<Func<SalesInvoice, TResult>> target);

    Task<SalesInvoice?> GetCompleteSaleInvoiceAsync(Guid id);

    /// <summary>
    /// Finds a sale by a caller-supplied request id string; the nullable result leaves room for no
    /// match.
    /// </summary>
    Task<SalesInvoice?> FindByClientRequestIdAsync(string clientRequestId);

    Task<bool> IsExist(int number);

    Task<bool> HasQuantityToRecoverAsync(Guid salesInvoiceId);

    Task<bool> IsExistTwoHundredInvoiceAsync();
}
