/*
 * Fast menu display, BuiltIn (0, the default) or Separate (1).
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;

public enum FastMenuDisplayType
{
    [Title("BuiltIn")]
    BuiltIn = 0,
    [Title("Separate")]
    Separate = 1
}
