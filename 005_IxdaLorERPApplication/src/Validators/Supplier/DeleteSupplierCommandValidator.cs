/*
 * Rejects a delete-supplier command whose Id is null, empty or its type's default value, without
 * any repository lookup.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Supplier.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Supplier
{
    public class DeleteSupplierCommandValidator : AbstractValidator<DeleteSupplierCommand>
    {
        public DeleteSupplierCommandValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage("معرف المورد مطلوب");
        }
    }
}
