/*
 * Clothing sizes, each with a Title label. None is 0, the letter sizes take 1 to 6, and the
 * numeric sizes follow.
 */
namespace IxdaLor.ERP.Core.Models.Enum.Clothes;

public enum ItemSize
{
    [Title("None")]
    None = 0,
    [Title("S")]
    S = 1,
    [Title("M")]
    M = 2,
    [Title("L")]
    L = 3,
    [Title("XL")]
    XL = 4,
    [Title("XXL")]
    XXL = 5,
    [Title("XXXL")]
    XXXL = 6,
    /// <summary>
    /// Member values are positions, not sizes: Size38 is 7, and only its label shows 38.
    /// </summary>
    [Title("38")]
    Size38 = 7,
    [Title("40")]
    Size40 = 8,
    [Title("42")]
    Size42 = 9,
    [Title("44")]
    Size44 = 10,
    [Title("46")]
    Size46 = 11,
    [Title("48")]
    Size48 = 12,
    [Title("50")]
    Size50 = 13,
    [Title("52")]
    Size52 = 14,
    [Title("54")]
    Size54 = 15,
    [Title("56")]
    Size56 = 16,
    [Title("58")]
    Size58 = 17,
    [Title("60")]
    Size60 = 18,
    /// <summary>
    /// Sizes 14 to 18 come after Size60, so their values 19 to 27 are higher than Size60's 18. Half
    /// sizes such as Size145 drop the decimal point from the member name, and the label keeps it as
    /// 14.5.
    /// </summary>
    [Title("14")]
    Size14 = 19,
    [Title("14.5")]
    Size145 = 20,
    [Title("15")]
    Size15 = 21,
    [Title("15.5")]
    Size155 = 22,
    [Title("16")]
    Size16 = 23,
    [Title("16.5")]
    Size165 = 24,
    [Title("17")]
    Size17 = 25,
    [Title("17.5")]
    Size175 = 26,
    [Title("18")]
    Size18 = 27,
}
