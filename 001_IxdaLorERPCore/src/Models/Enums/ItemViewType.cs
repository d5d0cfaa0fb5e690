/*
 * Item view layouts stored as a byte; the last four members take 3 to 6, after ClothesBoxForm at
 * 2.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;


public enum ItemViewType : byte
{
    [Title("SmallSizeItemView")]
    SmallSizeItemView = 0,
    [Title("BigSizeItemView")]
    BigSizeItemView = 1,
    [Title("ClothesBoxForm")]
    ClothesBoxForm = 2,
    [Title("Clothes")] Clothes,
    [Title("Box")] Box,
    [Title("Cointainer")] Cointainer,
    [Title("MainClaimsMenus")] MainClaimsMenus,
}
