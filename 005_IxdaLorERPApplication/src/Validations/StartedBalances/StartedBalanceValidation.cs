/*
 * Passes the current user to the base validation and defines no further rules.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.StartedBalances
{
    public class StartedBalanceValidation : BaseValidation
    {
        public StartedBalanceValidation(ICurrentUser user) : base(user) { }
    }
}
