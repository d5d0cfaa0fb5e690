/*
 * Rejects a delete-department command whose Id is null or the default value of its type; nothing
 * else is checked.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Department.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Department
{
    public class DeleteDepartmentCommandValidator : AbstractValidator<DeleteDepartmentCommand>
    {
        public DeleteDepartmentCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الفرع مطلوب");
        }
    }
}
