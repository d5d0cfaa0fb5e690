/*
 * Sort directions with Arabic descriptions: Ascending is 0, Descending 1 and None 2.
 */
using System.ComponentModel;


namespace IxdaLor.ERP.Core.Models.Enum;

public enum SortType
{
    [Description("تصاعدي")]
    Ascending,
    [Description("تنازلي")]
    Descending,
    None,
}
