/*
 * Adds nothing to BaseValidation: it only hands the current user to the base class and inherits
 * its permission checks.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.AccountingReports
{
    public class AccountingReportValidation : BaseValidation
    {
        public AccountingReportValidation(ICurrentUser user) : base(user)
        {
        }
    }
}
