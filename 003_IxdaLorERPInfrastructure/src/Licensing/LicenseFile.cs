using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Infrastructure.Licensing;

/// <summary>Wrapper format of an on-disk .lic file: signed payload JSON + base64 signature.</summary>
public sealed class LicenseFile
{
    public string PayloadJson { get; set; } = "";
    public string SignatureBase64 { get; set; } = "";
}

/// <summary>Parsed license payload (the signed content inside <see cref="LicenseFile.PayloadJson"/>).</summary>
public sealed class LicensePayload
{
    public Guid LicenseId { get; set; }
    public string Customer { get; set; } = "";
    public string[] HardwareFingerprints { get; set; } = Array.Empty<string>();
    public DateTime IssuedUtc { get; set; }
    public DateTime ExpiresUtc { get; set; }
    public string Algorithm { get; set; } = "";

    /// <summary>Customer id this license is bound to. Missing on legacy licenses.</summary>
    public Guid? CustomerId { get; set; }

    /// <summary>Back-compat with pre-multi-fingerprint license format.</summary>
    [JsonPropertyName("HardwareFingerprint")]
    public string? LegacyHardwareFingerprint { get => null; set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The single fingerprint is used only when no list is already present.
                if (HardwareFingerprints is null || HardwareFingerprints.Length == 0)
                    HardwareFingerprints = new[] { value! };
            }
        }
    }

    /// <summary>Token authorizing a hardware rebind. Missing on legacy licenses = not rebindable.</summary>
    public string? RebindToken { get; set; }

    /// <summary>Seed for the key used by <see cref="DataProtectionKeyHolder"/> for encrypted DB columns.</summary>
    public string? DataEncryptionSeed { get; set; }
}

/// <summary>Thrown when validation fails. <see cref="CurrentFingerprint"/> is populated on fingerprint mismatches so the UI can show it.</summary>
public sealed class LicenseValidationException : Exception
{
    public string? CurrentFingerprint { get; }

    /// <summary>
    /// Rebind failures pass null, so the UI shows no fingerprint for them.
    /// </summary>
    public LicenseValidationException(string message, string? currentFingerprint = null)
        : base(message) => CurrentFingerprint = currentFingerprint;
    public LicenseValidationException(string message, Exception inner, string? currentFingerprint = null)
        : base(message, inner) => CurrentFingerprint = currentFingerprint;
}
