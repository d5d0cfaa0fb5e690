using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums;

/// <summary>
/// How the proposed auto-reorder purchase lines are priced when the Auto panel finalizes
/// the draft.
/// </summary>
public enum AutoReorderPricingStrategy : byte
{
    /// <summary>
    /// Byte-backed. Zero is 0, so it is the value when no strategy is set.
    /// </summary>
    [Title("AutoReorderPricingZero")]
    Zero = 0,

    [Title("AutoReorderPricingLastPurchase")]
    LastPurchasePrice = 1,

    [Title("AutoReorderPricingAverage")]
    AveragePurchasePrice = 2,
}
