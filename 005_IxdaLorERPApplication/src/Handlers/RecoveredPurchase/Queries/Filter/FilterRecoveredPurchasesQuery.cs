/*
 * Query record carrying a FilterModel; its answer is a collection of OutputModel rows for
 * recovered purchases.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Filter;

public record FilterRecoveredPurchasesQuery(FilterModel Filter) : IQuery<ICollection<OutputModel>>;
