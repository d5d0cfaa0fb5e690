/*
 * Account item level, Main (1) or Branch (2), each with a Title key.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

public enum AccountItemLevel
{
    [Title("Main")]
    Main = 1,

    [Title("Branch")]
    Branch = 2,
}
