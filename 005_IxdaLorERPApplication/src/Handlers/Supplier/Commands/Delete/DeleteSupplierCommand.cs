/*
 * Command naming the Id of the supplier to delete.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Delete;

public record DeleteSupplierCommand(Guid Id) : ICommand;
