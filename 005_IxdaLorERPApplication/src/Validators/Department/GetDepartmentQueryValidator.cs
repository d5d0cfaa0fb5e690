/*
 * Rejects a get-department query whose Id is null or the default value of its type; no other rule
 * applies.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartment;

namespace IxdaLor.ERP.Application.Validators.Department
{
    public class GetDepartmentQueryValidator : AbstractValidator<GetDepartmentQuery>
    {
        public GetDepartmentQueryValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage("معرف الفرع مطلوب");
        }
    }
}
