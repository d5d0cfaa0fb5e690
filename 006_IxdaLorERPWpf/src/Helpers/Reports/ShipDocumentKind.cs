namespace IxdaLor.ERP.Wpf.Helpers.Reports
{
    /// <summary>
    /// Which ship-chandling document a sales invoice prints as; the values follow the order of the
    /// document choice (offer, invoice, receipt), the invoice being the default.
    /// </summary>
    public enum ShipDocumentKind
    {
        Offer,
        Invoice,
        Receipt
    }
}
