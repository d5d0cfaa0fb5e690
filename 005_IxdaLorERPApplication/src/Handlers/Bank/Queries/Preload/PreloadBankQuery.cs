/*
 * Empty query that asks for a PreloadModel and carries no parameters.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;

namespace IxdaLor.ERP.Application.Handlers.Bank.Queries.Preload;

public class PreloadBankQuery : IQuery<PreloadModel>
{

}
