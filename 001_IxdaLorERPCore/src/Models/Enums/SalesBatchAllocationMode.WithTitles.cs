using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums;

public enum SalesBatchAllocationMode : byte
{
    /// <summary>
    /// Byte-backed. Auto is 0, and AutoFefo is appended as 3 after the prompt modes.
    /// </summary>
    [Title("SalesBatchAllocationAuto")]
    Auto = 0,

    [Title("SalesBatchAllocationPromptIfMultiple")]
    PromptIfMultiple = 1,

    [Title("SalesBatchAllocationAlwaysPrompt")]
    AlwaysPrompt = 2,

    [Title("SalesBatchAllocationAutoFefo")]
    AutoFefo = 3,
    [Title("ForceSameBatchReference")] ForceSameBatchReference,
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
        mode == SalesBatchAllocationMode.Auto
        || mode == SalesBatchAllocationMode.AutoFefo;
}
