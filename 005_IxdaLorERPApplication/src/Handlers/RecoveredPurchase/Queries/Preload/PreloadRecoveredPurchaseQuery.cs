/*
 * Request record for preloading the data a recovered-purchase screen needs, returning a
 * PreloadModel.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Preload;

public record PreloadRecoveredPurchaseQuery : IQuery<PreloadModel>;
