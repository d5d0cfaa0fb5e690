/*
 * Money prints two fixed decimals with thousands separators, and Qty prints up to three decimals
 * and drops trailing zeros. Both use the invariant culture, so the output never changes with the
 * browser locale.
 */
using System.Globalization;

namespace IxdaLor.ERP.Web.Infrastructure;

/// <summary>
/// Number formatting helpers using the invariant culture.
/// </summary>
public static class Fmt
{
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string Money(decimal value) => value.ToString("N2", Inv);
    /// <summary>
    /// A null amount prints as 0.00.
    /// </summary>
    public static string Money(decimal? value) => (value ?? 0).ToString("N2", Inv);
    /// <summary>
    /// For example, 1234.5 gives 1,234.5, 2 gives 2, and 0.1234 gives 0.123.
    /// </summary>
    public static string Qty(decimal value) => value.ToString("#,##0.###", Inv);
}
