/*
 * Command carrying the input model for creating a supplier; its result is an OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Create;

public record CreateSupplierCommand(InputModel Input) : ICommand<OutputModel>;
