/*
 * Checks a create-category command before it is handled: the name must be present, be at most 100
 * characters long, and not already exist according to the category repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Category
{
    public class CreateCategoryCommandValidator : AbstractValidator<CreateCategoryCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateCategoryCommandValidator(IUnitOfWork unitOfWork)
        {
            this._unitOfWork = unitOfWork;
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الفئة مطلوب")
                .MaximumLength(100).WithMessage("اسم الفئة يجب ألا يتجاوز 100 حرف");

            // This rule runs only for a non-empty name, so a missing name gives just the required
            // message and no repository query. Because the rule is asynchronous, the validator has
            // to be run through ValidateAsync.
            RuleFor(x => x.Input.Name)
                 .MustAsync(async (name, ct) =>
                 {
                     var exists = await _unitOfWork.Category.IsExistAsync(name);
                     return !exists;
                 })
                 .When(x => !string.IsNullOrEmpty(x.Input.Name))
                 .WithMessage("اسم الفئة موجود مسبقاً");
        }
    }


}
