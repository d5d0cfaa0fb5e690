/*
 * Has no parameters; requests the currency list wrapped in a PreloadModel.
 */
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Currency.Queries.PreloadCurrencies;

public record PreloadCurrenciesQuery : IQuery<PreloadModel>;
