/*
 * Validates an update-department command with the same name rules as creation (required, at most
 * 1000 characters) plus a required Id. The two rules run independently, so both errors can be
 * reported together.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.Department
{
    public class UpdateDepartmentCommandValidator : AbstractValidator<UpdateDepartmentCommand>
    {
        public UpdateDepartmentCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الفرع مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الفرع مطلوب")
                .MaximumLength(1000).WithMessage("اسم الفرع يجب ألا يتجاوز 1000 حرف");
        }
    }
}
