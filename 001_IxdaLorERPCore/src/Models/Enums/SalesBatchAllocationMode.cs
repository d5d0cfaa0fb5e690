namespace IxdaLor.ERP.Core.Models.Enums;

/// <summary>
/// طريقة تحديد أي تشغيلات تُباع من الصنف عند فاتورة المبيعات.
/// </summary>
public enum SalesBatchAllocationMode : byte
{
    /// <summary>
    /// Automatic and AutoFefo count as automatic in IsAutomatic. ByFreshness and ManualSelective do
    /// not. The byte values may be stored, so they must not be renumbered.
    /// </summary>
    Automatic = 0,

    ByFreshness = 1,

    ManualSelective = 2,

    AutoFefo = 3
}

/// <summary>
/// دوال مساعدة على <see cref="SalesBatchAllocationMode"/>.
/// </summary>
public static class SalesBatchAllocationModeExtensions
{
    /// <summary>
    /// هل الوضع تلقائي (لا يتدخل المستخدم باختيار التشغيلات)؟
    /// </summary>
    public static bool IsAutomatic(this SalesBatchAllocationMode mode) =>
        mode == SalesBatchAllocationMode.Automatic
        || mode == SalesBatchAllocationMode.AutoFefo;
}
