namespace IxdaLor.ERP.Core.Domains.Licensing;

/// <summary>
/// Categorises a row in the license ledger.
/// </summary>
public enum LicenseEventType
{
    /// <summary>System was first bound to a customer license.</summary>
    Activated = 0,

    /// <summary>Signature verified successfully on startup; recorded for the audit trail.</summary>
    BootSucceeded,

    /// <summary>Admin re-signed the license against the current fingerprint.</summary>
    Rebound,

    /// <summary>Currently-loaded license has crossed the expiry warning threshold.</summary>
    ExpiringSoon,

    /// <summary>License file exists but signature verification failed.</summary>
    SignatureInvalid,

    /// <summary>Fingerprint in the license does not match runtime probes.</summary>
    FingerprintNotLicensed,

    /// <summary>Activation file bytes changed against the stored stamp.</summary>
    LicenseFileReplaced,

    /// <summary>Multi-device license observed fewer fingerprints than the binding expects.</summary>
    DeviceRemovedFromLicense,

    /// <summary>Marker fingerprints still match but the stored snapshot fingerprint differs.</summary>
    HardwareChanged,

    /// <summary>Binary tamper detected and attestation is missing/invalid.</summary>
    BinaryTampered,

    /// <summary>License is past its expiry.</summary>
    Expired,

    /// <summary>Rebind from the Settings page failed (corrupt or empty license file).</summary>
    RebindFailed,

    /// <summary>Attestation file present but signature/decode failed verification.</summary>
    AttestationInvalid,

    /// <summary>Attestation file's expiry is in the past.</summary>
    AttestationExpired,

    /// <summary>Attestation file's bytes changed against its stored stamp.</summary>
    AttestationFileReplaced,

    /// <summary>Attestation customer disagrees with the activation license customer.</summary>
    AttestationCustomerMismatch,

    /// <summary>Current time went behind the binding's last verified UTC.</summary>
    ClockRollback,

    /// <summary>A device registration was consumed and its fingerprint enrolled.</summary>
    DeviceRegistered,

    /// <summary>Build identity changed under an authorized upgrade; the binding is rebound.</summary>
    BinaryUpgraded,

    /// <summary>The activation binding was reset.</summary>
    ActivationReset,

    /// <summary>License validation failed for a reason not classed above.</summary>
    LicenseNotSigned,
}
