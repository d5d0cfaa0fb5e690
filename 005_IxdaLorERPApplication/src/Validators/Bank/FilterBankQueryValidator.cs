/*
 * Bounds the paging input of a bank listing query: page numbers start at 1 and page size must fall
 * between 1 and 100, so a PageSize of 0 or 250 fails.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.Filter;

namespace IxdaLor.ERP.Application.Validators.Bank
{
    public class FilterBankQueryValidator : AbstractValidator<FilterBankQuery>
    {
        public FilterBankQueryValidator()
        {
            RuleFor(x => x.PageNumber)
                .GreaterThan(0)
                    .WithMessage("رقم الصفحة يجب أن يكون أكبر من صفر");

            RuleFor(x => x.PageSize)
                .GreaterThan(0)
                    .WithMessage("حجم الصفحة يجب أن يكون أكبر من صفر")
                .LessThanOrEqualTo(100)
                    .WithMessage("حجم الصفحة يجب ألا يتجاوز 100");
        }
    }
}
