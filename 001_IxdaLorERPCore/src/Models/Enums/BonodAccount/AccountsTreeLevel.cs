/*
 * Depth levels of the accounts tree, First to Sixth at 1 to 6, each with a Title key.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

public enum AccountsTreeLevel
{
    [Title("FirstLevel")]
    FirstLevel = 1,

    [Title("SecondLevel")]
    SecondLevel = 2,

    [Title("ThirdLevel")]
    ThirdLevel = 3,

    [Title("FourthLevel")]
    FourthLevel = 4,

    [Title("FifthLevel")]
    FifthLevel = 5,

    [Title("SixthLevel")]
    SixthLevel = 6,
    /// <summary>
    /// ClassNumber continues at 7 and None ends at 13, so an unset value of 0 matches no member.
    /// </summary>
    [Title("ClassNumber")] ClassNumber,
    [Title("HeadNumber")] HeadNumber,
    [Title("SubHeadNumber")] SubHeadNumber,
    [Title("DetailNumber")] DetailNumber,
    [Title("PurposeNumber")] PurposeNumber,
    [Title("SubPurpose")] SubPurpose,
    [Title("None")] None,
}
