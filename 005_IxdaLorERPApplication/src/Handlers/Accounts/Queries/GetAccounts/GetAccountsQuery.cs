/*
 * Asks for accounts as id/name pairs, optionally narrowed by a search term.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.GetAccounts
{
    public class GetAccountsQuery : IQuery<IEnumerable<KeyValuePair>>
    {
        public string? SearchTerm { get; set; }
    }
}
