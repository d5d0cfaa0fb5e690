/*
 * Validates an inventory update: the Id must not be Guid.Empty, the name must be non-blank, and
 * the repository lookup by Id and name must report no clash.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Inventory
{
    public class UpdateInventoryCommandValidator : AbstractValidator<UpdateInventoryCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateInventoryCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEqual(Guid.Empty)
                .WithMessage("معرّف المخزن مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty()
                .WithMessage("اسم المخزن مطلوب");

            // Runs only once both Id and name are present, so a missing value yields just its own
            // required-field message instead of a lookup too.
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                    !await _unitOfWork.Inventory.IsExistAsync(cmd.Id, cmd.Input.Name))
                .WithMessage("اسم المخزن موجود مسبقاً")
                .When(x => !string.IsNullOrEmpty(x.Input.Name) && x.Id != Guid.Empty);
        }
    }
}
