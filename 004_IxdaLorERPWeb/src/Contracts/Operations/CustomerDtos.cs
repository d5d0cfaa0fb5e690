/*
 * Data shapes for the customer screens: CustomerFilter builds the list querystring,
 * CustomerListResult returns one page of CustomerRow records with a row total for paging, and
 * CustomerForm is what the add or edit page sends.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Web.Contracts.Operations;

/// <summary>
/// التاريخ 2026-06-13: قائمة العملاء — عمود (VIP/العادي) بدل عمود "نوع العميل".
/// </summary>
public sealed class CustomerRow
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Number { get; set; }
    public string? PhoneNumber { get; set; }
    public string? SecondPhoneNumber { get; set; }
    public decimal AllowedValue { get; set; }
    public int MaximumPaymentPeriod { get; set; }
    public bool IsVIP { get; set; }
    public bool IsActive { get; set; }
    public string? Email { get; set; }
    public string? Note { get; set; }
    public DateTime StartDate { get; set; }
    public int? DefaultSaleType { get; set; }
}

/// <summary>التاريخ 2026-06-13: نتيجة الصفحة مع عدد الصفوف الكلي للترقيم.</summary>
public sealed class CustomerListResult
{
    /// <summary>
    /// Total counts the rows across all pages, so the page count comes from Total and PageSize
    /// rather than from the length of Customers.
    /// </summary>
    public int Total { get; set; }
    public int MaxNumber { get; set; }
    public List<CustomerRow> Customers { get; set; } = new();
}

/// <summary>التاريخ 2026-06-13: نموذج إضافة/تعديل عميل (يطابق AddAccountCommand).</summary>
public sealed class CustomerForm
{
    public string? Name { get; set; }
    public int Number { get; set; }
    public string? PhoneNumber { get; set; }
    public string? SecondPhoneNumber { get; set; }
    public decimal AllowedValue { get; set; }
    public int MaximumPaymentPeriod { get; set; }
    public bool IsVIP { get; set; }
    public string? Email { get; set; }
    public string? Note { get; set; }
    public int? DefaultSaleType { get; set; }
    /// <summary>
    /// A new form defaults to complete data, active and starting now; DateTime.Now is read once
    /// when the object is constructed, in local time, not when it is saved.
    /// </summary>
    public bool IsCompletedData { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public DateTime StartDate { get; set; } = DateTime.Now;
}

/// <summary>التاريخ 2026-06-13: فلتر قائمة العملاء + ترقيم لفيو واحد.</summary>
public sealed class CustomerFilter
{
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
    public string? Name { get; set; }
    public string? Search { get; set; }

    /// <summary>
    /// Paging values and the fixed IsCompletedData flag are always present, and Search then Name
    /// follow only when they hold non-whitespace text, escaped; for example Name "Ali" on page 1
    /// gives "?CurrentPage=1&amp;PageSize=25&amp;IsCompletedData=true&amp;Name=Ali".
    /// </summary>
    public string ToQueryString()
    {
        var parts = new List<string>
        {
            $"CurrentPage={CurrentPage}",
            $"PageSize={PageSize}",
            // عميل غير مكتمل البيانات (من نقطة البيع) لا يظهر في الشاشة.
            "IsCompletedData=true",
        };
        if (!string.IsNullOrWhiteSpace(Search)) parts.Add($"Search={Uri.EscapeDataString(Search)}");
        if (!string.IsNullOrWhiteSpace(Name)) parts.Add($"Name={Uri.EscapeDataString(Name)}");
        return "?" + string.Join("&", parts);
    }
}
