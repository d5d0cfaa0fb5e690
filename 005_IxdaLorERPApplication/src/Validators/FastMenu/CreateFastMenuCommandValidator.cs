/*
 * Checks a fast-menu create command: the name must be present, at most 100 characters, and not
 * already stored in the FastMenu repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.FastMenu
{
    public class CreateFastMenuCommandValidator : AbstractValidator<CreateFastMenuCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateFastMenuCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم القائمة السريعة مطلوب")
                .MaximumLength(100).WithMessage("اسم القائمة السريعة يجب ألا يتجاوز 100 حرف");

            // Runs only for a non-null, non-empty name; a name of only spaces fails the first rule
            // yet still reaches the lookup.
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, ct) => !await _unitOfWork.FastMenu.IsExistAsync(name))
                .WithMessage("اسم القائمة السريعة موجود مسبقاً")
                .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
