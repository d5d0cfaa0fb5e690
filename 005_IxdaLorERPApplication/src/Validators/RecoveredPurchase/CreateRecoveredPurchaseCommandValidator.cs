/*
 * Validates a command that creates a recovered purchase. The number must be positive and a
 * purchase invoice must be chosen. A positive number must also not already exist in the
 * recovered-purchase repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.RecoveredPurchase
{
    public class CreateRecoveredPurchaseCommandValidator : AbstractValidator<CreateRecoveredPurchaseCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateRecoveredPurchaseCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المرتجع يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Input.PurchaseInvoiceId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار فاتورة الشراء");

            // The repository lookup runs only for positive numbers, so a zero or negative number
            // gets just the range error and costs no query.
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, ct) =>
                    {
                        // IsExistAsync returning true means the number is taken, so the negation
                        // fails the rule on duplicates.
                        return !await _unitOfWork.RecoveredPurchases.IsExistAsync(number);
                    })
                    .WithMessage("رقم فاتورة المرتجع موجود مسبقاً");
            });

        }
    }
}
