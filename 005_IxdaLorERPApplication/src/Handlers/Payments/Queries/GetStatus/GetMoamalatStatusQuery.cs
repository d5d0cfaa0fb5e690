using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Payments;

namespace IxdaLor.ERP.Application.Handlers.Payments.Queries.GetStatus
{
    // استعلام قراءةً لحالة معاملة بوابة معاملات عبر merchant_reference
    public record GetMoamalatStatusQuery(string MerchantReference) : IQuery<MoamalatStatusModel>;
}
