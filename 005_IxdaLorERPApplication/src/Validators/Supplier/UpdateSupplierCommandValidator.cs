/*
 * Validates an update-supplier command with the same field rules as creation plus a required Id.
 * Its two uniqueness checks pass the command's own Id together with the name or the number to the
 * repository's IsExistAsync overloads. Like the create validator, it must be run with
 * ValidateAsync.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;
namespace IxdaLor.ERP.Application.Validators.Supplier
{
    public class UpdateSupplierCommandValidator : AbstractValidator<UpdateSupplierCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public UpdateSupplierCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            RuleFor(x => x.Id).NotEmpty().WithMessage("معرف المورد مطلوب");
            RuleFor(x => x.Input.Name).NotEmpty().WithMessage("اسم المورد مطلوب").MaximumLength(200).WithMessage("اسم المورد يجب ألا يتجاوز 200 حرف");
            RuleFor(x => x.Input.Number).GreaterThan(0).WithMessage("رقم المورد يجب أن يكون أكبر من صفر");
            RuleFor(x => x.Input.Classification).IsInEnum().WithMessage("تصنيف المورد غير صحيح");
            RuleFor(x => x.Input.StreetId).NotEmpty().WithMessage("الشارع مطلوب");

            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                // The rule targets the whole command rather than Input.Name so the lambda can read
                // both Id and Name. As a result, a failure is not attached to the Name property
                // path.
                RuleFor(x => x)
                    .MustAsync(async (req, ct) => !await _unitOfWork.Suppliers.IsExistAsync(req.Id, req.Input.Name))
                    .WithMessage("اسم المورد موجود مسبقاً");
            });

            When(x => x.Input.Number > 0, () =>
            {
                // Same whole-command targeting as the name check, pairing Id with Number. The When
                // guard keeps zero or negative numbers away from the query.
                RuleFor(x => x)
                    .MustAsync(async (req, ct) => !await _unitOfWork.Suppliers.IsExistAsync(req.Id, req.Input.Number))
                    .WithMessage("رقم المورد موجود مسبقاً");
            });
        }
    }
}
