/*
 * Adds no checks of its own; only the current user is passed to BaseValidation.
 */
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.CustomerCommissions
{
    public class CommissionValidation : BaseValidation
    {
        public CommissionValidation(Contracts.ICurrentUser user) : base(user)
        {
        }
    }
}
