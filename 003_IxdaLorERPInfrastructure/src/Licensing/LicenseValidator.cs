/*
 * Checks that this machine may run the product by chaining two signed files. First the attestation
 * is validated, which supplies the customer public key. Then the .lic wrapper is read, and its
 * payload signature is verified with that key. After that the payload is parsed and its
 * CustomerId, hardware fingerprint list and expiry are checked. Every failure throws
 * LicenseValidationException carrying the fingerprint that was read, and success returns the
 * payload, the attestation and its hash.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Infrastructure.Services;

namespace IxdaLor.ERP.Infrastructure.Licensing
{
    /// <summary>
    /// Validates ERP installation authorization using twin artifacts:
    ///   • <c>attestation.json</c> — installation claim signed by the
    ///     Installation Authority, public-key-bound + hardware-bound.
    ///   • <c>*.lic</c> — product license signed by the customer's
    ///     License Authority with the private key matching the
    ///     CustomerPublicKeyBase64 declared in the attestation.
    ///     Independent ECDSA signature.
    ///
    /// Two-file design rationale: the Installation Authority's private
    /// key never leaves the vendor's machine; the customer's License
    /// Authority keypair is per-customer and signs only the .lic.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public sealed class LicenseValidator : ILicenseValidator
    {
        /// <summary>
        /// Both the outer license file and the inner payload are deserialized with these shared
        /// options.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions
        {
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        /// <summary>
        /// Runs step 1 and supplies the attestation whose customer key verifies the .lic.
        /// </summary>
        private readonly AttestationValidator _attestationValidator;
        private readonly ILogger<LicenseValidator>? _logger;

        public LicenseValidator(ILogger<LicenseValidator>? logger = null)
            : this(new AttestationValidator(), logger) { }

        /// <summary>
        /// This constructor accepts an AttestationValidator from outside. It is hidden from
        /// IntelliSense and internal to the assembly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal LicenseValidator(AttestationValidator attestationValidator, ILogger<LicenseValidator>? logger = null)
        {
            _attestationValidator = attestationValidator;
            _logger = logger;
        }

        /// <summary>
        /// The order matters: the attestation is checked first because the signature check needs
        /// its key, and the payload is parsed only after its signature is verified.
        /// </summary>
        public LicenseValidationResult ValidateOrThrow(string licenseFilePath, string attestationFilePath)
        {
            // The fingerprint is read once, up front, so every exception can report it. Any
            // failure to read it yields null, which is only rejected later in step 3.
            var currentFingerprint = SafeReadFingerprint();

            // ── Step 1 — Attestation ──
            var attestationResult = _attestationValidator.ValidateOrThrow(attestationFilePath, currentFingerprint);
            var attestation = attestationResult.Attestation;

            if (string.IsNullOrWhiteSpace(licenseFilePath))
                throw new LicenseValidationException("License file path is empty.", currentFingerprint);
            if (!File.Exists(licenseFilePath))
                throw new LicenseValidationException($"License file not found: {licenseFilePath}", currentFingerprint);

            LicenseFile licenseFile;
            try
            {
                var licJson = File.ReadAllText(licenseFilePath);
                // A JSON literal null deserializes to null, and the ?? turns that into a license
                // error. This exception is not a JsonException, so it passes through the catch
                // unchanged.
                licenseFile = JsonSerializer.Deserialize<LicenseFile>(licJson, JsonOpts)
                    ?? throw new LicenseValidationException("License file is empty or malformed.", currentFingerprint);
            }
            catch (JsonException ex)
            {
                throw new LicenseValidationException("License file is not valid JSON.", ex, currentFingerprint);
            }

            if (string.IsNullOrWhiteSpace(licenseFile.PayloadJson) || string.IsNullOrWhiteSpace(licenseFile.SignatureBase64))
                throw new LicenseValidationException("License file is missing payload or signature.", currentFingerprint);

            // The signature covers the exact payload text as UTF-8 bytes, so any change to the
            // string, even whitespace, fails verification.
            var payloadBytes = Encoding.UTF8.GetBytes(licenseFile.PayloadJson);
            byte[] signatureBytes;
            try { signatureBytes = Convert.FromBase64String(licenseFile.SignatureBase64); }
            catch (FormatException ex) { throw new LicenseValidationException("Signature is not valid Base64.", ex, currentFingerprint); }

            // Verify .lic signature against the customer's public key (from attestation).
            using var licenseKey = ECDsa.Create();
            try
            {
                var customerPubBytes = Convert.FromBase64String(attestation.CustomerPublicKeyBase64);
                // The key is expected in SubjectPublicKeyInfo form. Base64 errors and import
                // errors are both reported as a malformed key.
                licenseKey.ImportSubjectPublicKeyInfo(customerPubBytes, out _);
            }
            catch (Exception ex)
            {
                throw new LicenseValidationException("Customer public key in attestation is malformed.", ex, currentFingerprint);
            }
            // The ECDSA signature is verified over SHA-256 of the payload bytes. A false result
            // means the signature does not match this customer key.
            if (!licenseKey.VerifyData(payloadBytes, signatureBytes, HashAlgorithmName.SHA256))
                throw new LicenseValidationException(
                    "License signature verification failed. The .lic was not signed by the customer key in the attestation — "
                    + "either the file was tampered, or it was issued by a different License Authority than the one bound to this installation.",
                    currentFingerprint);

            // ── Step 2 — Parse inner payload ──
            LicensePayload payload;
            try
            {
                // This is the same PayloadJson string that was verified above, so only signed
                // content is trusted.
                payload = JsonSerializer.Deserialize<LicensePayload>(licenseFile.PayloadJson, JsonOpts)
                    ?? throw new LicenseValidationException("Payload deserialized to null.", currentFingerprint);
            }
            catch (JsonException ex)
            {
                throw new LicenseValidationException("Payload JSON is malformed.", ex, currentFingerprint);
            }

            // CustomerId present? Required for data encryption key derivation;
            // .lic files without a CustomerId are refused.
            if (!payload.CustomerId.HasValue || payload.CustomerId == Guid.Empty)
                throw new LicenseValidationException(
                    "License file does not carry a valid CustomerId — required for data encryption key derivation. "
                    + "Reissue from the customer's License Authority.",
                    currentFingerprint);

            // ── Step 3 — Hardware fingerprint match ──
            if (string.IsNullOrWhiteSpace(currentFingerprint))
                throw new LicenseValidationException(
                    "تعذّر قراءة بصمة هذا الجهاز. تأكّد من تشغيل النظام كمسؤول وأن WMI مفعَّل.",
                    currentFingerprint);

            // Each licensed entry is trimmed and lower-cased, but the current fingerprint is
            // compared as read, using ordinal comparison. For example, the entry " AB12 " becomes
            // "ab12" and matches only a current value of exactly "ab12". A null list or a list of
            // blank entries never matches.
            bool fpMatches = payload.HardwareFingerprints != null
                && payload.HardwareFingerprints.Any(fp => !string.IsNullOrWhiteSpace(fp)
                    && string.Equals(fp.Trim().ToLowerInvariant(), currentFingerprint, StringComparison.Ordinal));

            if (!fpMatches)
            {
                // The log records the current fingerprint and the number of licensed entries, with
                // 0 when the list is null.
                _logger?.LogError(
                    "License fingerprint mismatch. Current={Current} not in licensed list ({Count} devices)",
                    currentFingerprint, payload.HardwareFingerprints?.Length ?? 0);
                throw new LicenseValidationException(
                    "License is not valid for this machine. This device's hardware fingerprint is not in the licensed list. "
                    + "Current fingerprint: " + currentFingerprint,
                    currentFingerprint);
            }

            // ── Step 4 — Expiry ──
            if (DateTime.UtcNow > payload.ExpiresUtc)
                throw new LicenseValidationException(
                    $"License expired on {payload.ExpiresUtc:yyyy-MM-dd}. Renew with the license authority.",
                    currentFingerprint);

            // Reached only when the expiry check passed. That check uses strict greater-than
            // against UTC now, so a license is still accepted at exactly ExpiresUtc.
            _logger?.LogInformation("License validated for customer={Customer}, expires={Expires:yyyy-MM-dd}",
                payload.Customer, payload.ExpiresUtc);

            // The attestation hash is passed through from the attestation result unchanged.
            return new LicenseValidationResult(payload, attestation, attestationResult.AttestationHash);
        }

        /// <summary>
        /// The bare catch turns any exception from HardwareFingerprint.Current into null, so
        /// reading the fingerprint never throws here.
        /// </summary>
        private static string? SafeReadFingerprint()
        {
            try { return HardwareFingerprint.Current; }
            catch { return null; }
        }
    }
}
