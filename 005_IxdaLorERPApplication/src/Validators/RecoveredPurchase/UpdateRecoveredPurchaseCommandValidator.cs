/*
 * Validates a command that updates a recovered purchase. The Id must not be the empty Guid and the
 * number must be positive. No uniqueness lookup is made, so no repository is needed.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.RecoveredPurchase
{
    public class UpdateRecoveredPurchaseCommandValidator : AbstractValidator<UpdateRecoveredPurchaseCommand>
    {
        public UpdateRecoveredPurchaseCommandValidator()
        {
            RuleFor(x => x.Input.Id)
                .NotEqual(Guid.Empty).WithMessage("معرّف فاتورة المرتجع مطلوب");

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المرتجع يجب أن يكون أكبر من صفر");
        }
    }
}
