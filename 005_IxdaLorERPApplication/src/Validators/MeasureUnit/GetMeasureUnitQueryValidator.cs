/*
 * Rejects a get-measure-unit query whose Id is empty, meaning the default value for its type; the
 * database is not consulted.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnit;

namespace IxdaLor.ERP.Application.Validators.MeasureUnit;

public class GetMeasureUnitQueryValidator : AbstractValidator<GetMeasureUnitQuery>
{
    public GetMeasureUnitQueryValidator()
    {

        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف وحدة القياس مطلوب");

    }

}
