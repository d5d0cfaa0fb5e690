/*
 * Adds nothing to the base validation and only binds that behaviour to the given current user.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.UserLogs
{
    public class UserLogValidation : BaseValidation
    {
        public UserLogValidation(ICurrentUser user) : base(user)
        {

        }
    }
}
