/*
 * Checks a create-measure-unit command: the name must be non-blank and at most 200 characters, and
 * the repository must find no unit with that name.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.MeasureUnit;

public class CreateMeasureUnitCommandValidator : AbstractValidator<CreateMeasureUnitCommand>
{

    public CreateMeasureUnitCommandValidator(IUnitOfWork unitOfWork)
    {

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم وحدة القياس مطلوب")
            .MaximumLength(200).WithMessage("اسم وحدة القياس يجب ألا يتجاوز 200 حرف");


        // The name lookup runs only for non-blank names, so a blank name gets the NotEmpty error
        // and no repository call.
        RuleFor(x => x.Input.Name)
           .
           MustAsync(async (name, ct) =>
               !await unitOfWork.MeasureUnit.IsExistAsync(name))
           .When(x => !string.IsNullOrWhiteSpace(x.Input.Name))
           .WithMessage("اسم وحدة القياس موجود مسبقاً");




    }
}
