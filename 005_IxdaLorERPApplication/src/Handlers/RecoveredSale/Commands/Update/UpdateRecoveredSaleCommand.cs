/*
 * Command record carrying the edit model for an existing recovered sale, answered with a string.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.RecoveredSales;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Update;

public record UpdateRecoveredSaleCommand(EditModel Input) : ICommand<string>;
