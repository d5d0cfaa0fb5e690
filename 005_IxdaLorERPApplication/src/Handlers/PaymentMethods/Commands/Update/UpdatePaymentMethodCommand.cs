/*
 * Carries the id of the payment method to edit, its bank id and new input.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PaymentMethods;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Update;

public record UpdatePaymentMethodCommand(Guid Id, Guid BankId, InputModel Input) : ICommand<OutputModel>;
