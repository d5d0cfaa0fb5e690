/*
 * Kinds of accounting operations, each tagged with a Title string that equals its own member name.
 * Only SaleBill gets an explicit number, so every other member takes the next consecutive int in
 * declaration order. The enum keeps the default int underlying type.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount
{
    public enum OperationType
    {
        /// <summary>
        /// Starting at 1 means 0, the value of an uninitialized OperationType, matches no member.
        /// PurchaseBill is then 2 and ReceiptVoucher is 3.
        /// </summary>
        [Title("SaleBill")] SaleBill = 1,
        [Title("PurchaseBill")] PurchaseBill,
        [Title("ReceiptVoucher")] ReceiptVoucher,
        [Title("ExchangeVoucher")] ExchangeVoucher,
        [Title("OpeningBalance")] OpeningBalance,
        [Title("RecoveredPurchase")] RecoveredPurchase,
        [Title("RecoveredSale")] RecoveredSale,
        [Title("Damage")] Damage,
        [Title("StartedBalance")] StartedBalance,
        [Title("StartedPurchaseBill")] StartedPurchaseBill,
        [Title("CalculateInventoriesPric")] CalculateInventoriesPric,
        [Title("PrepareIncomeStatement")] PrepareIncomeStatement,
        [Title("CloseYear")] CloseYear,
        [Title("UpdatePurchaseBill")] UpdatePurchaseBill,
        [Title("UpdateFirstPurchaseBill")] UpdateFirstPurchaseBill,
        [Title("DeletePurchaseBill")] DeletePurchaseBill,
        [Title("UpdateSaleBill")] UpdateSaleBill,
        [Title("CancelReceiptVoucher")] CancelReceiptVoucher,
        [Title("CancelExchangeVoucher")] CancelExchangeVoucher,
        [Title("ReceiptTransferVoucher")] ReceiptTransferVoucher,
        [Title("ExchangeTransferVoucher")] ExchangeTransferVoucher,
        [Title("CancelReceiptTransferVoucher")] CancelReceiptTransferVoucher,
        [Title("CancelExchangeTransferVoucher")] CancelExchangeTransferVoucher,
        [Title("UpdateExchangeVoucher")] UpdateExchangeVoucher,
        [Title("UpdateReceiptVoucher")] UpdateReceiptVoucher,
        [Title("CancelSaleBill")] CancelSaleBill,
        [Title("InterBranchTransfer")] InterBranchTransfer,
        [Title("AccountTransfer")] AccountTransfer,
        [Title("CancelAccountTransfer")] CancelAccountTransfer,
        [Title("UpdateAccountTransfer")] UpdateAccountTransfer,
        [Title("ReleaseReservedReceipt")] ReleaseReservedReceipt,
        [Title("ManualRecoveredSale")] ManualRecoveredSale,
        [Title("ManualRecoveredPurchase")] ManualRecoveredPurchase,
        [Title("Adjustment")] Adjustment,
        [Title("ChangeDrToDr")] ChangeDrToDr,
        [Title("ChangeDrToCr")] ChangeDrToCr,
        [Title("ChangeCurrency")] ChangeCurrency,
        [Title("CreditorVoucher")] CreditorVoucher,
        [Title("DebitVoucher")] DebitVoucher,
        [Title("InventoryAudit")] InventoryAudit,
        [Title("SaleInvoiceRetur")] SaleInvoiceRetur,
        [Title("OutPut")] OutPut,
        [Title("InPut")] InPut,
        [Title("InventoryInitialization")] InventoryInitialization,
        [Title("Expenses")] Expenses,
        [Title("Other")] Other,
        /// <summary>
        /// Counting on from SaleBill = 1, this last member is 47. Inserting, removing or reordering
        /// any member above it changes the number of every member that follows.
        /// </summary>
        [Title("SALESRETURNIINVOICE")] SALESRETURNIINVOICE,
    }
}
