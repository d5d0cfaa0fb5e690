/*
 * Validates a command that creates a recovered sale. The number must be positive and, when it is,
 * must not already exist among recovered sales.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.RecoveredSale
{
    public class CreateRecoveredSaleCommandValidator : AbstractValidator<CreateRecoveredSaleCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateRecoveredSaleCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المرتجع يجب أن يكون أكبر من صفر");

            // With Number at 0 this block is skipped, so only the range error is reported and no
            // repository query runs.
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, ct) =>
                    {
                        // The rule fails when IsExistAsync returns true, meaning the number is
                        // already used.
                        return !await _unitOfWork.RecoveredSales.IsExistAsync(number);
                    })
                    .WithMessage("رقم فاتورة المرتجع موجود مسبقاً");
            });

        }
    }
}
