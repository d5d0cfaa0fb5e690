using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Update;

namespace IxdaLor.ERP.Application.Validators.ManualRecoveredSale
{
    /// <summary>
    /// Validator لتحديث فاتورة مسترد يدوية
    /// </summary>
    public class UpdateManualRecoveredSaleCommandValidator : AbstractValidator<UpdateManualRecoveredSaleCommand>
    {
        /// <summary>
        /// إنشاء تحقق من بيانات تحديث فاتورة المسترد اليدوية
        /// </summary>
        public UpdateManualRecoveredSaleCommandValidator()
        {
            // Only the Id is checked here, so the invoice number is not validated or checked for
            // duplicates on update.
            RuleFor(x => x.Id)
                .NotEqual(Guid.Empty).WithMessage("معرّف فاتورة المسترد مطلوب");

        }
    }
}
