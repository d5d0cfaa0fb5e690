/*
 * Rejects a delete-category command whose Id is empty, meaning it equals its type's default value.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Category
{
    public class DeleteCategoryCommandValidator : AbstractValidator<DeleteCategoryCommand>
    {
        public DeleteCategoryCommandValidator()
        {
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الفئة مطلوب");
        }
    }
}
