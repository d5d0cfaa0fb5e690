/*
 * Validates a treasury update command: Id must be non-empty, the name must be non-blank and at
 * most 200 characters, and a non-blank name is checked through the repository together with the
 * Id.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Treasury
{
    public class UpdateTreasuryCommandValidator : AbstractValidator<UpdateTreasuryCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateTreasuryCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الخزينة مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الخزينة مطلوب")
                .MaximumLength(200).WithMessage("اسم الخزينة يجب ألا يتجاوز 200 حرف");

            // تحقق من عدم تكرار الاسم لخزينة أخرى
            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                // The rule targets the whole command so the predicate can pass both Id and name to
                // IsExistAsync, and a true result fails validation.
                RuleFor(x => x)
                    .MustAsync(async (cmd, ct) => !await _unitOfWork.Treasuries.IsExistAsync(cmd.Id, cmd.Input.Name))
                    .WithMessage("اسم الخزينة موجود مسبقاً");
            });
        }
    }
}
