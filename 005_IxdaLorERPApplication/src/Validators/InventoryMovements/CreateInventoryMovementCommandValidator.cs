/*
 * Validates a new inventory movement: both source and destination inventory ids must be set to a
 * non-empty Guid, and a positive movement number must not already be recorded.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.InventoryMovements.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.InventoryMovements
{
    public class CreateInventoryMovementCommandValidator : AbstractValidator<CreateInventoryMovementCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public CreateInventoryMovementCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.FromInventoryId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار مخزن المصدر");

            RuleFor(x => x.Input.ToInventoryId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار مخزن الوجهة");

            // Zero or negative numbers skip the lookup and pass; a number such as 15 passes only
            // if no movement with it exists.
            RuleFor(x => x.Input.Number)
                .MustAsync(async (number, ct) =>  !await _unitOfWork.InventoryMovements.IsExistAsync( number))
                .WithMessage("رقم المناقلة موجود مسبقاً")
                .When(x => x.Input.Number > 0);
        }
    }

   
}
