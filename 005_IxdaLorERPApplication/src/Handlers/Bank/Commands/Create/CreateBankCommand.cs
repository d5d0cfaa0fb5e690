/*
 * Command wrapping the bank input model; handling it yields an output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Create;

public record CreateBankCommand(InputModel Input) : ICommand<OutputModel>;
