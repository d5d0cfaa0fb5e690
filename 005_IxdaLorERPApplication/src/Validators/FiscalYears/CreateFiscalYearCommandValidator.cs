/*
 * Validates a fiscal-year create command: code required, at most 20 characters and unused; both
 * dates required, with the end strictly after the start.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.FiscalYears;

public class CreateFiscalYearCommandValidator : AbstractValidator<CreateFiscalYearCommand>
{
    private readonly IUnitOfWork _unitOfWork;

    public CreateFiscalYearCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Code)
            .NotEmpty().WithMessage("رمز السنة المالية مطلوب")
            .MaximumLength(20).WithMessage("رمز السنة المالية يجب ألا يتجاوز 20 حرف");

        RuleFor(x => x.StartDate)
            .NotEmpty().WithMessage("تاريخ البداية مطلوب");

        // GreaterThan is strict, so an end date equal to the start date fails; both rules in this
        // chain run, so a missing end date can report two errors.
        RuleFor(x => x.EndDate)
            .NotEmpty().WithMessage("تاريخ النهاية مطلوب")
            .GreaterThan(x => x.StartDate).WithMessage("تاريخ النهاية يجب أن يكون بعد تاريخ البداية");

        RuleFor(x => x.Code)
            .MustAsync(async (code, ct) => !await _unitOfWork.FiscalYears.CodeExistsAsync(code))
            .WithMessage("رمز السنة المالية موجود مسبقاً")
            .When(x => !string.IsNullOrEmpty(x.Code));
    }
}
