namespace IxdaLor.ERP.Core.Models.Enum.Clothes;

public enum ItemSize
{
    /// <summary>
    /// Values are sequence codes, not sizes: Size38 is 7, Size145 is 20, and its title is 14.5. The
    /// title, not the number, gives the displayed size.
    /// </summary>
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
    [Title("Unit38")] Unit38,
    [Title("Unit40")] Unit40,
    [Title("Unit42")] Unit42,
    [Title("Unit44")] Unit44,
    [Title("Unit46")] Unit46,
    [Title("Unit48")] Unit48,
    [Title("Unit50")] Unit50,
    [Title("Unit52")] Unit52,
    [Title("Unit54")] Unit54,
    [Title("Unit56")] Unit56,
    [Title("Unit58")] Unit58,
    [Title("Unit60")] Unit60,
    [Title("Unit14")] Unit14,
    [Title("Unit145")] Unit145,
    [Title("Unit15")] Unit15,
    [Title("Unit155")] Unit155,
    [Title("Unit16")] Unit16,
    [Title("Unit165")] Unit165,
    [Title("Unit17")] Unit17,
    [Title("Unit175")] Unit175,
    [Title("Unit18")] Unit18,
    [Title("S38")] S38,
    [Title("S40")] S40,
    [Title("S42")] S42,
    [Title("S44")] S44,
    [Title("S46")] S46,
    [Title("S48")] S48,
    [Title("S50")] S50,
    [Title("S52")] S52,
    [Title("S54")] S54,
    [Title("S56")] S56,
    [Title("S58")] S58,
    [Title("S60")] S60,
    [Title("S14")] S14,
    [Title("S145")] S145,
    [Title("S15")] S15,
    [Title("S155")] S155,
    [Title("S16")] S16,
    [Title("S165")] S165,
    [Title("S17")] S17,
    [Title("S175")] S175,
    [Title("S18")] S18,
}
