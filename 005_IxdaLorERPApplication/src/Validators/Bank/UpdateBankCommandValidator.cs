/*
 * Validates a bank update: the Id must be set, and the new name is required and capped at 100
 * characters. A non-empty name also goes through an asynchronous duplicate check that receives the
 * Id as well.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Bank.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Bank
{
    public class UpdateBankCommandValidator : AbstractValidator<UpdateBankCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateBankCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty()
                    .WithMessage("معرف البنك مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty()
                    .WithMessage("اسم البنك مطلوب")
                .MaximumLength(100)
                    .WithMessage("اسم البنك يجب ألا يتجاوز 100 حرف");

            When(x => !string.IsNullOrEmpty(x.Input.Name), () =>
            {
                // Targets the whole request so the lambda can pass both Id and Name to the
                // repository; a failure here is reported against the request, not the Name
                // property.
                RuleFor(x => x)
                    .MustAsync(async (req, ct) =>
                    {
                        return !await _unitOfWork.Banks.IsExistAsync(req.Id, req.Input.Name, ct);
                    })
                    .WithMessage("اسم البنك موجود مسبقاً");
            });
        }
    }
}
