using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.GetSalesInvoice;

/// <summary>
/// استعلام الحصول على فاتورة مبيعات
/// </summary>
/// <param name="Id">معرف الفاتورة</param>
public record GetSalesInvoiceQuery(Guid Id) : IQuery<ExtendOutputModel>;
