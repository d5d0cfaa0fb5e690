/*
 * How commission decimals are handled, stored as a byte; NoAction is 0, the value of an unset
 * field.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;

public enum CommissionDecimal : byte

{
    [Title("NoAction")]
    NoAction = 0,

    [Title("IncreaseToValidDecimal")]
    IncreaseToValidDecimal = 1,

    [Title("IncreaseToValidInteger")]
    IncreaseToValidInteger = 2
}
