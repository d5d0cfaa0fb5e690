/*
 * Commission calculation mode stored as a byte: UnDirect is 0, the default, and Direct is 1.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;

public enum CommissionCalculationType : byte

{
    [Title("UnDirect")]
    UnDirect = 0,

    [Title("Direct")]
    Direct = 1
}
