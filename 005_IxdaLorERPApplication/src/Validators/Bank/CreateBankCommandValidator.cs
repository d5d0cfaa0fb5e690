/*
 * Validates a create-bank request: the name is required, at most 100 characters long, and must not
 * match an existing bank, which is checked asynchronously through the bank repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Bank
{
    public class CreateBankCommandValidator : AbstractValidator<CreateBankCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public CreateBankCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
                .NotEmpty()
                    .WithMessage("اسم البنك مطلوب")
                .MaximumLength(100)
                    .WithMessage("اسم البنك يجب ألا يتجاوز 100 حرف");

            // Only an empty name skips the uniqueness query; a 150-character name still reaches
            // the repository while also failing the length rule.
            When(x => !string.IsNullOrEmpty(x.Input.Name), () =>
            {
                RuleFor(x => x.Input.Name)
                    .MustAsync(async (name, ct) =>
                    {
                        return !await _unitOfWork.Banks.IsExistAsync(name, ct);
                    })
                    .WithMessage("اسم البنك موجود مسبقاً");
            });
        }
    }
}
