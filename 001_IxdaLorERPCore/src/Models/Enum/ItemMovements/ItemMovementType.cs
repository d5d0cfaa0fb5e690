/*
 * Kinds of item movement, each with a Title key. All is 0 and the explicit values run up to 13.
 */
namespace IxdaLor.ERP.Core.Models.Enum.ItemMovements;

public enum ItemMovementType
{
    [Title("All")]
    All = 0,

    [Title("firstPeriodProductos")]
    FirstPeriodProductos = 1,

    [Title("PurchaseBill")]
    PurchaseBill = 2,

    [Title("RecoveredPurchase")]
    RecoveredPurchase = 3,

    [Title("SaleBill")]
    SaleBill = 4,

    [Title("RecoveredSale")]
    RecoveredSale = 5,

    [Title("Damage")]
    Damage = 6,

    [Title("Adjustment")]
    Adjustment = 7,

    [Title("InterBranchTransferOut")]
    InterBranchTransferOut = 8,

    [Title("InterBranchTransferIn")]
    InterBranchTransferIn = 9,

    [Title("TransferOut")]
    TransferOut = 10,

    [Title("TransferIn")]
    TransferIn = 11,

    [Title("ManualRecoveredSale")]
    ManualRecoveredSale = 12,

    [Title("ManualRecoveredPurchase")]
    ManualRecoveredPurchase = 13,
    /// <summary>
    /// None takes 14, the next number after ManualRecoveredPurchase, so the zero value is All, not
    /// None.
    /// </summary>
    [Title("None")] None,
    [Title("ExchangeRecovery")] ExchangeRecovery,
    [Title("Transfer")] Transfer,
    [Title("PeriodicInventory")] PeriodicInventory,
    /// <summary>
    /// InternalBranchSale is 18 and InternalBranchPurchase is 19, counting on from None at 14.
    /// </summary>
    [Title("InternalBranchSale")] InternalBranchSale,
    [Title("InternalBranchPurchase")] InternalBranchPurchase,
}
