/*
 * Declares FluentValidation rules for updating an account transfer. The id, number, value and both
 * accounts must be set, the two accounts must differ, and the number must not already be in use
 * per the repository lookup.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.AccountTransfer;

public class UpdateAccountTransferCommandValidator : AbstractValidator<UpdateAccountTransferCommand>
{
    /// <summary>
    /// Only the asynchronous number rule uses this field, which means the validator has to be run
    /// with ValidateAsync.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// The self-transfer rule runs only when both accounts are set, since two empty ids compare
    /// equal and would add a second message beside the missing-account ones. The number lookup
    /// likewise runs only once the number and id pass their own rules.
    /// </summary>
    public UpdateAccountTransferCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Id)
            .NotEqual(Guid.Empty).WithMessage("معرّف السند مطلوب");

        RuleFor(x => x.Input.Number)
            .GreaterThan(0).WithMessage("رقم السند يجب أن يكون أكبر من صفر");

        RuleFor(x => x.Input.Value)
            .GreaterThan(0).WithMessage("قيمة السند يجب أن تكون أكبر من صفر");

        RuleFor(x => x.Input.DebitAccountId)
            .NotEqual(Guid.Empty).WithMessage("يجب اختيار الحساب المدين");

        RuleFor(x => x.Input.CreditAccountId)
            .NotEqual(Guid.Empty).WithMessage("يجب اختيار الحساب الدائن");

        // الحساب المدين لا يساوي الحساب الدائن
        RuleFor(x => x.Input)
            .Must(input => input.DebitAccountId != input.CreditAccountId)
            .WithMessage("لا يمكن التحويل من حساب إلى نفسه — اختر حسابين مختلفين")
            .When(x => x.Input.DebitAccountId != Guid.Empty
                    && x.Input.CreditAccountId != Guid.Empty);

        // تحقق القيمة الفريدة: رقم السند غير مكرر
        RuleFor(x => x)
            .MustAsync(async (cmd, ct) =>
                !await _unitOfWork.AccountTransfers.IsExistAsync(cmd.Id, cmd.Input.Number))
            .WithMessage("رقم السند موجود مسبقاً")
            .When(x => x.Input.Number > 0 && x.Id != Guid.Empty);
    }
}
