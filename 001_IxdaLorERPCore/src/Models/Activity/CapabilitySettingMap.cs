/*
 * Decides whether a named setting is shown under an ActivityProfile. Map lists setting keys per
 * capability. BuildOwners inverts Map once, during static initialization, into key-to-capabilities
 * lists. IsVisible checks NeverHidden, then asks the profile whether any owning capability is
 * allowed. Keys absent from Map are visible under any profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Core.Models.Activity;

public static class CapabilitySettingMap
{
    /// <summary>
    /// A key may sit under more than one capability: SalesBatchAllocationMode and
    /// InventoryAdjustment.DisplayMode appear under both Inventory and BatchExpiry, so either
    /// capability keeps them visible. Keys must match callers exactly, case included.
    /// </summary>
    private static readonly Dictionary<Capability, string[]> Map = new()
    {
        [Capability.Commissions] = new[]
        {
            "OrdersCommission", "DirectSellingCommission", "JumletAljumlaCommission",
            "JumlaCommission", "SectoralCommission", "CommissionCalculationType",
            "CommissionDecimal", "CommissionMarketPercentage", "CommissionMarketerPercentage",
            "CommissionCustomerPercentage", "IsCommissionCalculater"
        },
        [Capability.Inventory] = new[]
        {
            "ProfitRatioFromExcel", "MinimumItemQuantity", "ItemViewType",
            "PrintWarehouseCopyWithSalesInvoice", "UseLegacyProfitReportPurchaseInvoice",
            "itemdgrdBoxQuantity", "itemdgrdPiceQuantity", "itemdgrdBoxCost",
            "itemdgrdPiceCost", "itemdgrdPicePrice", "itemdgrdBoxPrice",
            "itemdgrdClassification", "itemdgrdCapacity", "itemdgrdAvgBoxPrice",
            "itemdgrdAvgPicePrice", "itemdgrdItemName", "itemdgrdLocker",
            "itemdgrdMaxPurchasePrice", "itemdgrdMaxPurchasePriceBoxSize",
            "itemdgrdLastPurchasePrice", "itemdgrdLastPurchasePriceBoxSize",
            "InventoryAdjustment.DisplayMode", "SalesBatchAllocationMode"
        },
        [Capability.BatchExpiry] = new[]
        {
            "ShowExpiryDateInItem", "NumberOfAlertDays",
            "SalesBatchAllocationMode", "ManualRecoveredSale.RequireExpiryDate",
            "InventoryAdjustment.DisplayMode"
        },
        [Capability.Barcode] = new[]
        {
            "NumberOfBarcode", "BeginningNumberOfBarcode", "ItemNumberLength",
            "LengthOfDecimalPoint", "IsLableBarcode", "PrudactPrice",
            "MarketName", "PrudactName", "ShowBarcodeInItem"
        },
        [Capability.PackagingUnits] = new[] { "IsStrip", "ShowQuantityOfBoxInItem" },
        [Capability.RetailPos] = new[]
        {
            "SalesInvoiceType", "SelectedFastMenuType", "ClaimsMenuViewType",
            "FunctionKeys", "DirectInsertion", "DefaultPayMethod", "SalesPaymentType",
            "SalesSearchIncludeSpace", "SalesSearchAnyWord",
            "SalesSearchIncludeZeroQuantity"
        },
        [Capability.SalesPricing] = new[]
        {
            "MandatorySalesPrice", "AutoSalePricingEnabled", "AutoSalePricingMarginPercent",
            "AutoSalePricingRounding", "ShowSecondItemPrice"
        },
        [Capability.Purchasing] = new[]
        {
            "PurchaseInvoiceViewType", "PurchaseFunctionKeys", "PrintPurchaseInvoices"
        },
        [Capability.Returns] = new[]
        {
            "PrintRecoveredSales", "PrintRecoveredPurchases", "IsRecoveredSaleHasValue",
            "ShowRecoveredSalesItem", "ManualRecoveredSale.Enabled",
            "ManualRecoveredPurchase.Enabled"
        },
        [Capability.AutoReorder] = new[]
        {
            "AutoReorder.Enabled", "AutoReorder.SuspenseAccountId",
            "AutoReorder.DefaultQuantityMultiplier",
            "AutoReorder.PricingStrategy", "AutoReorder.DefaultCurrencyId"
        },
        [Capability.DocumentPrinting] = new[]
        {
            "PrintSalesInvoices", "SalesInvoicePrintCopies", "PaperA4", "PaperSalesXP",
            "VoucherPrintLandscape", "PrintVoucherExchange", "PrintVoucherReceive",
            "PrintSessionReport"
        },
        [Capability.Email] = new[]
        {
            "Email.UseSmtp", "Email.SmtpServer", "Email.SmtpPort",
            "Email.SmtpUsername", "Email.FromEmail", "Email.FromName",
            "Email.EnableSsl", "Email.SmtpPassword.Protected"
        },
        [Capability.HelpVideos] = new[] { "HelpVideo.RootPath" },
        [Capability.AdvancedOps] = new[] { "EventSourcing.Enabled" }
    };

    /// <summary>
    /// Checked before the owner lookup, so a key listed here stays visible even if it is later
    /// added to Map.
    /// </summary>
    private static readonly HashSet<string> NeverHidden = new(StringComparer.Ordinal)
    {
        // The tenant's own identity must never disappear.
        "ActivityDomain"
    };

    /// <summary>
    /// Static field initializers run in textual order, so Map must stay declared above Owners;
    /// placed after it, BuildOwners would read a null Map.
    /// </summary>
    private static readonly Dictionary<string, List<Capability>> Owners = BuildOwners();

    private static Dictionary<string, List<Capability>> BuildOwners()
    {
        // Ordinal comparison makes lookup case-sensitive: "itemdgrdBoxCost" and "ItemdgrdBoxCost"
        // are different keys.
        var byKey = new Dictionary<string, List<Capability>>(StringComparer.Ordinal);
        foreach (var (capability, keys) in Map)
        {
            foreach (var key in keys)
            {
                // The first time a key is seen, an empty owner list is created and stored, and the
                // same list is then appended to.
                if (!byKey.TryGetValue(key, out var owners)) byKey[key] = owners = new List<Capability>();
                // A key listed twice under one capability would add that capability twice; Any in
                // IsVisible gives the same answer either way.
                owners.Add(capability);
            }
        }
        return byKey;
    }

    /// <summary>
    /// Whether a setting is visible for a given profile. Unmapped and never-hidden keys are
    /// always visible; a mapped key is visible if any of its capabilities is allowed.
    /// </summary>
    public static bool IsVisible(string key, ActivityProfile profile)
    {
        // A null or empty key returns true before the dictionary lookup, so no null key reaches
        // it.
        if (string.IsNullOrEmpty(key) || NeverHidden.Contains(key)) return true;
        // The profile is only dereferenced for mapped keys. Under the Cleaning profile, RetailPos
        // is closed, so FunctionKeys (owned only by RetailPos) is hidden. SalesBatchAllocationMode
        // stays visible because Inventory is still allowed even though BatchExpiry is closed.
        // Under Pharmacy, OrdersCommission is hidden.
        return !Owners.TryGetValue(key, out var owners) || owners.Any(profile.Allows);
    }
}
