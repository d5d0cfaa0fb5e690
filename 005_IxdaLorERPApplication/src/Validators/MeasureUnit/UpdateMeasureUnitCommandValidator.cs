/*
 * Checks an update-measure-unit command: it needs a non-empty Id and a non-blank name of at most
 * 200 characters, and the repository must find no clash for that name.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.MeasureUnit;

public class UpdateMeasureUnitCommandValidator : AbstractValidator<UpdateMeasureUnitCommand>
{
    public UpdateMeasureUnitCommandValidator(IUnitOfWork unitOfWork)
    {

        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف وحدة القياس مطلوب");

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم وحدة القياس مطلوب")
            .MaximumLength(200).WithMessage("اسم وحدة القياس يجب ألا يتجاوز 200 حرف");

        // The rule targets the whole command because the repository check takes both the Id and
        // the name; it is skipped for blank names.
        RuleFor(x => x)
            .MustAsync(async (cmd, ct) =>
                !await unitOfWork.MeasureUnit.IsExistAsync(cmd.Id, cmd.Input.Name))
            .When(x => !string.IsNullOrWhiteSpace(x.Input.Name))
            .WithMessage("اسم وحدة القياس موجود مسبقاً");


    }


}
