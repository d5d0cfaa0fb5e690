/*
 * Item kind: finished product (0, the default) or raw material (1).
 */
namespace IxdaLor.ERP.Core.Models.Enum;

public enum ItemStatus
{
    [Title("ItemStatusFinishedProduct")]
    FinishedProduct = 0,
    [Title("ItemStatusRawMaterial")]
    RawMaterial = 1
}
