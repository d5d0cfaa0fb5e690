/*
 * Checks a customer attestation file on disk and holds a process-wide key used to encrypt stored
 * strings. ValidateOrThrow reads the outer JSON and verifies the ECDSA root signature over the
 * exact UTF-8 bytes of its inner AttestationJson string. It then parses that inner string, checks
 * expiry and the customer key, and returns the result with a SHA-256 hash of the same string.
 * Every failure becomes a LicenseValidationException that carries the caller's fingerprint.
 * DataProtectionKeyHolder derives its key from a seed: Initialize must succeed before
 * EncryptedStringConverter will encrypt, and after Reset the converter stops encrypting.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace IxdaLor.ERP.Infrastructure.Licensing
{
    /// <summary>
    /// Validates the customer attestation file against the embedded master root public key.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public sealed class AttestationValidator
    {
        
        /// <summary>
        /// Base64 of a DER SubjectPublicKeyInfo, which ValidateOrThrow imports. The parameterless
        /// constructor uses it, while the internal constructor lets a different key be supplied.
        /// </summary>
        public const string EmbeddedRootPublicKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE2tPTqOklLynjxoigu8jomP3OE78AqqPNBXOIVrFASMoPFKmsV7v6mEegFvSwUKXeeH6l4r2SEOs9YtFmPQ3nmQ==";

        /// <summary>
        /// Shared by both Deserialize calls. With the serializer's default case-sensitive matching,
        /// JSON property names must match the C# property names exactly.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new()
        {
            WriteIndented = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// The key is not checked on construction. A bad value surfaces only when ValidateOrThrow
        /// imports it, and is reported as the build configuration error.
        /// </summary>
        private readonly string _rootPublicKeyBase64;

        /// <summary>Production constructor — uses the embedded master root public key.</summary>
        public AttestationValidator() : this(EmbeddedRootPublicKey)
        {
        }

        /// <summary>Internal constructor — allows override of the root key.</summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal AttestationValidator(string rootPublicKeyBase64)
        {
            _rootPublicKeyBase64 = rootPublicKeyBase64;
        }

        /// <summary>
        /// Validates the attestation file at <paramref name="attestationFilePath"/>.
        /// Checks: file exists, JSON parses, root signature valid, not expired, customer public key present.
        /// Returns the attestation result on success, throws <see cref="LicenseValidationException"/> on failure.
        /// </summary>
        public AttestationResult ValidateOrThrow(
            string attestationFilePath,
            string currentFingerprint)
        {
            // Both path guards run before any file IO, so a blank or missing path gets its own
            // message instead of an IO exception.
            if (string.IsNullOrWhiteSpace(attestationFilePath))
                throw new LicenseValidationException(
                    "Attestation file path is empty.", currentFingerprint);

            if (!File.Exists(attestationFilePath))
                throw new LicenseValidationException(
                    $"Customer attestation file not found: {attestationFilePath}",
                    currentFingerprint);

            AttestationFile file;
            try
            {
                var json = File.ReadAllText(attestationFilePath);
                // A JSON literal null deserializes to null and is reported as malformed. That
                // throw is not a JsonException, so it passes through the catch below unchanged.
                file = JsonSerializer.Deserialize<AttestationFile>(json, JsonOpts)
                       ?? throw new LicenseValidationException(
                              "Attestation file is empty or malformed.", currentFingerprint);
            }
            catch (JsonException ex)
            {
                throw new LicenseValidationException(
                    "Attestation file is not valid JSON.", ex, currentFingerprint);
            }

            // Both properties default to empty, so keys absent from the JSON land here. Explicit
            // JSON nulls are caught by the same check.
            if (string.IsNullOrWhiteSpace(file.AttestationJson) ||
                string.IsNullOrWhiteSpace(file.SignatureBase64))
                throw new LicenseValidationException(
                    "Attestation file is missing payload or signature.", currentFingerprint);

            // Verify root signature
            var payloadBytes = Encoding.UTF8.GetBytes(file.AttestationJson);
            byte[] sigBytes;
            // Bad Base64 in the signature gets its own message. The payload is not Base64-decoded;
            // it is verified and hashed as its raw UTF-8 text.
            try { sigBytes = Convert.FromBase64String(file.SignatureBase64); }
            catch (FormatException ex)
            { throw new LicenseValidationException("Attestation signature is not valid Base64.", ex, currentFingerprint); }

            // Disposed when the method exits, including through any of the throws below.
            using var rootKey = ECDsa.Create();
            try
            {
                // A Base64 decode failure of the stored key and a failed key import both land in
                // the catch below. The out value, the number of bytes read, is discarded.
                rootKey.ImportSubjectPublicKeyInfo(
                    Convert.FromBase64String(_rootPublicKeyBase64), out _);
            }
            catch (Exception ex)
            {
                throw new LicenseValidationException(
                    "Embedded root public key is invalid. This is a build configuration error — " +
                    "the application was not built with a valid Master Public Key from " +
                    "'sign-attestation init-master'.",
                    ex, currentFingerprint);
            }

            // VerifyData hashes the payload with SHA-256 itself and expects the signature in the
            // default IEEE P1363 r||s form. Changing even one character of AttestationJson,
            // including whitespace, makes the check fail.
            if (!rootKey.VerifyData(payloadBytes, sigBytes,  HashAlgorithmName.SHA256))
                throw new LicenseValidationException(
                    "Customer attestation signature is invalid. The file was not issued by the " +
                    "master authority or has been tampered with.",
                    currentFingerprint);

            // Deserialize inner payload
            CustomerAttestation attestation;
            try
            {
                // The inner JSON is parsed only after the signature has been checked, so every
                // field read below comes from signed text.
                attestation = JsonSerializer.Deserialize<CustomerAttestation>(
                                  file.AttestationJson, JsonOpts)
                              ?? throw new LicenseValidationException(
                                     "Attestation deserialized to null.", currentFingerprint);
            }
            catch (JsonException ex)
            {
                throw new LicenseValidationException(
                    "Attestation JSON is malformed.", ex, currentFingerprint);
            }

            // Expiry check
            if (attestation.ExpiresUtc.HasValue &&
                DateTime.UtcNow > attestation.ExpiresUtc.Value)
            {
                // A null ExpiresUtc means the attestation never expires. Otherwise it stays valid
                // up to and including the exact expiry instant, compared with the current UTC
                // time.
                throw new LicenseValidationException(
                    $"Customer attestation expired on {attestation.ExpiresUtc.Value:yyyy-MM-dd}. " +
                    $"Contact the software provider for a renewed attestation.",
                    currentFingerprint);
            }

            // Only the presence of the customer key is checked here; its format is not parsed.
            if (string.IsNullOrWhiteSpace(attestation.CustomerPublicKeyBase64))
                throw new LicenseValidationException(
                    "Customer attestation is missing the customer public key.", currentFingerprint);

            // Hash of the attestation JSON bytes.
            var attestationHash = ComputeAttestationHash(file.AttestationJson);

            // The hash covers the signed inner string, not the whole file. Reindenting the outer
            // file therefore leaves the hash unchanged, while any edit to AttestationJson changes
            // it.
            return new AttestationResult(attestation, attestationHash);
        }

        /// <summary>
        /// SHA-256 of the UTF-8 bytes of the attestation JSON string, lowercase hex.
        /// </summary>
        public static string ComputeAttestationHash(string attestationJson)
        {
            var bytes = Encoding.UTF8.GetBytes(attestationJson);
            var hash = SHA256.HashData(bytes);
            // The result is always 64 lowercase hex characters: 32 hash bytes at two characters
            // each.
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }

    /// <summary>Result returned after successful attestation validation.</summary>
    public sealed record AttestationResult(
        CustomerAttestation Attestation,
        string AttestationHash);

    /// <summary>
    /// Application-lifetime holder for the derived data protection key.
    /// Consumed by EF Core value converters that need access to the key.
    /// </summary>
    public static class DataProtectionKeyHolder
    {
        /// <summary>
        /// Null until Initialize succeeds, and null again after Reset. An Initialize call that
        /// throws leaves any earlier key in place, because the assignment happens last.
        /// </summary>
        private static byte[]? _key;

        /// <summary>True once <see cref="Initialize"/> has been called.</summary>
        public static bool IsAvailable => _key is not null;

        /// <summary>
        /// Derives the per-customer data protection key from the license payload's seed.
        /// </summary>
        public static void Initialize(string dataEncryptionSeedBase64, Guid customerId)
        {
            // Checks run in order: blank input, bad Base64, then wrong length. Each failure throws
            // an ArgumentException naming the parameter.
            if (string.IsNullOrWhiteSpace(dataEncryptionSeedBase64))
                throw new ArgumentException("DataEncryptionSeed is required.", nameof(dataEncryptionSeedBase64));

            byte[] seed;
            try
            {
                seed = Convert.FromBase64String(dataEncryptionSeedBase64);
            }
            catch (FormatException ex)
            {
                throw new ArgumentException("DataEncryptionSeed is not valid Base64.", nameof(dataEncryptionSeedBase64), ex);
            }

            // Only a 32-byte seed is accepted, for example 44 Base64 characters ending in a single
            // '=' pad.
            if (seed.Length != 32)
                throw new ArgumentException(
                    $"DataEncryptionSeed must be exactly 32 bytes after Base64 decode (got {seed.Length}).",
                    nameof(dataEncryptionSeedBase64));

            // HKDF-SHA256 uses the customer GUID's 16 bytes as salt and a fixed info label to
            // produce a 32-byte key. One seed therefore gives a different key for each customer,
            // and the same key on every run for any one customer.
            _key = System.Security.Cryptography.HKDF.DeriveKey(
                hashAlgorithmName: System.Security.Cryptography.HashAlgorithmName.SHA256,
                ikm: seed,
                outputLength: 32,
                salt: customerId.ToByteArray(),
                info: Encoding.UTF8.GetBytes("ERP-DataKey-v1"));
        }

        /// <summary>
        /// Clears the key.
        /// </summary>
        public static void Reset() => _key = null;

        /// <summary>
        /// Returns the derived data protection key, or throws if it has not been initialized.
        /// Consumed by <see cref="EncryptedStringConverter"/>.
        /// </summary>
        internal static byte[] GetKeyOrThrow()
        {
            // Returns the held array itself, not a copy.
            return _key ?? throw new InvalidOperationException(
                "Data protection key has not been initialized. " +
                "Either the license was never validated (missing call to LicenseBootstrap.EnsureActivated), " +
                "or the .lic is a legacy file without DataEncryptionSeed — in which case " +
                "EncryptedStringConverter should run in passthrough mode.");
        }
    }
}
