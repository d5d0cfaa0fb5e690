/*
 * Claims menu view choices; Main is implicitly 2, after the two explicit values.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;

public enum ClaimsMenuViewType
{
    [Title("ClaimsMenuView")]
    ClaimsMenuView = 0,
    [Title("ClaimsMenuOutOfDataView")]
    ClaimsMenuOutOfDataView = 1,
    [Title("Main")] Main,
}
