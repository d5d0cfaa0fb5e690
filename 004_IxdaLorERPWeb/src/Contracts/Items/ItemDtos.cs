/*
 * Plain data shapes for the item screens, plus one query builder. ItemFilter turns the list
 * screen's paging and search fields into a querystring, and ItemPreload brings back a page of
 * ItemRow records with category and measure-unit options. ItemCreatePreload feeds the add page,
 * and ItemForm with its ItemMeasureUnitForm rows is what the add or edit page sends. ItemDetail
 * with its ItemMeasureUnitDetail rows is what a single-item read returns. Apart from
 * ToQueryString, the classes hold values only and compute nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Web.Contracts.Items;

/// <summary>
/// التاريخ 2026-06-06: DTOs مطابقة للباك (Items/Get).
/// ItemPreload = Items/Get/ItemsPreload (إجماليات + أصناف رئيسية FirstCategorys).
/// </summary>

/// <summary>
/// التاريخ 2026-06-13: فلتر الأصناف — يُرسل كـ querystring.
/// </summary>
public sealed class ItemFilter
{
    /// <summary>
    /// Page number starts at 1 and page size at 25; both are always written to the querystring, so
    /// the result is never just "?".
    /// </summary>
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
    public string? Name { get; set; }
    public string? Search { get; set; }
    public int? ItemNumber { get; set; }
    public string? Barcode { get; set; }
    public string? Country { get; set; }
    public string? CategoryName { get; set; }

    /// <summary>
    /// Builds the querystring from the fixed paging parameters followed by whichever filters are
    /// set, in the order Search, Name, ItemNumber, Barcode, Country, CategoryName, with each text
    /// value escaped by Uri.EscapeDataString; for example CurrentPage 2, Search "a b" and a blank
    /// Barcode give "?CurrentPage=2&amp;PageSize=25&amp;Search=a%20b".
    /// </summary>
    public string ToQueryString()
    {
        var parts = new List<string>
        {
            $"CurrentPage={CurrentPage}",
            $"PageSize={PageSize}",
        };
        // Null, empty and whitespace-only text all count as unset and are left out, rather than
        // being sent as empty values.
        if (!string.IsNullOrWhiteSpace(Search)) parts.Add($"Search={Uri.EscapeDataString(Search)}");
        if (!string.IsNullOrWhiteSpace(Name)) parts.Add($"Name={Uri.EscapeDataString(Name)}");
        // A null number fails the pattern, and zero or negative numbers are dropped too, so
        // ItemNumber 0 never reaches the querystring.
        if (ItemNumber is > 0) parts.Add($"ItemNumber={ItemNumber}");
        if (!string.IsNullOrWhiteSpace(Barcode)) parts.Add($"Barcode={Uri.EscapeDataString(Barcode)}");
        if (!string.IsNullOrWhiteSpace(Country)) parts.Add($"Country={Uri.EscapeDataString(Country)}");
        if (!string.IsNullOrWhiteSpace(CategoryName)) parts.Add($"CategoryName={Uri.EscapeDataString(CategoryName)}");
        return "?" + string.Join("&", parts);
    }
}

/// <summary>
/// التاريخ 2026-06-10: تجهيز الشاشة — الإجمالي + أصناف العرض + FirstCategorys للفلتر.
/// </summary>
public sealed class ItemPreload
{
    public int Total { get; set; }
    public List<ItemRow> Items { get; set; } = new();
    public List<KeyValueOption> FirstCategorys { get; set; } = new();
    public List<KeyValueOption> MeagureUnits { get; set; } = new();
}

/// <summary>التاريخ 2026-06-10: خيار {key,value}.</summary>
public sealed class KeyValueOption
{
    public Guid Key { get; set; }
    public string? Value { get; set; }
}

/// <summary>التاريخ 2026-06-13: تجهيز صفحة الإضافة.</summary>
public sealed class ItemCreatePreload
{
    public int LastItemNumber { get; set; }
    public List<KeyValueOption> Categories { get; set; } = new();
    public List<KeyValueOption> MeagureUnits { get; set; } = new();
}

/// <summary>
/// التاريخ 2026-06-13: نموذج إضافة/تعديل صنف.
/// ItemMeasureUnits = جدول "الشراء والبيع".
/// </summary>
public sealed class ItemForm
{
    public string? Name { get; set; }
    public string? Country { get; set; }
    public int ItemNumber { get; set; }
    public string? Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int NumberAlarmDays { get; set; }
    public Guid CategoryId { get; set; }
    /// <summary>
    /// New items start with IsMovement set, whereas ItemDetail takes the value from the server as
    /// read.
    /// </summary>
    public bool IsMovement { get; set; } = true;
    public bool AlertInSales { get; set; }
    public bool AlertInPurchase { get; set; }
    public bool IsSizing { get; set; }
    public List<ItemMeasureUnitForm> ItemMeasureUnits { get; set; } = new();
}

/// <summary>التاريخ 2026-06-13: تفاصيل صنف (GET /Items/{id}).</summary>
public sealed class ItemDetail
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? Country { get; set; }
    public int ItemNumber { get; set; }
    public string? Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    /// <summary>
    /// Pins the JSON name of this list to "itemMeasureUnits" whatever naming policy the serializer
    /// uses; the other properties follow the serializer's settings.
    /// </summary>
    [JsonPropertyName("itemMeasureUnits")]
    public List<ItemMeasureUnitDetail> ItemMeasureUnits { get; set; } = new();
    public int NumberAlarmDays { get; set; }
    public Guid CategoryId { get; set; }
    public bool AlertInSales { get; set; }
    public bool AlertInPurchase { get; set; }
    public bool IsSizing { get; set; }
    public bool IsMovement { get; set; }
}

/// <summary>One row of the item list (Items of ItemPreload).</summary>
public sealed class ItemRow
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public int Number { get; set; }
    public string? CategoryName { get; set; }
    public string? Country { get; set; }
    public string? Tariff { get; set; }
}

/// <summary>One measure-unit row of the item form; Id is empty for a new row.</summary>
public sealed class ItemMeasureUnitForm
{
    public Guid Id { get; set; }
    public Guid MeasureUnitId { get; set; }
    public int Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal SecondPrice { get; set; }
    public decimal ThirdPrice { get; set; }
    public string? Barcode { get; set; }
}

/// <summary>One measure-unit row of an item as read back.</summary>
public sealed class ItemMeasureUnitDetail
{
    public Guid Id { get; set; }
    public Guid MeasureUnitId { get; set; }
    public string? MeasureUnitName { get; set; }
    public int Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal SecondPrice { get; set; }
    public decimal ThirdPrice { get; set; }
    public string? Barcode { get; set; }
}
