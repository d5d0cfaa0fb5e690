/*
 * Validates a create-transfer-voucher command. The number and value must be positive, the paid
 * amount non-negative, and both account ids set. A positive number is also checked asynchronously
 * against existing vouchers through the unit of work.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.TransferVoucher.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
namespace IxdaLor.ERP.Application.Validators.TransferVoucher
{
    public class CreateTransferVoucherCommandValidator : AbstractValidator<CreateTransferVoucherCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateTransferVoucherCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            RuleFor(x => x.Input.Number).GreaterThan(0).WithMessage("رقم السند يجب أن يكون أكبر من صفر");
            RuleFor(x => x.Input.Value).GreaterThan(0).WithMessage("قيمة السند يجب أن تكون أكبر من صفر");
            RuleFor(x => x.Input.Paid).GreaterThanOrEqualTo(0).WithMessage("المدفوع لا يمكن أن يكون سالباً");
            // NotEqual(Guid.Empty) rejects an account id left at its default, which is how an
            // unchosen account would arrive.
            RuleFor(x => x.Input.TargetAccountId).NotEqual(Guid.Empty).WithMessage("يجب اختيار الحساب");
            RuleFor(x => x.Input.PaymentAccountId).NotEqual(Guid.Empty).WithMessage("يجب اختيار طريقة الدفع");

            When(x => x.Input.Number > 0, () =>
            {
                // Targets Input rather than Number so the lookup can pass Number together with
                // Type. The duplicate error is therefore reported against Input.
                RuleFor(x => x.Input)
                    .MustAsync(async (input, ct) => !await _unitOfWork.TransferVouchers.IsExistAsync(input.Number, input.Type))
                    .WithMessage("رقم السند موجود مسبقاً");
            });
        }
    }
}
