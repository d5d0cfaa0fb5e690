/*
 * Gates application startup on licensing. The caller supplies an ERPDbContext and the .lic and
 * attestation file paths. EnsureActivated migrates the database, hashes the hardware fingerprint
 * and the running binary, and has the validator check the file pair. On a first boot it creates
 * the activation and device rows; on later boots it checks the clock, attestation, customer,
 * license, hardware and binary against the stored pin. Each check that rejects the files or the
 * stored pin writes a LicenseAuditEvent through TryRecordEvent and then throws
 * LicenseValidationException. ForceRebind swaps the single activation row for one bound to the
 * current hardware. A successful boot or rebind ends by trying to set up the data-protection key
 * from the license payload.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Core.Domains.Licensing;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Infrastructure.Services;
using System.Security.Cryptography;
using System.Text;

namespace IxdaLor.ERP.Infrastructure.Licensing;

/// <summary>Result of a successful activation or re-validation. Contains the licensee info for display in the UI.</summary>
public sealed class LicenseStatus
{
    public Guid LicenseId { get; init; }
    public string Customer { get; init; } = "";
    public DateTime ExpiresUtc { get; init; }
    /// <summary>
    /// Set by BuildStatus from the days left, rounded up, so a license with a few hours left
    /// reports 1; it reaches zero or goes negative once the expiry time has passed.
    /// </summary>
    public int DaysUntilExpiry { get; init; }
    public bool ExpiringSoon { get; init; }
    /// <summary>
    /// True only on the branch that creates the activation row; re-verified boots return false.
    /// </summary>
    public bool FirstBoot { get; init; }
}

/// <summary>
/// Runs at application startup before any repositories are used.
/// Every boot runs EF migrations and verifies the license and attestation files.
/// On first boot: pins the DB to {attestation, license, hardware}.
/// On subsequent boots: re-verifies the pin and records any hardware/clock/binary change.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class LicenseBootstrap
{
    /// <summary>
    /// Inclusive threshold in BuildStatus: 30 days left gives ExpiringSoon and an ExpiringSoon
    /// audit event, while 31 days left does not.
    /// </summary>
    private const int ExpiryWarningDays = 30;

    /// <summary>Clock backwards by more than this many days is treated as a rollback attempt and blocks boot.</summary>
    private const int ClockRollbackToleranceDays = 7;

    /// <summary>
    /// Checks the license/attestation file pair; its result supplies the payload, the attestation
    /// and the attestation hash that get pinned or compared.
    /// </summary>
    private readonly ILicenseValidator _validator;
    /// <summary>
    /// May be null; every log call uses ?. so a null logger only silences logging, while audit
    /// events are still written.
    /// </summary>
    private readonly ILogger<LicenseBootstrap>? _logger;

    public LicenseBootstrap(ILicenseValidator validator, ILogger<LicenseBootstrap>? logger = null)
    {
        _validator = validator;
        _logger = logger;
    }

    /// <summary>Validate, migrate, and record. Throws <see cref="LicenseValidationException"/> on any failure.</summary>
    public LicenseStatus EnsureActivated(ERPDbContext db, string licenseFilePath, string attestationFilePath)
    {
        // Runs before migration and outside the try block, so an exception from here propagates
        // without any audit event.
        HardwareFingerprint.Selftest();

        // Migration has to finish before any query or audit write, because the activation, device
        // and audit tables must exist; the execution strategy lets a retrying provider re-run the
        // whole Migrate call.
        db.Database.CreateExecutionStrategy().Execute(() => db.Database.Migrate());

        // Only this normalized hash goes into activation rows and audit events; the raw
        // HardwareFingerprint.Current is passed only into exceptions so the UI can show it.
        var currentFingerprintHash = HashFingerprint(HardwareFingerprint.Current);
        var ownBinaryHash = ComputeOwnBinaryHash();
        // Recorded on each re-verified boot and used by IsUpgradeTo to tell a version bump from a
        // changed binary at the same version.
        var currentVersion = AppVersion.Display;

        // Single source of truth: license file + attestation verified together.
        LicenseValidationResult v;
        try
        {
            v = _validator.ValidateOrThrow(licenseFilePath, attestationFilePath);
        }
        catch (LicenseValidationException ex)
        {
            // The exception message text decides the event type; rethrow keeps the original
            // exception and stack for the caller.
            var eventType = ClassifyValidationFailure(ex.Message);
            TryRecordEvent(db, eventType, success: false, fingerprintHash: currentFingerprintHash, details: ex.Message);
            throw;
        }

        var license = v.LicensePayload;
        var attestation = v.Attestation;
        var attestationHash = v.AttestationHash;

        // SingleOrDefault throws if more than one activation row exists, so both boot and rebind
        // rely on the table holding at most one row.
        var existing = db.SystemActivations.SingleOrDefault();

        if (existing == null)
        {
            // First-boot activation: pin to {attestation-customer, license, hardware}.
            var sa = SystemActivation.Activate(
                license.LicenseId, license.Customer, currentFingerprintHash,
                license.IssuedUtc, license.ExpiresUtc,
                attestationHash, attestation.CustomerId);
            // Everything added in this branch is persisted by the SaveChanges inside the
            // TryRecordEvent call below, because EF saves all pending changes together.
            sa.RecordBoot();
            db.SystemActivations.Add(sa);

            var appHash = ownBinaryHash;
            var firstDevice = DeviceActivation.Register(sa.Id, currentFingerprintHash);
            // The first device stores an empty version string; the binary check on later boots
            // runs only once a non-empty LastBootBinaryHash is stored.
            firstDevice.RecordBoot(appHash, "");
            db.DeviceActivations.Add(firstDevice);

            TryRecordEvent(db, LicenseEventType.Activated, success: true,
                licenseId: license.LicenseId, customer: license.Customer,
                fingerprintHash: currentFingerprintHash,
                details: $"AttestationCustomerId={attestation.CustomerId}, Serial={attestation.SerialNumber}");

            // Saves anything still pending, for example the activation rows if the audit save
            // failed, since that failure detaches only audit events.
            db.SaveChanges();
            _logger?.LogInformation(
                "System activated for the first time. LicenseId={LicenseId} Customer={Customer} AttestationCustomerId={AttestationCustomerId}",
                license.LicenseId, license.Customer, attestation.CustomerId);

            // Runs only after the activation is saved; a missing seed or a key error is logged and
            // does not stop the boot.
            TryInitializeDataKey(license);

            return BuildStatus(db, license, currentFingerprintHash, firstBoot: true);
        }

        // Subsequent boot: verify pin, license, hardware, binary.

        // Rollback-threshold, not strict inequality — avoids flagging normal timezone/DST drift.
        if (DateTime.Now < existing.MaxObservedUtc.AddDays(-ClockRollbackToleranceDays))
        {
            // With MaxObservedUtc on day 20 and a 7-day tolerance, boot is blocked only when the
            // clock reads earlier than day 13; a clock on day 14 passes.
            TryRecordEvent(db, LicenseEventType.ClockRollback, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: $"Clock rollback detected: system clock at {DateTime.Now:yyyy-MM-dd HH:mm} " +
                         $"is behind MaxObserved {existing.MaxObservedUtc:yyyy-MM-dd HH:mm} by more than {ClockRollbackToleranceDays} days.");
            throw new LicenseValidationException(
                $"System clock moved backward to {DateTime.Now:yyyy-MM-dd}. " +
                $"Last observed time was {existing.MaxObservedUtc:yyyy-MM-dd}. " +
                "If the clock was reset legitimately (e.g. CMOS battery), restore correct date and try again.",
                HardwareFingerprint.Current);
        }

        // Upgrade legacy SystemActivation rows (pre-attestation schema).
        if (existing.AttestationHash.Length == 0)
        {
            // Legacy rows with an empty stored hash accept whatever attestation is presented now;
            // the pin is persisted by the SaveChanges inside the TryRecordEvent call that follows.
            existing.PinAttestation(attestationHash, attestation.CustomerId);
            TryRecordEvent(db, LicenseEventType.Activated, success: true,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: $"Legacy SystemActivation upgraded — pinned AttestationCustomerId={attestation.CustomerId}, Serial={attestation.SerialNumber}");
            _logger?.LogWarning(
                "Legacy SystemActivation row upgraded with attestation pinning. Customer={Customer}", existing.Customer);
        }
        else if (!FixedTimeStringEquals(existing.AttestationHash, attestationHash))
        {
            TryRecordEvent(db, LicenseEventType.AttestationFileReplaced, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: "Pinned attestation hash differs from current file.");
            throw new LicenseValidationException(
                "Customer attestation file does not match the one pinned at activation. " +
                "Either the .lict was replaced, or this database was activated under a different attestation.",
                HardwareFingerprint.Current);
        }

        // Cross-check: attestation.CustomerId should match the CustomerId pinned at activation.
        if (existing.AttestationCustomerId != Guid.Empty &&
            existing.AttestationCustomerId != attestation.CustomerId)
        {
            // A stored AttestationCustomerId of Guid.Empty skips this cross-check entirely.
            TryRecordEvent(db, LicenseEventType.AttestationCustomerMismatch, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: $"DB pinned to CustomerId={existing.AttestationCustomerId}, attestation carries {attestation.CustomerId}");
            throw new LicenseValidationException(
                "Attestation CustomerId does not match the one pinned at activation.",
                HardwareFingerprint.Current);
        }

        // Unknown license ID → tampering.
        if (existing.LicenseId != license.LicenseId)
        {
            // The license ID stays fixed for the life of the activation; only ForceRebind replaces
            // the row, and it also requires the same ID.
            TryRecordEvent(db, LicenseEventType.LicenseFileReplaced, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: $"DB pinned to {existing.LicenseId}, .lic carries {license.LicenseId}");
            throw new LicenseValidationException(
                "License file does not match the activation record in the database. " +
                "The .lic file was replaced with a different license after activation.",
                HardwareFingerprint.Current);
        }

        // Route through HashFingerprint so matching ignores whitespace + case.
        var storedSet = license.HardwareFingerprints ?? Array.Empty<string>();
        // Each listed fingerprint is normalized and hashed the same way as the current one, so "
        // ABC " in the license matches a stored hash made from "abc". This tests whether the
        // fingerprint pinned at activation is still listed, not the current machine. A null list
        // becomes empty and fails.
        var matchesLicense = storedSet.Any(fp =>
            FixedTimeStringEquals(HashFingerprint(fp), existing.LicensedFingerprintHash));
        if (!matchesLicense)
        {
            TryRecordEvent(db, LicenseEventType.DeviceRemovedFromLicense, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash);
            throw new LicenseValidationException(
                "The original activation device was removed from the license. Contact the license authority.",
                HardwareFingerprint.Current);
        }

        // Devices are keyed by activation ID plus fingerprint hash, so after a rebind the new
        // activation ID means earlier device rows no longer match.
        var device = db.DeviceActivations.SingleOrDefault(d =>
            d.SystemActivationId == existing.Id && d.FingerprintHash == currentFingerprintHash);

        if (device is null)
        {
            // The new device gets its first binary hash and version from the RecordBoot call after
            // this if/else, so it skips the tamper check on this boot.
            device = DeviceActivation.Register(existing.Id, currentFingerprintHash);
            db.DeviceActivations.Add(device);
            TryRecordEvent(db, LicenseEventType.DeviceRegistered, success: true,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                details: "New authorized device registered under existing activation.");
            _logger?.LogInformation("Authorized device registered. LicenseId={LicenseId} Customer={Customer}",
                license.LicenseId, license.Customer);
        }
        else if (device.LastBootBinaryHash.Length > 0 && !FixedTimeStringEquals(device.LastBootBinaryHash, ownBinaryHash))
        {
            // A changed hash is accepted only if IsUpgradeTo approves the current version; a
            // different binary reporting a version it does not accept is treated as tampering.
            if (device.IsUpgradeTo(currentVersion))
            {
                // Legit version bump. Log + proceed (RecordBoot will pin the new hash).
                TryRecordEvent(db, LicenseEventType.BinaryUpgraded, success: true,
                    licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                    details: $"Binary upgraded from version {device.LastBootVersion} to {currentVersion}.");
                _logger?.LogInformation("Binary upgrade accepted: {Old} -> {New}", device.LastBootVersion, currentVersion);
            }
            else
            {
                TryRecordEvent(db, LicenseEventType.BinaryTampered, success: false,
                    licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash,
                    details: $"Expected binary hash {device.LastBootBinaryHash}, got {ownBinaryHash}");
                throw new LicenseValidationException(
                    "Application binary has been modified since last boot. " +
                    "The assembly hash does not match what was pinned at the previous successful start of this device. " +
                    "This usually means the .dll/.exe was patched (e.g. to bypass licensing). Reinstall from the original source.",
                    HardwareFingerprint.Current);
            }
        }

        // Stores the current binary hash and version, which re-pins the baseline after an accepted
        // upgrade or a first boot on a new device.
        device.RecordBoot(ownBinaryHash, currentVersion);
        existing.RecordBoot();
        TryRecordEvent(db, LicenseEventType.BootSucceeded, success: true,
            licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: currentFingerprintHash);
        // Commits the boot records; the BootSucceeded event above has already saved its own row
        // and any pending changes with it.
        db.SaveChanges();
        _logger?.LogInformation("License re-verified at boot. Customer={Customer}", existing.Customer);

        TryInitializeDataKey(license);

        return BuildStatus(db, license, currentFingerprintHash, firstBoot: false);
    }

    /// <summary>
    /// Order matters: any message mentioning "attestation" is classified first, so "attestation
    /// expired" gives AttestationExpired rather than Expired. A message that matches no keyword
    /// falls through to LicenseNotSigned, e.g. "file missing".
    /// </summary>
    private static LicenseEventType ClassifyValidationFailure(string message)
    {
        if (message.Contains("attestation", StringComparison.OrdinalIgnoreCase))
        {
            if (message.Contains("expired", StringComparison.OrdinalIgnoreCase))
                return LicenseEventType.AttestationExpired;
            if (message.Contains("CustomerId", StringComparison.OrdinalIgnoreCase)
                || message.Contains("different customer", StringComparison.OrdinalIgnoreCase))
                return LicenseEventType.AttestationCustomerMismatch;
            return LicenseEventType.AttestationInvalid;
        }
        if (message.Contains("signature", StringComparison.OrdinalIgnoreCase))
            return LicenseEventType.SignatureInvalid;
        if (message.Contains("expired", StringComparison.OrdinalIgnoreCase))
            return LicenseEventType.Expired;
        return LicenseEventType.LicenseNotSigned;
    }

    /// <summary>
    /// Reads only the key seed straight from the .lic JSON, separately from EnsureActivated, and
    /// returns whether DataProtectionKeyHolder ended up available.
    /// </summary>
    public bool TryInitializeDataKeyFromFile(string licenseFilePath)
    {
        if (!File.Exists(licenseFilePath))
        {
            _logger?.LogWarning("License file not found at {Path}. Encrypted columns will read as empty and new writes will be plaintext.",
                licenseFilePath);
            return false;
        }

        try
        {
            var json = File.ReadAllText(licenseFilePath);
            // Two-stage parse: the outer wrapper first, then its PayloadJson string as a
            // LicensePayload; either stage yielding null gives false.
            var lic = System.Text.Json.JsonSerializer.Deserialize<LicenseFile>(json);
            var payload = lic is null
                ? null
                : System.Text.Json.JsonSerializer.Deserialize<LicensePayload>(lic.PayloadJson);
            if (payload is null)
            {
                _logger?.LogWarning("License file at {Path} could not be parsed.", licenseFilePath);
                return false;
            }

            TryInitializeDataKey(payload);
            // Returns the holder's state rather than true, because TryInitializeDataKey logs its
            // own failures and returns nothing.
            return DataProtectionKeyHolder.IsAvailable;
        }
        catch (Exception ex)
        {
            // Any exception, including malformed JSON, is logged and reported as false instead of
            // propagating.
            _logger?.LogError(ex, "Failed to read data protection key from {Path}.", licenseFilePath);
            return false;
        }
    }
    private void TryInitializeDataKey(LicensePayload payload)
    {
        // Both the seed and CustomerId are needed; if either is missing the key is not initialized
        // and encrypted columns stay in plaintext mode.
        if (string.IsNullOrWhiteSpace(payload.DataEncryptionSeed) || !payload.CustomerId.HasValue)
        {
            _logger?.LogInformation("License has no DataEncryptionSeed/CustomerId — running in legacy plaintext mode for encrypted columns.");
            return;
        }

        try
        {
            DataProtectionKeyHolder.Initialize(payload.DataEncryptionSeed, payload.CustomerId.Value);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to initialize data protection key from license. Encrypted columns will be unreadable this session.");
        }
    }
    /// <summary>
    /// Re-binds this database to the current hardware. The supplied rebind token must match the
    /// token signed into the .lic file, and the license and attestation must be the ones pinned at
    /// activation. The pinned license/customer identity is preserved; the hardware fingerprint is
    /// replaced and a fresh device record is registered.
    /// </summary>
    public void ForceRebind(ERPDbContext db, string licenseFilePath, string attestationFilePath, string suppliedRebindToken)
    {
        // The token is checked for presence before Selftest, migration or any database access, so
        // an empty token writes no audit event.
        if (string.IsNullOrWhiteSpace(suppliedRebindToken))
            throw new LicenseValidationException("Rebind token is required.", currentFingerprint: null);

        HardwareFingerprint.Selftest();
        db.Database.CreateExecutionStrategy().Execute(() => db.Database.Migrate());

        var newFp = HashFingerprint(HardwareFingerprint.Current);
        var ownBinaryHash = ComputeOwnBinaryHash();

        // Validate the license/attestation file pair.
        LicenseValidationResult v;
        try
        {
            v = _validator.ValidateOrThrow(licenseFilePath, attestationFilePath);
        }
        catch (LicenseValidationException ex)
        {
            // Every validator failure here is recorded as RebindFailed, with the message in the
            // details, rather than classified like the boot path.
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                fingerprintHash: newFp, details: $"Validator rejected files during rebind: {ex.Message}");
            throw;
        }

        var license = v.LicensePayload;
        var attestation = v.Attestation;
        var attestationHash = v.AttestationHash;

        if (string.IsNullOrWhiteSpace(license.RebindToken))
        {
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp,
                details: "License file does not include a rebind token.");
            throw new LicenseValidationException(
                "This license file does not include a rebind token. Request a re-issued .lic from the license authority that includes rebind support.",
                currentFingerprint: null);
        }

        // Constant-time compare (with trim) so a rebind attempt timing-probe doesn't leak the token.
        if (!FixedTimeStringEquals(license.RebindToken.Trim(), suppliedRebindToken.Trim()))
        {
            // Both sides are trimmed, so "abc " matches "abc", but the comparison is ordinal and
            // case-sensitive.
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp,
                details: "Supplied token did not match the token signed in the .lic.");
            throw new LicenseValidationException("Rebind token does not match the license.", currentFingerprint: null);
        }

        var existing = db.SystemActivations.SingleOrDefault();
        if (existing is null)
        {
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp,
                details: "System is not activated; nothing to rebind.");
            throw new LicenseValidationException("System is not activated; cannot rebind.", currentFingerprint: null);
        }

        // Rebind requires the SAME attestation that was pinned at activation. A
        // different customer attestation means the operator is asking for a fresh
        // activation, not a hardware rebind.
        if (!FixedTimeStringEquals(existing.AttestationHash, attestationHash)
            || existing.AttestationCustomerId != attestation.CustomerId)
        {
            // Unlike EnsureActivated, no empty-hash legacy upgrade happens here; the stored hash
            // and customer ID must both equal the presented ones.
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp,
                details: "Rebind attestation differs from the originally-pinned attestation.");
            throw new LicenseValidationException(
                "Rebind requires the same customer attestation that was used at activation. " +
                "If the attestation legitimately changed, this is a fresh activation, not a rebind.",
                currentFingerprint: null);
        }

        if (existing.LicenseId != license.LicenseId)
        {
            TryRecordEvent(db, LicenseEventType.RebindFailed, success: false,
                licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp,
                details: $"Rebind .lic carries LicenseId {license.LicenseId}, DB pinned to {existing.LicenseId}.");
            throw new LicenseValidationException("Rebind license must match the originally-activated license.", currentFingerprint: null);
        }

        // Rebind = new hardware + new binary hash baseline, so binary-tamper
        // detection re-pins to the current code. Audit rows are deliberately kept.
        db.SystemActivations.Remove(existing);
        // The old row is deleted and saved before its replacement is added, so two activation rows
        // are never pending together for the single-row lookups.
        db.SaveChanges();

        // The replacement comes from the existing row with only the fingerprint hash changed, and
        // it gets a fresh boot record.
        var newSa = existing.Rebind(newFp);
        newSa.RecordBoot();
        db.SystemActivations.Add(newSa);

        // A new device row is registered under the new activation ID with the current binary hash
        // and an empty version; device rows of the old activation are not touched here.
        var newApp = DeviceActivation.Register(newSa.Id, newFp);
        newApp.RecordBoot(ownBinaryHash, "");
        db.DeviceActivations.Add(newApp);

        TryRecordEvent(db, LicenseEventType.Rebound, success: true,
            licenseId: license.LicenseId, customer: license.Customer, fingerprintHash: newFp);
        db.SaveChanges();
        _logger?.LogWarning("System REBOUND to new hardware. LicenseId={LicenseId} Customer={Customer}", license.LicenseId, license.Customer);

        // Unlike EnsureActivated, this returns no LicenseStatus and writes no ExpiringSoon event.
        TryInitializeDataKey(license);
    }

    /// <summary>
    /// Works from the payload's expiry and the local clock. For example, 29.2 days left rounds up
    /// to 30, which is within the 30-day threshold, while 30.1 days left rounds up to 31 and is
    /// not.
    /// </summary>
    private LicenseStatus BuildStatus(ERPDbContext db, LicensePayload payload, string fingerprintHash, bool firstBoot)
    {
        var days = (int)Math.Ceiling((payload.ExpiresUtc - DateTime.Now).TotalDays);
        var expiringSoon = days <= ExpiryWarningDays;

        if (expiringSoon)
        {
            _logger?.LogWarning("License expires in {Days} days ({ExpiresUtc:yyyy-MM-dd}). Customer={Customer}",
                days, payload.ExpiresUtc, payload.Customer);
            TryRecordEvent(db, LicenseEventType.ExpiringSoon, success: true,
                licenseId: payload.LicenseId, customer: payload.Customer, fingerprintHash: fingerprintHash,
                details: $"{days} days until expiry ({payload.ExpiresUtc:yyyy-MM-dd})");
        }

        return new LicenseStatus
        {
            Customer = payload.Customer,
            LicenseId = payload.LicenseId,
            ExpiresUtc = payload.ExpiresUtc,
            DaysUntilExpiry = days,
            ExpiringSoon = expiringSoon,
            FirstBoot = firstBoot
        };
    }

    /// <summary>
    /// Adds one audit row and saves at once, which also flushes every other pending change on the
    /// context. Exceptions are caught and logged rather than thrown.
    /// </summary>
    private void TryRecordEvent(ERPDbContext db, LicenseEventType eventType, bool success,
        Guid? licenseId = null, string? customer = null, string? fingerprintHash = null, string? details = null)
    {
        try
        {
            db.LicenseAuditEvents.Add(LicenseAuditEvent.Record(eventType, success, licenseId, customer, fingerprintHash, details));
            db.SaveChanges();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to record license audit event {EventType}", eventType);
            // Detaches every tracked audit event so a failed row is not retried by a later
            // SaveChanges; other pending entities stay tracked and are saved later.
            foreach (var entry in db.ChangeTracker.Entries<LicenseAuditEvent>().ToList())
                entry.State = EntityState.Detached;
        }
    }

    /// <summary>
    /// SHA-256 of this executable's on-disk image. Used to detect DLL/EXE patches.
    /// In single-file deployments, <see cref="System.Reflection.Assembly.Location"/> is
    /// empty — fall back to <see cref="Environment.ProcessPath"/> in that case.
    /// </summary>
    private static string ComputeOwnBinaryHash()
    {
        // Falls back in three steps: the assembly file, then the process executable, then a hash
        // of the assembly's full name.
        var location = typeof(LicenseBootstrap).Assembly.Location;
        if (string.IsNullOrEmpty(location) || !File.Exists(location))
            location = Environment.ProcessPath;

        if (string.IsNullOrEmpty(location) || !File.Exists(location))
        {
            // Last-resort fallback: hash the assembly full name. Not as strong as hashing the file,
            // but still deterministic per-version and detects a totally-different binary.
            var fallback = typeof(LicenseBootstrap).Assembly.FullName ?? "unknown";
            // All three paths give the same form, 64 lowercase hex characters, so stored hashes
            // compare consistently.
            return Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(fallback))).ToLowerInvariant();
        }

        using var fs = File.OpenRead(location);
        // Streams the file into SHA-256 rather than loading it whole into memory.
        return Convert.ToHexString(SHA256.HashData(fs)).ToLowerInvariant();
    }

    /// <summary>
    /// Null becomes "", then the value is trimmed, lowercased, UTF-8 encoded and hashed, so "
    /// AbC\n" and "abc" give the same lowercase hex digest.
    /// </summary>
    private static string HashFingerprint(string fingerprint)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
            (fingerprint ?? "").Trim().ToLowerInvariant())))
        .ToLowerInvariant();

    /// <summary>Constant-time string equality for hash comparisons. Guards against
    /// timing attacks that could leak hash prefixes and assist a signature forgery.</summary>
    private static bool FixedTimeStringEquals(string? a, string? b)
    {
        // Null is treated as "", so null and "" compare equal.
        var ba = System.Text.Encoding.UTF8.GetBytes(a ?? "");
        var bb = System.Text.Encoding.UTF8.GetBytes(b ?? "");
        // Ordinal, case-sensitive comparison of the UTF-8 bytes; inputs of different byte length
        // return false before the fixed-time comparison runs.
        return ba.Length == bb.Length && System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(ba, bb);
    }
}
