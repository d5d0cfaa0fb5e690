/*
 * Checks an update-payment-method command: the Id and BankId must not be Guid.Empty, and the name
 * and bank account number must be non-blank. Then two repository lookups, each given the Id, check
 * whether the name or the account number is already taken.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.PaymentMethods.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.PaymentMethods;

public class UpdatePaymentMethodCommandValidator : AbstractValidator<UpdatePaymentMethodCommand>
{

    private readonly IUnitOfWork _unitOfWork;
    public UpdatePaymentMethodCommandValidator(IUnitOfWork unitOfWork)
	{
        _unitOfWork = unitOfWork;
        RuleFor(x => x.Id)
                   .NotEqual(Guid.Empty)
                   .WithMessage("معرّف طريقة الدفع مطلوب");

        RuleFor(x => x.BankId)
           .NotEqual(Guid.Empty).WithMessage("يجب اختيار المصرف");

        RuleFor(x => x.Input.Name)
           .NotEmpty().WithMessage("اسم طريقة الدفع مطلوب");

        RuleFor(x => x.Input.BankAccountNumber)
           .NotEmpty().WithMessage("رقم الحساب البنكي مطلوب");

        // The name lookup runs only when the name is non-empty and the Id is set. A command with
        // an empty Id therefore gets only the Id error and makes no database call.
        When(x => !string.IsNullOrEmpty(x.Input.Name) && x.Id != Guid.Empty, () =>
        {
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                    !await _unitOfWork.PaymentMethods.IsExistAsync(cmd.Id, cmd.Input.Name))
                .WithMessage("اسم طريقة الدفع موجود مسبقاً");
        });

        // The account-number lookup uses the same guard as the name lookup but is a separate rule.
        // Both can fail on one request, so both duplicate messages can be returned together.
        When(x => !string.IsNullOrEmpty(x.Input.BankAccountNumber) && x.Id != Guid.Empty, () =>
        {
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) =>
                    !await _unitOfWork.PaymentMethods.IsNumberExist(cmd.Id, cmd.Input.BankAccountNumber))
                .WithMessage("رقم الحساب البنكي موجود مسبقاً");
        });

    }
}
