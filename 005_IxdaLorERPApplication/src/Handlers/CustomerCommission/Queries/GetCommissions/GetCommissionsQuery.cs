/*
 * Declares a query with no parameters for customer commissions; the handler returns a
 * PreLoadModel.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.CustomerCommission.Queries.GetCommissions
{
    public record GetCommissionsQuery() : IQuery<PreLoadModel>;
}
