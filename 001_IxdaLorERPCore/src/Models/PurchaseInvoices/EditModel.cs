namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Edit form for a purchase invoice; PurchaseInvoiceRemoveddetails lists the lines to delete.
    /// </summary>
    public class EditModel : InputModel
    {
        public List<PurchaseInvoicedetails.InputModel> PurchaseInvoiceRemoveddetails { get; set; } = new();
    }
}
