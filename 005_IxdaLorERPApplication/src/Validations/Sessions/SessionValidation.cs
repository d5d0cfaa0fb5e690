/*
 * Carries the current user into the base validation and adds no checks of its own.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Sessions
{
    public class SessionValidation : BaseValidation
    {
        public SessionValidation(ICurrentUser user) : base(user)
        {
        }
    }
}
