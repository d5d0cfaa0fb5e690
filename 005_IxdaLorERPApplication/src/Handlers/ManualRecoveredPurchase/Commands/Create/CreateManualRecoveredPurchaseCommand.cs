/*
 * Carries the input for creating a manual recovered purchase.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Create;

public record CreateManualRecoveredPurchaseCommand(InputModel Input) : ICommand<CreatedModel>;
