/*
 * Carries the id of one account to load, answered with an OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccount
{
    public record GetAccountQuery(Guid Id) : IQuery<OutputModel>;
}
