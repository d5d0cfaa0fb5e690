/*
 * Registers the SearchV3Request validator as transient, so each resolution builds a new validator;
 * the collection is returned for chaining.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Requests.InventoryAdjustment;

namespace IxdaLor.ERP.Application.Validators;

public static class ValidationContainer
{
    public static IServiceCollection AddApplicationValidators(this IServiceCollection services)
    {
        services.AddTransient<IValidator<SearchV3Request>, SearchV3RequestValidator>();

        return services;
    }
}
