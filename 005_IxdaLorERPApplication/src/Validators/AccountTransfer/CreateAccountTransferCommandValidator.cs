/*
 * Checks a create-transfer request before it is handled: the voucher number and value must be
 * positive, both account ids must be set and must differ, and the number must not already belong
 * to a stored transfer. The duplicate-number rule queries the unit of work asynchronously, so the
 * validator has to be run through ValidateAsync.
 */
using System;
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.AccountTransfer.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.AccountTransfer
{
    public class CreateAccountTransferCommandValidator : AbstractValidator<CreateAccountTransferCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateAccountTransferCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Number)
                .GreaterThan(0)
                    .WithMessage("رقم السند يجب أن يكون أكبر من صفر");

            RuleFor(x => x.Input.Value)
                .GreaterThan(0)
                    .WithMessage("قيمة السند يجب أن تكون أكبر من صفر");

            RuleFor(x => x.Input.DebitAccountId)
                .NotEqual(Guid.Empty)
                    .WithMessage("يجب اختيار الحساب المدين");

            RuleFor(x => x.Input.CreditAccountId)
                .NotEqual(Guid.Empty)
                    .WithMessage("يجب اختيار الحساب الدائن");

            // Guarded so that two unset accounts, both Guid.Empty and therefore equal, report only
            // the two selection errors rather than a third same-account error.
            When(x => x.Input.DebitAccountId != Guid.Empty && x.Input.CreditAccountId != Guid.Empty, () =>
            {
                RuleFor(x => x.Input)
                    .Must(input => input.DebitAccountId != input.CreditAccountId)
                    .WithMessage("لا يمكن التحويل من حساب إلى نفسه — اختر حسابين مختلفين");
            });

            // Skips the database lookup for a number of 0 or less, which already fails the
            // positive-number rule.
            When(x => x.Input.Number > 0, () =>
            {
                RuleFor(x => x.Input.Number)
                    .MustAsync(async (number, ct) =>
                    {
                        return !await _unitOfWork.AccountTransfers.IsExistAsync(number);
                    })
                    .WithMessage("رقم السند موجود مسبقاً");
            });
        }
    }
}
