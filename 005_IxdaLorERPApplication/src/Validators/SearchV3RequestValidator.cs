/*
 * Requires SearchItem to be a string longer than one character and not "1", reporting a separate
 * message for each failed rule.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Requests.InventoryAdjustment;

namespace IxdaLor.ERP.Application.Validators
{
    public class SearchV3RequestValidator : AbstractValidator<SearchV3Request>
    {
        public SearchV3RequestValidator()
        {

            // A null SearchItem makes the lifted comparison false, so Must fails as well as
            // NotNull; "a" fails, "ab" passes.
            RuleFor(x => x.SearchItem)
            .Must(x => x?.ToString().Length > 1)
            .WithMessage("Filter model is required.")
            .NotNull().WithMessage("Filter model is required.");

            RuleFor(x => x.SearchItem)
            .Must(x => x != "1")
            .WithMessage("SearchItem is required.");
           
        }
    }
}
