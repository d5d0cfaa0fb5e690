using System.Text.Json;

namespace IxdaLor.ERP.Infrastructure.Messaging
{
    /// <summary>
    /// JSON options for broker messages: web defaults (camelCase names), as the stored event
    /// payloads are written.
    /// </summary>
    public static class JsonSerializerOptionsProvider
    {
        public static JsonSerializerOptions Default { get; } = new(JsonSerializerDefaults.Web);
    }
}
