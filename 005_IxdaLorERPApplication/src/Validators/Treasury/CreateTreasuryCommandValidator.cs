/*
 * Validates a treasury creation command: the name must be non-blank and at most 200 characters,
 * and only a non-blank name is then looked up in the repository for an existing treasury with that
 * name.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Treasury.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Treasury
{
    public class CreateTreasuryCommandValidator : AbstractValidator<CreateTreasuryCommand>
    {
        /// <summary>
        /// Read by the uniqueness lambda each time validation runs, not during construction.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public CreateTreasuryCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الخزينة مطلوب")
                .MaximumLength(200).WithMessage("اسم الخزينة يجب ألا يتجاوز 200 حرف");

            // تحقق من عدم تكرار الاسم
            When(x => !string.IsNullOrWhiteSpace(x.Input.Name), () =>
            {
                // Fails when IsExistAsync returns true; because this rule is MustAsync, the
                // validator has to be run through ValidateAsync.
                RuleFor(x => x.Input.Name)
                    .MustAsync(async (name, ct) => !await _unitOfWork.Treasuries.IsExistAsync(name))
                    .WithMessage("اسم الخزينة موجود مسبقاً");
            });
        }
    }
}
