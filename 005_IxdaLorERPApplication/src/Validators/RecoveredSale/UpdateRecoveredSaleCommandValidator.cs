/*
 * Validates a command that updates a recovered sale. It requires a non-empty Id and a positive
 * number, and makes no database uniqueness check.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.RecoveredSale
{
    public class UpdateRecoveredSaleCommandValidator : AbstractValidator<UpdateRecoveredSaleCommand>
    {
        public UpdateRecoveredSaleCommandValidator()
        {
            RuleFor(x => x.Input.Id)
                .NotEqual(Guid.Empty).WithMessage("معرّف فاتورة المرتجع مطلوب");

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المرتجع يجب أن يكون أكبر من صفر");
        }
    }
}
