/*
 * Rejects a delete-measure-unit command whose Id is empty, meaning the default value for its type;
 * no repository lookup is made.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.MeasureUnit;

public class DeleteMeasureUnitCommandValidator : AbstractValidator<DeleteMeasureUnitCommand>
{
    public DeleteMeasureUnitCommandValidator()
    {

        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف وحدة القياس مطلوب");


    }

}
