namespace IxdaLor.ERP.Core.Models.Activity;

/// <summary>Functional capabilities the UI drops or promotes per activity domain.</summary>
public enum Capability
{
    /// <summary>
    /// No explicit values are given, so Universal is 0, the value of an unset Capability.
    /// </summary>
    Universal,
    Inventory,
    BatchExpiry,
    Barcode,
    PackagingUnits,
    RetailPos,
    SalesPricing,
    Commissions,
    Purchasing,
    Returns,
    AutoReorder,
    DocumentPrinting,
    Email,
    HelpVideos,
    AdvancedOps,
    ForeignCurrencyBilling,
    ShipDocuments,
    Alerts,
    SupportingDocuments,
    Recovery,
    ManualRecoveredDocuments,
    Products,
    ExpiryDates,
    AppShortcuts,
    ShoesTrimmingGrammaticSorting,
    ExpiryDateTracking,
    TaxModule,
    ShowQuantityOfBox,
    ShowExpireDatesAndTrackStock,
    ShowSecondItemPrice,
    InventoryTracking,
    ManualRecovered,
    EventSourcing,
}
