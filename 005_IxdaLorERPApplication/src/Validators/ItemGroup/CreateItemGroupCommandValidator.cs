/*
 * Validates an item group create command: the name must be present and at most 100 characters, and
 * the item group repository must answer false when asked whether it exists.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ItemGroup
{
    public class CreateItemGroupCommandValidator : AbstractValidator<CreateItemGroupCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public CreateItemGroupCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم مجموعة الأصناف مطلوب")
                .MaximumLength(100).WithMessage("اسم مجموعة الأصناف يجب ألا يتجاوز 100 حرف");

            // Only the name is passed because a new group has no id yet; the lookup is skipped for
            // a null or empty name, which the rule above already rejects.
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, ct) =>
                {
                    return !await _unitOfWork.ItemGroups.IsExistAsync(name);
                })
                .WithMessage("اسم مجموعة الأصناف موجود مسبقاً")
                .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
