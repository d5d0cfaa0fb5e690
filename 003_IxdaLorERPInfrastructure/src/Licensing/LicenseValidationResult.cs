namespace IxdaLor.ERP.Infrastructure.Licensing
{
    /// <summary>Result of a successful license validation.</summary>
    public sealed record LicenseValidationResult(
        LicensePayload LicensePayload,
        CustomerAttestation Attestation,
        string AttestationHash);
}
