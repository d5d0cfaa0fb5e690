namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>
/// التاريخ: 11/06/2026 — سجل حركات النظام (event store): نتيجة الاستعراض
/// (الإجمالي + صفوف الصفحة).
/// </summary>
public sealed class EventStoreBrowseResult
{
    public int Total { get; set; }
    /// <summary>
    /// Items is one page; Total counts all matching rows for paging.
    /// </summary>
    public List<EventStoreRow> Items { get; set; } = new();
}

/// <summary>
/// التاريخ: 11/06/2026 — لوحة السجل: إجمالي + فترة + توزيع حسب النوع + أنواع الأحداث.
/// </summary>
public sealed class EventStoreStats
{
    public int Total { get; set; }
    /// <summary>
    /// Nullable so an empty log has no period rather than a default date.
    /// </summary>
    public DateTime? FirstAt { get; set; }
    public DateTime? LastAt { get; set; }
    /// <summary>
    /// Count per aggregate type; EventTypes lists the names available for filtering.
    /// </summary>
    public List<AggregateTypeStat> AggregateTypes { get; set; } = new();
    public List<string> EventTypes { get; set; } = new();
}

/// <summary>التاريخ: 11/06/2026 — إحصاءة نوع التجميع (اسم العنصر + عدد الأحداث).</summary>
public sealed class AggregateTypeStat
{
    public string AggregateType { get; set; } = string.Empty;
    public int Count { get; set; }
}

/// <summary>One stored event as browsed; Payload is the event's JSON text.</summary>
public sealed class EventStoreRow
{
    public Guid Id { get; set; }
    public Guid AggregateId { get; set; }
    public string AggregateType { get; set; } = string.Empty;
    public string EventType { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public long SequenceNumber { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Payload { get; set; } = string.Empty;
}
