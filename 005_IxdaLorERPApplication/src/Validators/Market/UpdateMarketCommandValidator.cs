/*
 * Validates a market-update command with the same name, number and street rules as creation, plus
 * a required Id, then checks number uniqueness using the command's own Id.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Market.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Market;

public class UpdateMarketCommandValidator : AbstractValidator<UpdateMarketCommand>
{
    private readonly IUnitOfWork _unitOfWork;

    public UpdateMarketCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرّف السوق مطلوب");

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم السوق مطلوب")
            .MaximumLength(200).WithMessage("اسم السوق يجب ألا يتجاوز 200 حرف");

        RuleFor(x => x.Input.Number)
            .GreaterThan(0).WithMessage("رقم السوق يجب أن يكون أكبر من صفر");

        RuleFor(x => x.Input.StreetId)
            .NotEmpty().WithMessage("الشارع مطلوب");

        // Targets the whole command so the lambda can read both Id and Input.Number, so a failure
        // is reported against the command rather than the number field; skipped for non-positive
        // numbers.
        RuleFor(x => x)
            .MustAsync(async (cmd, ct) =>
            {
                var exists = await _unitOfWork.Markets.IsExist(cmd.Id, cmd.Input.Number);
                return !exists;
            }).When(x => x.Input.Number > 0)
            .WithMessage("رقم السوق موجود مسبقاً");
    }
}
