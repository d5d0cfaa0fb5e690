/*
 * Validates a request to create a manufacturing process. Model.Number must be positive and unused,
 * an inventory must be chosen, and at least one process detail must be given. Each rule reports
 * its own message. The one lookup, against the Manufacturings repository, is awaited, so callers
 * must use ValidateAsync.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Requests.ManufacturingProcesses;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ManufacturingProcesses
{
    /// <summary>
    /// Validator لطلب إنشاء عملية تصنيع جديدة
    /// </summary>
    public class CreateManufacturingRequestValidator : AbstractValidator<CreateManufacturingRequest>
    {
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// إنشاء تحقق من بيانات عملية التصنيع
        /// </summary>
        public CreateManufacturingRequestValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Model.Number)
                .GreaterThan(0).WithMessage("رقم العملية يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Model.InventoryId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار المخزن");

            RuleFor(x => x.Model.ProcessDetails)
                .NotEmpty().WithMessage("يجب إضافة تفاصيل العملية");

            // التحقق من عدم تكرار رقم العملية
            RuleFor(x => x.Model.Number)
                .MustAsync(async (number, ct) =>
                {
                    var isExist = await _unitOfWork.Manufacturings.IsExistAsync(number);
                    return !isExist;
                })
                .When(x => x.Model.Number > 0)
                .WithMessage("رقم العملية موجود مسبقاً");
        }
    }
}
