/*
 * Asks for an account's ledger entries between two dates, optionally limited to one department.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccountLedger
{
    public record GetAccountLedgerQuery(Guid AccountId, DateTime StartDate, DateTime EndDate, Guid? DepartmentId = null) : IQuery<AccountLedgerModel>;
}
