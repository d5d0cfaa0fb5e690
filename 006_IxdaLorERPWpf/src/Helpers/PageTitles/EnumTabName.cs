namespace IxdaLor.ERP.Wpf.Helpers.PageTitles
{
    /// <summary>Keys of the workspace tabs the shell opens by name (titles in CommonRes).</summary>
    public enum EnumTabName
    {
        BarcodeReaderIndex,
        Dashboard,
        InternalSaleForm,
        ManualRecoveredPurchaseForm,
        ManualRecoveredPurchaseIndex,
        ManualRecoveredSaleForm,
        ManualRecoveredSaleIndex,
        PurchaseInvoicesForm,
        PurchaseInvoicesImportForm,
        PurchaseInvoicesIndex,
        RecoveredSalesForm,
        SalesInvoicesForm,
        SessionDetailIndexV3,
    }
}
