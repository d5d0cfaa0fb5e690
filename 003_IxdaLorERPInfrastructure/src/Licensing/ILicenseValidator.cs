namespace IxdaLor.ERP.Infrastructure.Licensing;

/// <summary>
/// Verifies the operator-supplied activation envelope (license
/// certificate + attestation) and returns the validation result,
/// or refuses to start with a clear error message.
/// </summary>
public interface ILicenseValidator
{
    /// <summary>
    /// Validate the envelope at the given paths or throw.
    /// </summary>
    /// <param name="licenseFilePath">Path to the license certificate.</param>
    /// <param name="attestationFilePath">Path to the attestation envelope.</param>
    /// <returns>The result of the validation.</returns>
    LicenseValidationResult ValidateOrThrow(string? licenseFilePath, string? attestationFilePath);
}
