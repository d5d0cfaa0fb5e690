/*
 * Colour choices for clothing items, each with a Title key. None is 0, the value of an unset
 * field, and the values run to Gold at 10.
 */
namespace IxdaLor.ERP.Core.Models.Enum.Clothes;

public enum ItemColor
{
    [Title("None")]
    None = 0,
    [Title("Blue")]
    Blue = 1,
    [Title("Green")]
    Green = 2,
    [Title("Yellow")]
    Yellow = 3,
    [Title("Black")]
    Black = 4,
    [Title("White")]
    White = 5,
    [Title("Red")]
    Red = 6,
    [Title("Orange")]
    Orange = 7,
    [Title("Brown")]
    Brown = 8,
    [Title("Gray")]
    Gray = 9,
    [Title("Gold")]
    Gold = 10
}
