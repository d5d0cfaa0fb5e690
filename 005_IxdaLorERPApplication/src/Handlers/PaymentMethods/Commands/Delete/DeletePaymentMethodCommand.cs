/*
 * Identifies by id the payment method to delete; carries nothing else.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Delete;

public record DeletePaymentMethodCommand(Guid Id) : ICommand;
