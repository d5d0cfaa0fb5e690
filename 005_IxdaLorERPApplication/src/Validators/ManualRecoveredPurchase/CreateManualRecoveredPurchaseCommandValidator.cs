/*
 * Validates creation of a manual recovered-purchase invoice: its number must be greater than zero
 * and must not already exist, which is checked asynchronously through the injected unit of work's
 * repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ManualRecoveredPurchase
{
    public class CreateManualRecoveredPurchaseCommandValidator : AbstractValidator<CreateManualRecoveredPurchaseCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateManualRecoveredPurchaseCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            // يجب أن يكون الرقم أكبر من صفر
            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المسترد يجب أن يكون أكبر من صفر");

            // يجب أن لا يكون الرقم موجوداً مسبقاً
            RuleFor(x => x.Input.Number)
                .MustAsync(async (number, ct) =>
                {
                    // Reached only when Number > 0, so a zero or negative number never hits the
                    // repository; for example, Number 0 yields just the "greater than zero" error,
                    // not two errors.
                    var exists = await _unitOfWork.ManualRecoveredPurchases.IsNumberExistAsync(number);
                    return !exists;
                })
                .WithMessage("رقم فاتورة المسترد موجود مسبقاً")
                .When(x => x.Input.Number > 0);
        }
    }
}
