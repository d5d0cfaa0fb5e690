/*
 * Validates an update command for a fast menu: the Id is required, the name is required and at
 * most 100 characters, and a duplicate-name check runs through the unit of work's fast menu
 * repository each time validation runs.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.FastMenu
{
    public class UpdateFastMenuCommandValidator : AbstractValidator<UpdateFastMenuCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public UpdateFastMenuCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty()
                .WithMessage("معرف القائمة السريعة مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty()
                .WithMessage("اسم القائمة السريعة مطلوب")
                .MaximumLength(100)
                .WithMessage("اسم القائمة السريعة يجب ألا يتجاوز 100 حرف");

            // Validates the whole command so Id and name reach the lookup together; a true result
            // fails the rule, and null or empty names skip it.
            RuleFor(x => x)
                .MustAsync(async (req, ct) =>
            {
                return !await _unitOfWork.FastMenu.IsExistAsync(req.Id, req.Input.Name);
            }).WithMessage("اسم القائمة السريعة موجود مسبقاً")
            .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
