/*
 * Permission check for the sales report that adds nothing to BaseValidation.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Core.Validations;

public class SalesReportValidation : BaseValidation
{
    public SalesReportValidation(ICurrentUser user)
        : base(user)
    {

    }
}
