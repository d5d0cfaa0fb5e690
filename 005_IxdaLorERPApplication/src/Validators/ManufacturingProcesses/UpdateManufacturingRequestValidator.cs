/*
 * Validates a request to update a manufacturing process. It repeats the create-side checks on
 * Model.Number, InventoryId and ProcessDetails and also requires a non-empty Id. The
 * duplicate-number check is asynchronous and passes both Id and number to the Manufacturings
 * repository, so ValidateAsync must be used.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Requests.ManufacturingProcesses;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ManufacturingProcesses
{
    /// <summary>
    /// Validator لطلب تحديث عملية تصنيع
    /// </summary>
    public class UpdateManufacturingRequestValidator : AbstractValidator<UpdateManufacturingRequest>
    {
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// إنشاء تحقق من بيانات تعديل عملية التصنيع
        /// </summary>
        public UpdateManufacturingRequestValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEqual(Guid.Empty).WithMessage("معرّف العملية مطلوب");

            RuleFor(x => x.Model.Number)
                .GreaterThan(0).WithMessage("رقم العملية يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Model.InventoryId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار المخزن");

            RuleFor(x => x.Model.ProcessDetails)
                .NotEmpty().WithMessage("يجب إضافة تفاصيل العملية");

            // التحقق من عدم تكرار رقم العملية (مع استثناء العملية الحالية)
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    var isExist = await _unitOfWork.Manufacturings.IsExistAsync(cmd.Id, cmd.Model.Number);
                    return !isExist;
                })
                .When(x => x.Model.Number > 0 && x.Id != Guid.Empty)
                .WithMessage("رقم العملية موجود مسبقاً");
        }
    }
}
