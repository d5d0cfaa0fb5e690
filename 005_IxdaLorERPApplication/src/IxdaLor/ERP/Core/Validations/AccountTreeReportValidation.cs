/*
 * Permission check for the account tree report, taking its user from ApplicationParameters and
 * adding nothing to BaseValidation.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Validations;

public class AccountTreeReportValidation : BaseValidation
{
    public AccountTreeReportValidation(ApplicationParameters parameters)
        : base(parameters.CurrentUser)
    {

    }
}
