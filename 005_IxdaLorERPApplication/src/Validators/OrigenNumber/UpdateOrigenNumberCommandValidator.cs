/*
 * Checks an update-origin command: it needs a non-empty Id and a non-blank name of at most 100
 * characters, then asks the repository, with the Id and the name, whether the name clashes.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.OrigenNumber.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.OrigenNumber;

public class UpdateOrigenNumberCommandValidator : AbstractValidator<UpdateOrigenNumberCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    public UpdateOrigenNumberCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف بلد المنشأ مطلوب");

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم بلد المنشأ مطلوب")
            .MaximumLength(100).WithMessage("اسم بلد المنشأ يجب ألا يتجاوز 100 حرف");

        // Null or empty names skip the lookup, but whitespace-only names still reach it. An empty
        // Id does not stop the lookup, so one request can report both errors.
        When(x => !string.IsNullOrEmpty(x.Input.Name), () =>
        {
            RuleFor(x => x)
                .MustAsync(async (req, ct) => !await _unitOfWork.
                OrigenNumbers.IsExistAsync(req.Id, req.Input.Name))
                .WithMessage("اسم بلد المنشأ موجود مسبقاً");
        });


    }
}
