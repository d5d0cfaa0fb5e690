/*
 * Declares data access for PurchaseInvoicedetail rows, fetched by invoice number either through a
 * selector or as entities, or as entities by an id.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.PurchaseInvoices;
public interface IPurchaseInvoicedetailRepository : IRepository<PurchaseInvoicedetail>
{
    Task<IEnumerable<TResult>> GetPurchaseDetailsByNumber<TResult>(int number, Expression<Func<PurchaseInvoicedetail, TResult>> target);

    Task<IEnumerable<PurchaseInvoicedetail>> GetPurchaseDetailsById(Guid id);

    Task<IEnumerable<PurchaseInvoicedetail>> GetPurchaseDetailsByNumber(int number);
}
