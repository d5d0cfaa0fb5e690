/*
 * Per-device record linked to a system activation by id, holding a fingerprint hash plus the
 * binary hash and version seen at the last boot. Register creates a record with empty boot data.
 * SeedFromLegacy builds one from an earlier boot hash and timestamps, but without a version.
 * RecordBoot overwrites the last-boot data, and IsUpgradeTo compares the stored version with a
 * current one.
 */
using System;

namespace IxdaLor.ERP.Core.Domains.Licensing
{
    public class DeviceActivation
    {
        public Guid Id { get; private set; } = Guid.NewGuid();
        public Guid SystemActivationId { get; private set; }
        public string FingerprintHash { get; private set; } = string.Empty;
        public string LastBootBinaryHash { get; private set; } = string.Empty;
        public string LastBootVersion { get; private set; } = string.Empty;
        public DateTime FirstBootUtc { get; private set; }
        public DateTime LastBootUtc { get; private set; }

        private DeviceActivation() { }

        public static DeviceActivation Register(Guid systemActivationId, string fingerprintHash)
        {
            // Both boot times come from local time despite the Utc names, and they start out
            // equal.
            var now = DateTime.Now;
            return new DeviceActivation
            {
                Id = Guid.NewGuid(),
                SystemActivationId = systemActivationId,
                FingerprintHash = fingerprintHash,
                LastBootBinaryHash = string.Empty,
                LastBootVersion = string.Empty,
                FirstBootUtc = now,
                LastBootUtc = now
            };
        }

        /// <summary>
        /// Returns true only when both strings parse as versions and the current one is higher. For
        /// example, "1.2.0" to "1.10.0" is an upgrade because parts compare numerically.
        /// </summary>
        public bool IsUpgradeTo(string currentVersion)
            => System.Version.TryParse(LastBootVersion, out var last)
               && System.Version.TryParse(currentVersion, out var current)
               && current > last;

        public void RecordBoot(string currentBinaryHash, string currentVersion = "")
        {
            LastBootBinaryHash = currentBinaryHash;
            // A caller that omits the version replaces any stored version with the default, which
            // changes what later IsUpgradeTo calls compare against.
            LastBootVersion = currentVersion;
            LastBootUtc = DateTime.Now;
        }

        public static DeviceActivation SeedFromLegacy(
            Guid systemActivationId,
            string fingerprintHash,
            string lastBootBinaryHash,
            DateTime firstBootUtc,
            DateTime lastBootUtc)
        {
            return new DeviceActivation
            {
                Id = Guid.NewGuid(),
                SystemActivationId = systemActivationId,
                FingerprintHash = fingerprintHash,
                LastBootBinaryHash = lastBootBinaryHash,
                LastBootVersion = string.Empty,
                FirstBootUtc = firstBootUtc,
                LastBootUtc = lastBootUtc
            };
        }
    }
}
