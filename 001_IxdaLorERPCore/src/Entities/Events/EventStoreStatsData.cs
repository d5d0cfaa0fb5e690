/*
 * Plain data holders for store-wide event statistics: a total count, the first and last event
 * times, counts per aggregate type and a list of event type names.
 */
namespace IxdaLor.ERP.Core.Entities.Events
{
    /// <summary>
    /// Represents aggregated statistics for the entire event store.
    /// </summary>
    public sealed class EventStoreStatsData
    {
        public int Total               { get; set; }
        public DateTime? FirstAt       { get; set; }
        public DateTime? LastAt        { get; set; }
        /// <summary>
        /// Both lists start empty, so readers see an empty list rather than null unless a setter
        /// assigns null.
        /// </summary>
        public List<AggregateTypeCount> AggregateTypes { get; set; } = [];
        public List<string> EventTypes { get; set; } = [];
    }

    public sealed class AggregateTypeCount
    {
        public int Count               { get; set; }
        public string AggregateType    { get; set; } = string.Empty;
    }
}
