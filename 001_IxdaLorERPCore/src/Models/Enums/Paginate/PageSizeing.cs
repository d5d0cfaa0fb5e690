/*
 * Page size choices whose underlying values are the row counts themselves, so (int)Fifty is 50.
 */
namespace IxdaLor.ERP.Core.Models.Enums.Paginate
{
    public enum PageSizeing
    { 
        TwintyFive = 25 ,
        Fifty = 50
    }
}
