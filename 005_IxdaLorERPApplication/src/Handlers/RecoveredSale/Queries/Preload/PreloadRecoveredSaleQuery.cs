/*
 * Request record for preloading the data a recovered-sale screen needs, returning a PreloadModel.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredSales;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Preload;

public record PreloadRecoveredSaleQuery : IQuery<PreloadModel>;
