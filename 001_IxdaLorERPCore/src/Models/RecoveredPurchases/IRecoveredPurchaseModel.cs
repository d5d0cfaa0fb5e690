/*
 * Return of purchased goods against one purchase invoice. It carries its own number, decimal
 * total, user, date and a list of detail input models.
 */
namespace IxdaLor.ERP.Core.Models.RecoveredPurchases
{
    using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
    using System;
    using System.Collections.Generic;

    public interface IRecoveredPurchaseModel
    {
        Guid PurchaseInvoiceId { get; set; }
        int Number { get; set; }
        decimal TotelPrice { get; set; }
        Guid UserId { get; set; }
        DateTime Date { get; set; }
        List<RecoveredPurchaseDetails.InputModel> RecoveredPurchaseDetails { get; set; }
    }
}
