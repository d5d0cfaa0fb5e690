/*
 * Validates a market-creation command: name, number and street are checked in memory, then the
 * number is checked for uniqueness through the unit of work's Markets repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Market;

public class CreateMarketCommandValidator : AbstractValidator<CreateMarketCommand>
{
    private readonly IUnitOfWork _unitOfWork;

    public CreateMarketCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم السوق مطلوب")
            .MaximumLength(200).WithMessage("اسم السوق يجب ألا يتجاوز 200 حرف");

        RuleFor(x => x.Input.Number)
            .GreaterThan(0).WithMessage("رقم السوق يجب أن يكون أكبر من صفر");

        RuleFor(x => x.Input.StreetId)
            .NotEmpty().WithMessage("الشارع مطلوب");

        // Runs only for positive numbers, so a number the GreaterThan rule already rejects
        // triggers no repository query.
        RuleFor(x => x.Input.Number)
            .MustAsync(async (number, ct) =>
            {
                // Passes Guid.Empty as the Id argument, where the update validator passes the
                // command's own Id.
                var exists = await _unitOfWork.Markets.IsExist(Guid.Empty, number);
                return !exists;
            }).When(x => x.Input.Number > 0)
            .WithMessage("رقم السوق موجود مسبقاً");
    }
}
