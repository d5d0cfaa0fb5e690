/*
 * Account nature, debtor (1) or creditor (2), so 0 matches neither.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

public enum AccountNature
{
    [Title("Debtor")]
    Debtor = 1,

    [Title("Creditor")]
    Creditor = 2,
}
