/*
 * Checks a payment-method creation command with FluentValidation before it is handled. The bank id
 * must not be Guid.Empty, and the name and bank account number must not be empty. The name and the
 * account number are also each checked for uniqueness through the payment-method repository of the
 * injected unit of work.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
using System;

namespace IxdaLor.ERP.Application.Validators.PaymentMethods
{
    public class CreatePaymentMethodCommandValidator : AbstractValidator<CreatePaymentMethodCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// The unit of work is kept in a field so that the async lambdas can reach the repository
        /// when validation runs.
        /// </summary>
        public CreatePaymentMethodCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            RuleFor(x => x.BankId)
                .NotEqual(Guid.Empty).WithMessage("يجب اختيار المصرف");

            RuleFor(x => x.Input.Name)
               .NotEmpty().WithMessage("اسم طريقة الدفع مطلوب");

            RuleFor(x => x.Input.BankAccountNumber)
               .NotEmpty().WithMessage("رقم الحساب البنكي مطلوب");

            // The uniqueness check runs only for a non-empty name. An empty name gets only the
            // required-field message and causes no repository lookup.
            When(x => !string.IsNullOrEmpty(x.Input.Name), () =>
            {
                RuleFor(x => x.Input.Name)
                    .MustAsync(async (name, ct) =>
                        !await _unitOfWork.PaymentMethods.IsExistAsync(name))
                        .WithMessage("اسم طريقة الدفع موجود مسبقاً");
            });


            When(x => !string.IsNullOrEmpty(x.Input.BankAccountNumber), () =>
            {
                RuleFor(x => x.Input.BankAccountNumber)
                    .MustAsync(async (num, ct) =>
                        !await _unitOfWork.PaymentMethods.IsNumberExist(num))
                        .WithMessage("رقم الحساب البنكي موجود مسبقاً");
            });
        }
    }

   
}
