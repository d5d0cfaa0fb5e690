/*
 * Carries the target currency Id and its new Name, Code and ExchangeRate as one input.
 */
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.Update;

public record UpdateCurrencyCommand(
    
    Guid Id, 
    InputModel Input
   
    )
    : ICommand<OutputModel>;
