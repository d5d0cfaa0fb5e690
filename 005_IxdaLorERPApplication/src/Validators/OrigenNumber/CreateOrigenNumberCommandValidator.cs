/*
 * Checks a create-origin command: the name must be non-blank and at most 100 characters, and the
 * repository must report no existing entry with that name.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.OrigenNumber;

public class CreateOrigenNumberCommandValidator : AbstractValidator<CreateOrigenNumberCommand>
{

    /// <summary>
    /// The async lambda below reads this field each time validation runs, not when the constructor
    /// runs.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;

    public CreateOrigenNumberCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم بلد المنشأ مطلوب")
            .MaximumLength(100).WithMessage("اسم بلد المنشأ يجب ألا يتجاوز 100 حرف");

        // The guard uses IsNullOrEmpty, so a whitespace-only name fails NotEmpty and still reaches
        // the repository lookup; null or empty names skip it.
        When(x => !string.IsNullOrEmpty(x.Input.Name) , () =>
        {
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, ct) => !await _unitOfWork.
                OrigenNumbers.IsExistAsync(name))
                .WithMessage("اسم بلد المنشأ موجود مسبقاً");
        });
    }
}
