namespace IxdaLor.ERP.Infrastructure.Licensing
{
    /// <summary>
    /// Signed by the master root key. Contains the customer identity and their public key.
    /// </summary>
    public sealed class CustomerAttestation
    {
        /// <summary>
        /// Persistent customer identifier.
        /// </summary>
        public Guid CustomerId { get; set; }

        /// <summary>Human-readable customer name.</summary>
        public string CustomerName { get; set; } = "";

        /// <summary>
        /// ECDSA P-256 public key (base64 SubjectPublicKeyInfo).
        /// </summary>
        public string CustomerPublicKeyBase64 { get; set; } = "";

        /// <summary>UTC timestamp when this attestation was issued.</summary>
        public DateTime IssuedUtc { get; set; }

        /// <summary>
        /// Optional expiry (UTC).
        /// </summary>
        public DateTime? ExpiresUtc { get; set; }

        /// <summary>
        /// Starts at 1 when the field is absent from the JSON.
        /// </summary>
        public int SerialNumber { get; set; } = 1;

        /// <summary>
        /// Informational only; verification always uses ECDSA with SHA-256, whatever this value
        /// says.
        /// </summary>
        public string Algorithm { get; set; } = "ECDSA-P256-SHA256";
    }

    /// <summary>
    /// The file format on disk: attestation payload + root signature.
    /// </summary>
    public sealed class AttestationFile
    {
        /// <summary>
        /// Kept as a string, not a nested object, so the signed bytes stay exactly as issued.
        /// </summary>
        public string AttestationJson { get; set; } = "";
        public string SignatureBase64 { get; set; } = "";
    }
}
