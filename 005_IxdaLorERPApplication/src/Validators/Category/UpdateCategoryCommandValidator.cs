/*
 * Validates a category update: the Id is required, and the name is required and at most 100
 * characters long. When the name is non-empty, an asynchronous repository check runs on the Id and
 * name together.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Category.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Category
{
    public class UpdateCategoryCommandValidator : AbstractValidator<UpdateCategoryCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateCategoryCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty()
                    .WithMessage("معرف الفئة مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty()
                    .WithMessage("اسم الفئة مطلوب")
                .MaximumLength(100)
                    .WithMessage("اسم الفئة يجب ألا يتجاوز 100 حرف");

            When(x => !string.IsNullOrEmpty(x.Input.Name), () =>
            {
                // Uses the whole request as the rule target because the check needs the Id
                // alongside the Name, so this error is not keyed to the Name property.
                RuleFor(x => x)
                    .MustAsync(async (req, ct) =>
                    {
                        return !await _unitOfWork.Category.IsExistAsync(req.Id, req.Input.Name);
                    })
                    .WithMessage("اسم الفئة موجود مسبقاً");
            });
        }
    }
}
