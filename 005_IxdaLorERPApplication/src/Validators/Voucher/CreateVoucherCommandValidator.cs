/*
 * Validates a create-voucher command. Number and Value must be positive, Paid and Discount
 * non-negative, and both account ids non-empty. It then asks the unit of work whether a voucher
 * with the same number and type exists and rejects the command if it does. Messages are in Arabic.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Voucher;

namespace IxdaLor.ERP.Application.Validators.Voucher;

public class CreateVoucherCommandValidator : AbstractValidator<CreateVoucherCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    public CreateVoucherCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
        RuleFor(x => x.Input.Number)
            .GreaterThan(0)
            .WithMessage("رقم السند يجب أن يكون أكبر من صفر");

        RuleFor(x => x.Input.Value)
            .GreaterThan(0)
            .WithMessage("قيمة السند يجب أن تكون أكبر من صفر");

        RuleFor(x => x.Input.Paid)
            .GreaterThanOrEqualTo(0)
            .WithMessage("المدفوع لا يمكن أن يكون سالباً");

        RuleFor(x => x.Input.Discount)
            .GreaterThanOrEqualTo(0)
            .WithMessage("الخصم لا يمكن أن يكون سالباً");

        RuleFor(x => x.Input.TargetAccountId)
            .NotEqual(Guid.Empty)
            .WithMessage("يجب اختيار الحساب");

        RuleFor(x => x.Input.PaymentAccountId)
            .NotEqual(Guid.Empty)
            .WithMessage("يجب اختيار طريقة الدفع");

        // The repository is queried only when Number is above zero, so a zero or negative number
        // reports just the range error. For example, Number 5 with a type that already has voucher
        // 5 fails.
        RuleFor(x => x.Input)
    .MustAsync(async (input, ct) =>
    {
        var exists = await _unitOfWork.Vouchers.IsExistAsync(input.Number, input.Type);
        return !exists; // invalid if exists
    })
    .WithMessage("رقم السند موجود مسبقاً")
    .When(x => x.Input.Number > 0);

    }
}
