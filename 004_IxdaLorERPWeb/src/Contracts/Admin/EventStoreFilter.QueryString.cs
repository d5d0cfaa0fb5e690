/*
 * Holds paging and filter criteria for the event log and turns them into a query string: page and
 * pageSize always, other fields only when set.
 */
namespace IxdaLor.ERP.Web.Contracts.Admin;

public sealed class EventStoreFilter
{
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 25;
    public string? Search { get; set; }
    public string? AggregateType { get; set; }
    public string? EventType { get; set; }
    public DateTime? From { get; set; }
    public DateTime? To { get; set; }

    public string ToQueryString()
    {
        var parts = new List<string>
        {
            $"page={Page}",
            $"pageSize={PageSize}"
        };
        // Blank or whitespace-only text filters are skipped, and values are escaped so an & or =
        // inside them cannot split the pair.
        if (!string.IsNullOrWhiteSpace(Search)) parts.Add("search=" + Uri.EscapeDataString(Search));
        if (!string.IsNullOrWhiteSpace(AggregateType)) parts.Add("aggregateType=" + Uri.EscapeDataString(AggregateType));
        if (!string.IsNullOrWhiteSpace(EventType)) parts.Add("eventType=" + Uri.EscapeDataString(EventType));
        if (From.HasValue) parts.Add("from=" + Uri.EscapeDataString(From.Value.ToString("o")));
        if (To.HasValue) parts.Add("to=" + Uri.EscapeDataString(To.Value.ToString("o")));
        // The defaults with no filters give page=1&pageSize=25, with no leading ?.
        return string.Join("&", parts);
    }
}
