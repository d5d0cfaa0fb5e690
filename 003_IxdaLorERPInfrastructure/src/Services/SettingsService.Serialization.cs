using System.Globalization;

namespace IxdaLor.ERP.Infrastructure.Services;

public sealed partial class SettingsService
{
    /// <summary>
    /// The text Deserialize reads back: invariant culture, enums as their numeric value, dates in
    /// round-trip form; a null value is stored as null.
    /// </summary>
    private static string? Serialize<T>(T? value) => value switch
    {
        null => null,
        Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
        DateTime d => d.ToString("O", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString()
    };
}
