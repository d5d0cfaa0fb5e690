namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Moves an initial purchase invoice to shipped, with its bill of lading number and expected
    /// arrival date.
    /// </summary>
    public class ShippedEditModel
    {
        public Guid Id { get; set; }
        public int PolicyNumber { get; set; }
        public DateTime ExpectedArravalDate { get; set; }
    }
}
