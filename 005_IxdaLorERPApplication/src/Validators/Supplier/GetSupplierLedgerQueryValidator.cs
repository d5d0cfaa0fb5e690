/*
 * Validates a supplier-ledger query. The supplier and both dates are required, and StartDate may
 * not be later than EndDate of the same query, so equal dates still pass as a single-day range.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplierLedger;
namespace IxdaLor.ERP.Application.Validators.Supplier
{
    public class GetSupplierLedgerQueryValidator : AbstractValidator<GetSupplierLedgerQuery>
    {
        public GetSupplierLedgerQueryValidator()
        {
            RuleFor(x => x.SupplierId).NotEmpty().WithMessage("معرف المورد مطلوب");
            RuleFor(x => x.StartDate).NotEmpty().WithMessage("تاريخ البداية مطلوب").LessThanOrEqualTo(x => x.EndDate).WithMessage("تاريخ البداية يجب أن يكون قبل تاريخ النهاية أو مساوياً له");
            RuleFor(x => x.EndDate).NotEmpty().WithMessage("تاريخ النهاية مطلوب");
        }
    }
}
