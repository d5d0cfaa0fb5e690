/*
 * Query record naming, by Guid, the recovered sale to load for editing.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredSales;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetForEdit;

public record GetRecoveredSaleForEditQuery(Guid Id) : IQuery<OutputEditModel>;
