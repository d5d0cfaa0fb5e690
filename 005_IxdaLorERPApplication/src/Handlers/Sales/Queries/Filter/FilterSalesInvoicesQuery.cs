using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.Filter;

/// <summary>
/// استعلام تصفية فواتير المبيعات
/// </summary>
/// <param name="Filter">فلتر التصفية</param>
public record FilterSalesInvoicesQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;
