/*
 * Validates an update-voucher command with the create rules plus a non-empty Id. The
 * duplicate-number check passes the voucher's own Id along with number and type to the repository
 * and rejects the command when the repository reports a match. Messages are in Arabic.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Voucher;

public class UpdateVoucherCommandValidator : AbstractValidator<UpdateVoucherCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    public UpdateVoucherCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
        RuleFor(x => x.Id)
            .NotEqual(Guid.Empty)
            .WithMessage("معرّف السند مطلوب");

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

        // The rule targets the whole command because it needs both Id and Input. It queries the
        // repository only when Number is positive and Id is non-empty, so either invalid field
        // reports just its own error.
        RuleFor(x => x)
    .MustAsync(async (cmd, ct) =>
    {
        var exists = await _unitOfWork.Vouchers.IsExistAsync(cmd.Id, cmd.Input.Number, cmd.Input.Type);
        return !exists; // invalid if exists
    })
    .WithMessage("رقم السند موجود مسبقاً")
    .When(x => x.Input.Number > 0 && x.Id != Guid.Empty);
    }
}
