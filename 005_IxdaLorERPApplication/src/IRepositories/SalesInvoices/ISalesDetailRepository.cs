/*
 * Declares data access for SalesInvoiceDetail rows: a daily sales report from a FilterModel,
 * detail lookups by invoice id or number, removal of SalesDetailLocation rows, and one line by
 * invoice and item measure unit.
 */
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.SalesInvoices;

public interface ISalesDetailRepository : IRepository<SalesInvoiceDetail>
{
    Task<IEnumerable<DailySalesReportModel>> GetDailySalesReportAsync(FilterModel model);

    Task<IEnumerable<TResult>> GetByInvoiceIdAsync<TResult>(Guid invoiceId, Expression<Func<SalesInvoiceDetail, TResult>> target);

    Task<IEnumerable<TResult>> GetByInvoiceNumberAsync<TResult>(int invoiceNumber, Expression<Func<SalesInvoiceDetail, TResult>> target);

    Task RemoveSalesDetailLocations(List<SalesDetailLocation> salesDetailLocations);

    /// <summary>
    /// This GetByInvoiceIdAsync overload takes no selector and returns SaleDetailExportModel rows
    /// instead of a caller-chosen projection.
    /// </summary>
    Task<IEnumerable<SaleDetailExportModel>> GetByInvoiceIdAsync(Guid invoiceId);

    Task<SalesInvoiceDetail?> GetByInvoiceIdAndItemMeasureUnitIdAsync(Guid salesInvoiceId, Guid itemMeasureUnitId);
}
