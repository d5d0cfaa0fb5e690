/*
 * Item type: None is 0, the default, and Clothes is 1.
 */
namespace IxdaLor.ERP.Core.Models.Enum;

public enum ItemType
{
    None = 0,
    Clothes = 1
}
