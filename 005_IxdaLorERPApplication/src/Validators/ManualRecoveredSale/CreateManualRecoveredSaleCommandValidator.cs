/*
 * Validates a command that creates a manual recovered sale. Input.Number must be positive and must
 * not already belong to a stored sale. The uniqueness check awaits the ManualRecoveredSales
 * repository through the unit of work, so the validator must be run with ValidateAsync.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ManualRecoveredSale
{
    /// <summary>
    /// Validator لإنشاء فاتورة مسترد يدوية جديدة
    /// </summary>
    public class CreateManualRecoveredSaleCommandValidator : AbstractValidator<CreateManualRecoveredSaleCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// إنشاء تحقق من بيانات إنشاء فاتورة المسترد اليدوية
        /// </summary>
        public CreateManualRecoveredSaleCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم فاتورة المسترد يجب أن يكون أكبر من صفر");

            // التحقق من عدم تكرار رقم الفاتورة
            When(x => x.Input.Number > 0, () =>
            {
                // The When guard is needed because a failed GreaterThan does not stop later rules.
                // For a Number of 0, only the positive-number message is returned and the database
                // is not queried.
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, ct) =>
                    {
                        var isExist = await _unitOfWork.ManualRecoveredSales.IsNumberExistAsync(number);
                        return !isExist;
                    })
                    .WithMessage("رقم فاتورة المسترد موجود مسبقاً");
            });
        }
    }
}
