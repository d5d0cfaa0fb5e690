/*
 * Declares an empty helper class that has only a parameterless constructor.
 */
namespace IxdaLor.ERP.Core.Helpers.Accounting
{
    public class AccountHelper
    {
        public AccountHelper()
        { }
    }
}
