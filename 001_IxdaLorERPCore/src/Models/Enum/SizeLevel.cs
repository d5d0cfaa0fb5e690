/*
 * Size levels: First and Second are 1 and 2, then None continues at 3, so None is not the zero
 * value.
 */
namespace IxdaLor.ERP.Core.Models.Enum;

public enum SizeLevel
{
    [Title("First")]
    Onelevel = 1,
    [Title("Second")]
    Towlevel = 2,
    [Title("None")] None,
    [Title("Box")] Box,
    [Title("Pice")] Pice,
    [Title("Big")] Big,
    [Title("Small")] Small,
    [Title("small_size")] small_size,
    [Title("large_size")] large_size,
}
