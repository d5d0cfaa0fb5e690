using System.Text.Json;

namespace IxdaLor.ERP.Core.Extensions;

/// <summary>
/// JSON text for values kept in a single string (claims, settings); Serialize and Deserialize use
/// the same options so a value read back matches the one written.
/// </summary>
public static class JsonExtensions
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    public static string Serialize<T>(this T value) => JsonSerializer.Serialize(value, Options);

    /// <summary>Returns default for null or blank text.</summary>
    public static T? Deserialize<T>(this string? json) =>
        string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, Options);
}
