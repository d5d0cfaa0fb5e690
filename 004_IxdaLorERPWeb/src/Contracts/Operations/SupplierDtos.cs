using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Web.Contracts.Operations;

/// <summary>
/// التاريخ 2026-06-13: الموردون. DTOs مطابقة لباك Supplier
/// (AddSupplier + EditSupplier + FilterSupplierDtos + SupplierDto).
/// </summary>

/// <summary>التاريخ 2026-06-13: قائمة الموردين — نتيجة الفلترة + إجماليات.</summary>
public sealed class SupplierListResult
{
    public int Count { get; set; }
    public int MaxNumber { get; set; }
    public List<SupplierRow> Suppliers { get; set; } = new();
}

/// <summary>التاريخ 2026-06-13: قيمة {key,value} (Place FKs).</summary>
public sealed class KeyValueRef
{
    /// <summary>
    /// Key carries the id that is sent; Value is only the display text.
    /// </summary>
    public Guid Key { get; set; }
    public string? Value { get; set; }
}

/// <summary>
/// التاريخ 2026-06-13: نموذج إضافة/تعديل مورد — يطابق AddSupplier و EditSupplier
/// (Name + EnglishName + OwnarName + Number + Email? + Note? + PhoneNumber? +
/// SecondPhoneNumber? + StreetId + StartDate + Classification + IsActive).
/// </summary>
public class SupplierForm
{
    public string? Name { get; set; }
    public string? EnglishName { get; set; }
    public string? OwnarName { get; set; }
    public int Number { get; set; }
    public string? PhoneNumber { get; set; }
    public string? SecondPhoneNumber { get; set; }
    public string? Email { get; set; }
    public string? Note { get; set; }
    public Guid StreetId { get; set; }
    /// <summary>
    /// Starts at 1 because the field is required on the server and must never be sent empty.
    /// </summary>
    public int Classification { get; set; } = 1;  // إلزامي بالباك
    public DateTime StartDate { get; set; } = DateTime.Now;
    public bool IsActive { get; set; } = true;
}

/// <summary>التاريخ: 16/06/2026 — تفاصيل المورد = SupplierForm + Id + القيم المعروضة لمسار الشارع.</summary>
public sealed class SupplierDetail : SupplierForm
{
    public Guid Id { get; set; }
    /// <summary>
    /// The four levels from country down to street; only StreetId is written back on save.
    /// </summary>
    public KeyValueRef? Country { get; set; }
    public KeyValueRef? City { get; set; }
    public KeyValueRef? Location { get; set; }
    public KeyValueRef? Street { get; set; }
}

/// <summary>
/// التاريخ 2026-06-13: فلتر قائمة الموردين + ترقيم لفيو واحد.
/// الواجهة تستعمل querystring: CurrentPage + PageSize + Name + Search.
/// </summary>
public sealed class SupplierFilter
{
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
    public string? Name { get; set; }
    public string? Search { get; set; }

    /// <summary>
    /// Unlike the customer filter, no completeness flag is added; blank text filters are dropped
    /// and values escaped.
    /// </summary>
    public string ToQueryString()
    {
        var parts = new List<string>
        {
            $"CurrentPage={CurrentPage}",
            $"PageSize={PageSize}",
        };
        if (!string.IsNullOrWhiteSpace(Search)) parts.Add($"Search={Uri.EscapeDataString(Search)}");
        if (!string.IsNullOrWhiteSpace(Name)) parts.Add($"Name={Uri.EscapeDataString(Name)}");
        return "?" + string.Join("&", parts);
    }
}

/// <summary>One supplier row of the list.</summary>
public sealed class SupplierRow
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
}
