using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.GetCartDraftStatus;

/// <summary>
/// استعلام حالة مسوّدة فاتورة المبيعات
/// </summary>
/// <param name="Id">معرف المسوّدة</param>
public record GetCartDraftStatusQuery(Guid Id) : IQuery<CartStatusModel>;
