using System.Text.Json;

namespace IxdaLor.ERP.Core.Extensions
{
    /// <summary>
    /// JSON text for values carried as strings, such as the permission list of a claim.
    /// </summary>
    public static class JsonExtensions
    {
        public static string Serialize<T>(this T value) => JsonSerializer.Serialize(value);

        public static T Deserialize<T>(this string json) => JsonSerializer.Deserialize<T>(json)!;
    }
}
