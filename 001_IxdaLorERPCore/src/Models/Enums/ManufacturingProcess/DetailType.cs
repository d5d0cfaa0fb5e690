/*
 * Two roles a manufacturing process line can have, valued 1 and 2. Their title keys differ from
 * the member names.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess
{
    public enum DetailType
    {
        [Title("ItemStatusRawMaterial")]
        RawMaterial = 1, // المادة الخام

        [Title("ItemStatusFinishedProduct")]
        FinishedProduct = 2, // نتيجة التصنيع (المنتج)
    }
}
