/*
 * Empty request that starts the supplier event backfill; it returns a bool.
 */
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.BuildEvents;

public record BuildSupplierEventsModel : IRequest<bool>;
