/*
 * Holds one account's tree number, name, type and active flag, with no behaviour.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Helpers.Accounting
{
    public class AccountData
    {
        public string AccountsTreeNumber { get; set; }
        public string Name { get; set; }
        public AccountType AccountType { get; set; }
        public bool IsActive { get; set; }
    }
}
