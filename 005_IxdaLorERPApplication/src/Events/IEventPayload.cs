namespace IxdaLor.ERP.Application.Events
{
    public interface IEventPayload
    {
        string AggregateType { get; }
        string EventType { get; }
        /// <summary>
        /// Payload schema version, so that readers can handle older events.
        /// </summary>
        int Version { get; }
    }

    /// <summary>
    /// Tenant and user values used when events are published outside a request.
    /// </summary>
    public static class BackfillConstants
    {
        /// <summary>
        /// Used as tenant and user when no request context exists.
        /// </summary>
        public const string TenantId = "default";
        public const string UserId   = "system-backfill";
    }
}
