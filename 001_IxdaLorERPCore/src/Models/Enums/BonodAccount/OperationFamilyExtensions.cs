/*
 * Classifies OperationType values for accounting logic. ToFamily groups each type with its create,
 * update and cancel variants into one OperationFamily, while IsModifyMarker and
 * IsCancellationMarker flag the update and the cancel or delete variants. The three switches are
 * independent, so a new type must be added to each one that should recognise it. Any unlisted type
 * maps to Other and gives false for both markers. No type appears in both marker lists, and every
 * marker type maps to a family other than Other.
 */
namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

public static class OperationFamilyExtensions
{
    /// <summary>
    /// OpeningBalance and StartedBalance both map to StartedBalance, while each manual recovery
    /// keeps a family apart from its automatic counterpart. Example: SaleBill, UpdateSaleBill and
    /// CancelSaleBill all give SalesInvoice.
    /// </summary>
    public static OperationFamily ToFamily(this OperationType type)
    {
        return type switch
        {
            // Sales Invoice — مجموعة العمليات الخاصة بفواتير المبيعات
            OperationType.SaleBill
                or OperationType.UpdateSaleBill
                or OperationType.CancelSaleBill
                => OperationFamily.SalesInvoice,

            // Purchase Invoice — مجموعة العمليات الخاصة بفواتير المشتريات
            OperationType.PurchaseBill
                or OperationType.StartedPurchaseBill
                or OperationType.UpdatePurchaseBill
                or OperationType.UpdateFirstPurchaseBill
                or OperationType.DeletePurchaseBill
                => OperationFamily.PurchaseInvoice,

            // Receipt Voucher (SALES)
            OperationType.ReceiptVoucher
                or OperationType.CancelReceiptVoucher
                or OperationType.UpdateReceiptVoucher
                => OperationFamily.ReceiptVoucher,

            // Exchange Voucher (PURCHASE)
            OperationType.ExchangeVoucher
                or OperationType.CancelExchangeVoucher
                or OperationType.UpdateExchangeVoucher
                => OperationFamily.ExchangeVoucher,

            // مبلغ مسترجع من مبيعات
            OperationType.RecoveredSale => OperationFamily.RecoveredSale,
            OperationType.ManualRecoveredSale => OperationFamily.ManualRecoveredSale,

            // مبلغ مسترجع من مشتريات
            OperationType.RecoveredPurchase => OperationFamily.RecoveredPurchase,
            OperationType.ManualRecoveredPurchase => OperationFamily.ManualRecoveredPurchase,

            // رصيد ابتدائي للحسابات
            OperationType.OpeningBalance or OperationType.StartedBalance => OperationFamily.StartedBalance,

            // تحويل بين الفروع
            OperationType.ReceiptTransferVoucher
                or OperationType.ExchangeTransferVoucher
                or OperationType.CancelReceiptTransferVoucher
                or OperationType.CancelExchangeTransferVoucher
                or OperationType.InterBranchTransfer
                => OperationFamily.InterBranchTransfer,

            // تحويل بين الحسابات الرسمية
            OperationType.AccountTransfer
                or OperationType.CancelAccountTransfer
                or OperationType.UpdateAccountTransfer
                => OperationFamily.AccountTransfer,


            _ => OperationFamily.Other
        };
    }

    /// <summary>
    /// True only for the six update types. StartedPurchaseBill and the plain create types give
    /// false, while UpdateFirstPurchaseBill counts as a modify marker within the PurchaseInvoice
    /// family. Example: UpdateSaleBill gives true here and false from IsCancellationMarker.
    /// </summary>
    public static bool IsModifyMarker(this OperationType type)
    {
        return type switch
        {
            OperationType.UpdatePurchaseBill or
            OperationType.UpdateFirstPurchaseBill or
            OperationType.UpdateSaleBill or
            OperationType.UpdateExchangeVoucher or
            OperationType.UpdateReceiptVoucher or
            OperationType.UpdateAccountTransfer
                => true,
            _ => false
        };
    }

    /// <summary>
    /// True for the seven cancel or delete types, including DeletePurchaseBill. The two
    /// transfer-voucher cancellations belong to the InterBranchTransfer family, which has no
    /// matching modify marker.
    /// </summary>
    public static bool IsCancellationMarker(this OperationType type)
    {
        return type switch
        {
            OperationType.DeletePurchaseBill or
            OperationType.CancelReceiptVoucher or
            OperationType.CancelExchangeVoucher or
            OperationType.CancelReceiptTransferVoucher or
            OperationType.CancelExchangeTransferVoucher or
            OperationType.CancelSaleBill or
            OperationType.CancelAccountTransfer
                => true,
            _ => false
        };
    }
}
