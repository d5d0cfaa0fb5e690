/*
 * Maps a RecoveredPurchase entity to its created and updated event payloads. Both methods copy the
 * header fields and project every entity line into a new RecoveredPurchaseDetailDto list. Because
 * of ToList, the payload holds its own list, fixed at mapping time. The two differ only in the
 * header fields the target payload has.
 */
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredPurchases.V1;

public static class RecoveredPurchaseDtoExtensions
{
    /// <summary>
    /// Reads DepartmentId through .Value instead of passing it as is, as the recovered-sale mapping
    /// does. RecoveredPurchaseDetails must be non-null for Select; an empty collection gives an
    /// empty Details list.
    /// </summary>
    public static RecoveredPurchaseCreatedDto ToCreatedDto(this RecoveredPurchase rp) => new()
    {
        Id = rp.Id,
        DepartmentId = rp.DepartmentId.Value,
        PurchaseInvoiceId = rp.PurchaseInvoiceId,
        UserId = rp.UserId,
        Number = rp.Number,
        Totel = rp.Totel,
        Date = rp.Date,
        PaidValue = rp.PaidValue,
        Reminder = rp.Reminder,
        PaymentAccountId = rp.PaymentAccountId,
        Details = rp.RecoveredPurchaseDetails.Select(d => new RecoveredPurchaseDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            PurchaseInvoiceDetailId = d.PurchaseInvoiceDetailId
        }).ToList()
    };

    /// <summary>
    /// Same projection as ToCreatedDto, but PurchaseInvoiceId and UserId are left out because
    /// RecoveredPurchaseUpdatedDto has no such properties.
    /// </summary>
    public static RecoveredPurchaseUpdatedDto ToUpdatedDto(this RecoveredPurchase rp) => new()
    {
        Id = rp.Id,
        DepartmentId = rp.DepartmentId.Value,
        Number = rp.Number,
        Totel = rp.Totel,
        Date = rp.Date,
        PaidValue = rp.PaidValue,
        Reminder = rp.Reminder,
        PaymentAccountId = rp.PaymentAccountId,
        Details = rp.RecoveredPurchaseDetails.Select(d => new RecoveredPurchaseDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            PurchaseInvoiceDetailId = d.PurchaseInvoiceDetailId
        }).ToList()
    };
}
