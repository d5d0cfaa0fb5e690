/*
 * One catalog item for sync: identity, SKU and barcode, deletion flag, stock quantity and
 * threshold, a purchase price and three sale prices, packaging, expiry settings, alert flags,
 * three categories and an image flag.
 */
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Core.Models.Sync;

public class CatalogSyncItemModel
{
    /// <summary>
    /// Item starts as a new KeyValuePair rather than null, unlike the nullable unit and category
    /// pairs below.
    /// </summary>
    public KeyValuePair Item { get; set; } = new();

    public string? Sku { get; set; }

    public string? Barcode { get; set; }

    public bool IsDeleted { get; set; }

    public decimal StockQuantity { get; set; }

    public decimal? MinStockThreshold { get; set; }

    public decimal? PurchasePrice { get; set; }

    /// <summary>
    /// Price is a required non-nullable decimal, while Price2 and Price3 may be null.
    /// </summary>
    public decimal Price { get; set; }

    public decimal? Price2 { get; set; }

    public decimal? Price3 { get; set; }

    public bool HasPackaging { get; set; }

    public int? UnitsPerPack { get; set; }

    public decimal? PiecePrice { get; set; }

    public decimal? UnitSellPrice { get; set; }

    public KeyValuePair? BaseUnit { get; set; }

    public KeyValuePair? FirstPackagingUnit { get; set; }

    /// <summary>
    /// Each packaging level pairs a nullable unit with a nullable quantity.
    /// </summary>
    public int? FirstPackagingQuantity { get; set; }

    public KeyValuePair? SecondPackagingUnit { get; set; }

    public int? SecondPackagingQuantity { get; set; }

    public string? SecondPackagingBarcode { get; set; }

    public bool HasExpiry { get; set; }

    public DateTime? ExpiryDate { get; set; }

    public int? ExpiryAlertDays { get; set; }

    public bool AlertOnPurchase { get; set; }

    public bool AlertOnSale { get; set; }

    public KeyValuePair? Category1 { get; set; }

    public KeyValuePair? Category2 { get; set; }

    public KeyValuePair? Category3 { get; set; }

    public bool HasImage { get; set; }
}
