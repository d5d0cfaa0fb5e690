/*
 * Validates an item group update command: the id and name must be present, the name at most 100
 * characters, and the repository check on the id plus the name must come back false.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ItemGroup
{
    public class UpdateItemGroupCommandValidator : AbstractValidator<UpdateItemGroupCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public UpdateItemGroupCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف مجموعة الأصناف مطلوب");
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم مجموعة الأصناف مطلوب")
                .MaximumLength(100).WithMessage("اسم مجموعة الأصناف يجب ألا يتجاوز 100 حرف");
            // The whole request is the subject so that the id reaches the existence check
            // alongside the name; only a null or empty name skips the lookup, so a whitespace-only
            // name still runs it.
            RuleFor(x => x)
                .MustAsync(async (req, ct) =>
                {
                    return !await _unitOfWork.ItemGroups.IsExistAsync(req.Id, req.Input.Name);
                })
                .WithMessage("اسم مجموعة الأصناف موجود مسبقاً")
                .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
