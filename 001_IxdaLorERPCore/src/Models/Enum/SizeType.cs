/*
 * Small or big size, valued 1 and 2, so 0 matches neither member.
 */
namespace IxdaLor.ERP.Core.Models.Enum;

public enum SizeType
{
    SmallSize=1,
    BigSize=2
}
