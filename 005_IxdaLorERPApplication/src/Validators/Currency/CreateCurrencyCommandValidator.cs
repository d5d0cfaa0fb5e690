/*
 * Validates a create-currency command. The name is required and at most 100 characters, the code
 * is required and at most 10, the exchange rate must be above zero, and the name must not already
 * exist in the currency repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Currency.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Currency
{
    public class CreateCurrencyCommandValidator : AbstractValidator<CreateCurrencyCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateCurrencyCommandValidator(IUnitOfWork unitOfWork)
        {
            this._unitOfWork = unitOfWork;
            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم العملة مطلوب")
                .MaximumLength(100).WithMessage("اسم العملة يجب ألا يتجاوز 100 حرف");

            RuleFor(x => x.Input.Code)
                .NotEmpty().WithMessage("رمز العملة مطلوب")
                .MaximumLength(10).WithMessage("رمز العملة يجب ألا يتجاوز 10 أحرف");

            // A rate of 0 or any negative value fails, while 0.5 passes.
            RuleFor(x => x.Input.ExchangeRate)
                .GreaterThan(0).WithMessage("سعر الصرف يجب أن يكون أكبر من صفر");

            // Skipped for a null or empty name, so only the required message shows. Otherwise it
            // awaits the repository lookup and fails when a match exists.
            RuleFor(x => x.Input.Name)
                 .MustAsync(async (name, ct) =>
                 {
                     var exists = await _unitOfWork.Currencies.IsExistAsync(name);
                     return !exists;
                 })
                 .When(x => !string.IsNullOrEmpty(x.Input.Name))
                 .WithMessage("اسم العملة موجود مسبقاً");
        }
    }

}
