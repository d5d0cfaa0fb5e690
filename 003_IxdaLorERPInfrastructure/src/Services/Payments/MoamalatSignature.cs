// ERP.Infrastructure/Services/Payments/MoamalatSignature.cs
// Computes the secure hash for the e-Payment (lightbox) redirect.
//
// Rule:
//   1. Sort the fields by KEY (ordinal)
//   2. Take each field's KEY and VALUE, joined by "=", e.g. amount=30000
//   3. Join them with "&"
//   4. HMAC-SHA256 that string, using the HEX-DECODED secure key as the key (not the raw hex text)
//   5. Output as HEX, UPPERCASE, as the hash string.
//
// The amount is always sent in MINOR units (×1000).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;
namespace IxdaLor.ERP.Infrastructure.Services.Payments;

/// <summary>
/// Example: 12.3456 becomes 12345.6, rounds to "12346"; the long cast overflows for extreme
/// decimals.
/// </summary>
public static class MoamalatSignature
{
    /// <summary>
    /// fields: every name/value posted to the gateway EXCEPT the secure hash itself.
    /// </summary>
    public static string Compute(string secureKeyHex, IReadOnlyDictionary<string, string> fields)
    {
        // Ordinal sort keeps "Amount" before "amount" regardless of culture; values are not
        // escaped, so an "&" or "=" inside one changes the signed string.
        var joined = string.Join("&", fields
            .OrderBy(field => field.Key, StringComparer.Ordinal) // ordinal, by key
            .Select(field => $"{field.Key}={field.Value}"));

        // FromHexString throws on odd length or non-hex characters; an unset key decodes to zero
        // bytes and still produces a hash.
        var keyBytes = Convert.FromHexString(secureKeyHex); // HEX-DECODE the key first
        using var hmac = new HMACSHA256(keyBytes);
        var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(joined)); // HMAC-SHA256 of the joined string
        // Uppercase hex of 32 bytes, always 64 characters.
        return Convert.ToHexString(hash); // hex, uppercase
    }

    /// <summary>
    /// Converts a decimal amount to the gateway's minor-units string (×1000, rounded
    /// away from zero).
    /// </summary>
    public static string ToMinorUnits(decimal amount)
        => ((long)Math.Round(amount * 1000m, MidpointRounding.AwayFromZero)).ToString(System.Globalization.CultureInfo.InvariantCulture);
}
