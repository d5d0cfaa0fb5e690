namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    /// <summary>
    /// Which loaded invoices the index shows; the values follow the order of the filter options.
    /// </summary>
    public enum CertifiedFilterMode
    {
        All,
        CertifiedOnly,
        DraftsOnly
    }
}
