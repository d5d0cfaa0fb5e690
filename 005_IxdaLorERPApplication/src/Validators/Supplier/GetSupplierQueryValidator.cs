/*
 * Rejects a get-supplier query whose Id is null, empty or its type's default value before any
 * handler runs.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplier;

namespace IxdaLor.ERP.Application.Validators.Supplier
{
    public class GetSupplierQueryValidator : AbstractValidator<GetSupplierQuery>
    {
        public GetSupplierQueryValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage("معرف المورد مطلوب");
        }
    }
}
