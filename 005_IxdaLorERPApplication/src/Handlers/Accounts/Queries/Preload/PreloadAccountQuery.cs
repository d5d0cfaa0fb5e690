/*
 * Parameterless request for the data needed to prepare an account form.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.Preload
{
    public class PreloadAccountQuery : IQuery<PreloadModel>
    {
    }
}
