/*
 * Validates a create-department command: the name must not be null, empty or whitespace-only, and
 * must be at most 1000 characters. No uniqueness lookup is made, so no repository is needed.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Create;

namespace IxdaLor.ERP.Application.Validators.Department
{
    public class CreateDepartmentCommandValidator : AbstractValidator<CreateDepartmentCommand>
    {
        public CreateDepartmentCommandValidator()
        {
            RuleFor(x => x.Input.Name)
                .NotEmpty()
                .WithMessage("اسم الفرع مطلوب")
                .MaximumLength(1000)
                .WithMessage("اسم الفرع يجب ألا يتجاوز 1000 حرف");

        }
    }
}
