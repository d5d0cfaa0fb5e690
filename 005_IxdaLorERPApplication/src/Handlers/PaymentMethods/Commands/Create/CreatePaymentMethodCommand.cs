/*
 * Carries the bank id and input model needed to create a payment method.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PaymentMethods;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Create;

public record CreatePaymentMethodCommand(Guid BankId, InputModel Input) : ICommand<OutputModel>;
