/*
 * Pairs an enum value with an index; its text is DisplayName, else ToString().
 */
using System;
namespace IxdaLor.ERP.Wpf.Helpers.HelperEnum.Enum;
internal class EnumContainer
{
    public object Enum { get; set; } = null!;
    public int Index { get; set; }
    public override string? ToString() => Enum.DisplayName() ?? Enum.ToString();
}
