/*
 * Command pairing the id of the bank to edit with its new input.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Update;

public record UpdateBankCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
