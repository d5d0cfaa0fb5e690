using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateCartDraft;

/// <summary>
/// One branch-aware, line-aware cart checkout: builds + saves an UNCERTIFIED (draft)
/// sales invoice, dispatches each line by {MeasureUnitId, ItemId}, re-prices every
/// line server-side, and computes the total server-side.
/// </summary>
public record CreateCartDraftCommand(CartInputModel Input) : ICommand<CartResultModel>;
