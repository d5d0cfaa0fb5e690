/*
 * Validates a new item damage record: its date may not fall after today, and a positive record
 * number must not already be used by another damage record.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.ItemDamage.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.ItemDamage
{
    public class CreateItemDamageCommandValidator : AbstractValidator<CreateItemDamageCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        public CreateItemDamageCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            // Compares calendar days on the local clock, so any time today passes while tomorrow
            // at midnight fails.
            RuleFor(x => x.Input.Date)
                .Must(d => d.Date <=  DateTime.Now.Date)
                .WithMessage("تاريخ الإتلاف لا يمكن أن يكون في المستقبل");

            RuleFor(x => x.Input.Number)
                .MustAsync(async (number, ct) =>  !await _unitOfWork.ItemDamages.IsDamageExistAsync(number))
                .WithMessage("رقم عملية الإتلاف موجود مسبقاً")
                .When(x => x.Input.Number > 0);
        }
    }

   
}
