using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess
{
    /// <summary>
    /// Manufacturing process states numbered explicitly from 1 to 4. The enum itself accepts any
    /// int value and encodes no allowed transitions between states.
    /// </summary>
    public enum ProcessStatus
    {
        [Title("Draft")]
        Draft = 1,  //مسودة

        [Title("InProgress")]
        InProgress = 2, // جاري التصنيع

        [Title("Completed")]
        Completed = 3,// مكتملة التصنيع

        [Title("Cancelled")]
        Cancelled = 4 // ملغاة
    }
}
