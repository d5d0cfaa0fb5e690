/*
 * Validates an update to a recovered-purchase invoice only by requiring its Id to differ from
 * Guid.Empty; the number and other fields are not checked here.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.ManualRecoveredPurchase
{
    public class UpdateManualRecoveredPurchaseCommandValidator : AbstractValidator<UpdateManualRecoveredPurchaseCommand>
    {
        public UpdateManualRecoveredPurchaseCommandValidator()
        {
            // يجب أن يكون معرّف الفاتورة موجوداً
            RuleFor(x => x.Id)
                .NotEqual(Guid.Empty).WithMessage("معرّف فاتورة المسترد مطلوب");
        }
    }
}
