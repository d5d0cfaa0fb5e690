/*
 * Validates an update-currency command with the same name, code and exchange-rate rules used on
 * create. It adds a required Id and a duplicate-name check that also passes the currency's Id to
 * the repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Currency
{
    public class UpdateCurrencyCommandValidator : AbstractValidator<UpdateCurrencyCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateCurrencyCommandValidator(IUnitOfWork unitOfWork)
        {
            this._unitOfWork = unitOfWork;
            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف العملة مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم العملة مطلوب")
                .MaximumLength(100).WithMessage("اسم العملة يجب ألا يتجاوز 100 حرف");

            RuleFor(x => x.Input.Code)
                .NotEmpty().WithMessage("رمز العملة مطلوب")
                .MaximumLength(10).WithMessage("رمز العملة يجب ألا يتجاوز 10 أحرف");

            RuleFor(x => x.Input.ExchangeRate)
                .GreaterThan(0).WithMessage("سعر الصرف يجب أن يكون أكبر من صفر");

            // Targets the whole command because the lookup needs both Id and Input.Name. It is
            // skipped for a null or empty name, and a true result from the repository fails the
            // command with the duplicate-name message.
            RuleFor(x => x)
                .MustAsync(async (req, ct) =>
                {
                    var exists = await _unitOfWork.Currencies.IsExistAsync(req.Id, req.Input.Name);
                    return !exists;
                })
                .When(x => !string.IsNullOrEmpty(x.Input.Name))
                .WithMessage("اسم العملة موجود مسبقاً");
        }
    }

}
