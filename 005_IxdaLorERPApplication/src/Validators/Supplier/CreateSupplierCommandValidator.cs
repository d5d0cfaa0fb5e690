/*
 * Checks a create-supplier command before it is handled. Field rules on name, number,
 * classification and street sit alongside two MustAsync uniqueness checks, which query the
 * supplier repository through the injected unit of work. Because of those async rules,
 * FluentValidation requires ValidateAsync rather than Validate.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
namespace IxdaLor.ERP.Application.Validators.Supplier
{
    public class CreateSupplierCommandValidator : AbstractValidator<CreateSupplierCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateSupplierCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name).NotEmpty().WithMessage("اسم المورد مطلوب").MaximumLength(200).WithMessage("اسم المورد يجب ألا يتجاوز 200 حرف");
            RuleFor(x => x.Input.Number).GreaterThan(0).WithMessage("رقم المورد يجب أن يكون أكبر من صفر");
            RuleFor(x => x.Input.Classification).IsInEnum().WithMessage("تصنيف المورد غير صحيح");
            RuleFor(x => x.Input.StreetId).NotEmpty().WithMessage("الشارع مطلوب");

            // The name lookup is only registered under this condition, so an empty or whitespace
            // name reports just the required-field error and never reaches the repository.
            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                RuleFor(x => x.Input.Name)
                    .MustAsync(async (name, ct) => !await _unitOfWork.Suppliers.IsExistAsync(name))
                    .WithMessage("اسم المورد موجود مسبقاً");
            });

            // A zero or negative number skips the uniqueness query, since GreaterThan(0) already
            // reports it.
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, ct) => !await _unitOfWork.Suppliers.IsExistAsync(number))
                    .WithMessage("رقم المورد موجود مسبقاً");
            });
        }
    }
}
