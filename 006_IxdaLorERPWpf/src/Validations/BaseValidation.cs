/*
 * Holds a Response that only subclasses can set and a SharesValidation created per instance.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Wpf.Validations
{
    public class BaseValidation
    {
        public Response Response { get; protected set; }
        public SharesValidation Validator
        {
            get;
        } = new SharesValidation();
    }
}
