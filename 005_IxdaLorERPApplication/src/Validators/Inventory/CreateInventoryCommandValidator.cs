/*
 * Validates a new inventory request by requiring a non-blank name that no existing inventory
 * already uses.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Inventory.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Inventory
{
    public class CreateInventoryCommandValidator : AbstractValidator<CreateInventoryCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateInventoryCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;


            RuleFor(x => x.Input.Name)
           .NotEmpty().WithMessage("اسم المخزن مطلوب");

            // The When guard keeps the repository lookup from running on a null or empty name,
            // where the NotEmpty rule above already reports the error.
            RuleFor(x => x.Input.Name)
            .MustAsync(async (name, ct) =>
                !await _unitOfWork.Inventory.IsExistAsync(name))
            .WithMessage("اسم المخزن موجود مسبقاً")
            .When(x => !string.IsNullOrEmpty(x.Input.Name));
        }
    }
}
