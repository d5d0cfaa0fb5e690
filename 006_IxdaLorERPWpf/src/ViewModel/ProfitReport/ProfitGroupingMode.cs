namespace IxdaLor.ERP.Wpf.ViewModel.ProfitReport
{
    /// <summary>
    /// How the legacy profit grouping groups the sales invoices.
    /// </summary>
    public enum ProfitGroupingMode
    {
        ByItem,
        ByPaymentAndCustomer
    }
}
