/*
 * Validates an update to a marketer. Id, name, street and marketing area must be present, the name
 * is capped at 200 characters, and the number must be positive. Three further rules query the
 * Marketers repository, passing the marketer's Id together with the number, card number or
 * passport number to check for duplicates. Each query is awaited, so the validator has to be run
 * through ValidateAsync.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Marketer
{
    public class UpdateMarketerCommandValidator : AbstractValidator<UpdateMarketerCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateMarketerCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرّف المسوّق مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم المسوّق مطلوب")
                .MaximumLength(200).WithMessage("اسم المسوّق يجب ألا يتجاوز 200 حرف");

            RuleFor(x => x.Input.Number)
                .GreaterThan(0).WithMessage("رقم المسوّق يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Input.StreetId)
                .NotEmpty().WithMessage("الشارع مطلوب");

            RuleFor(x => x.Input.MarketingAreaId)
                .NotEmpty().WithMessage("منطقة التسويق مطلوبة");

            // هذا التحقق يُنفَّذ فقط إذا كان الرقم > 0
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    var isExist = await _unitOfWork.Marketers.IsExist(cmd.Id, cmd.Input.Number);
                    return !isExist;
                })
                .When(x => x.Input.Number > 0)
                .WithMessage("رقم المسوّق موجود مسبقاً");

            // التحقق من عدم وجود رقم بطاقة مسجل مسبقاً لمسوق آخر
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    var isExist = await _unitOfWork.Marketers.IsExistByCardNumber(cmd.Id, cmd.Input.CardNumber);
                    return !isExist;
                })
                .When(x => !string.IsNullOrWhiteSpace(x.Input.CardNumber))
                .WithMessage("رقم البطاقة موجود مسبقاً");

            // التحقق من عدم وجود رقم جواز سفر مسجل مسبقاً لمسوق آخر
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                {
                    var isExist = await _unitOfWork.Marketers.IsExistByPassportNumber(cmd.Id, cmd.Input.PassportNumber);
                    return !isExist;
                })
                .When(x => !string.IsNullOrWhiteSpace(x.Input.PassportNumber))
                .WithMessage("رقم جواز السفر موجود مسبقاً");
        }
    }
}
