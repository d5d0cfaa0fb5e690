/*
 * Requests a filtered customer search whose result is a preload model.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Queries.GetCustomers
{
    public record GetCustomersQuery(FilterModel Filter) : IQuery<PreloadModel>;
}
