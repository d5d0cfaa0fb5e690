/*
 * Query record holding the Guid of a recovered purchase whose data is loaded into an
 * OutputEditModel.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetForEdit;

public record GetRecoveredPurchaseForEditQuery(Guid Id) : IQuery<OutputEditModel>;
