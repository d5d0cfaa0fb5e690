/*
 * Activation record for one license: license id, customer, issue and expiry dates, the fingerprint
 * hash the license is bound to, and a pinned attestation hash with its customer id. Activate
 * creates it with the activation, last-boot and max-observed times all set to now. RecordBoot
 * updates the last boot and only ever raises MaxObservedUtc. PinAttestation replaces the
 * attestation pair in place, while Rebind leaves this instance as it is and returns a new
 * activation for another fingerprint.
 */
using System;

namespace IxdaLor.ERP.Core.Domains.Licensing
{
    public class SystemActivation
    {
        public Guid Id { get; private set; } = Guid.NewGuid();
        public Guid LicenseId { get; private set; }
        public string Customer { get; private set; } = string.Empty;
        public string LicensedFingerprintHash { get; private set; } = string.Empty;
        public string AttestationHash { get; private set; } = string.Empty;
        public Guid AttestationCustomerId { get; private set; }
        public DateTime LicenseIssuedUtc { get; private set; }
        public DateTime LicenseExpiresUtc { get; private set; }
        public DateTime ActivatedAtUtc { get; private set; }
        public DateTime LastBootUtc { get; private set; }
        public DateTime MaxObservedUtc { get; private set; }

        private SystemActivation() { }

        public static SystemActivation Activate(
            Guid licenseId,
            string customer,
            string licensedFingerprintHash,
            DateTime licenseIssuedUtc,
            DateTime licenseExpiresUtc,
            string attestationHash,
            Guid attestationCustomerId)
        {
            // Local time, even though the properties it fills are named Utc.
            var now = DateTime.Now;
            return new SystemActivation
            {
                Id = Guid.NewGuid(),
                LicenseId = licenseId,
                Customer = customer,
                LicensedFingerprintHash = licensedFingerprintHash,
                AttestationHash = attestationHash,
                AttestationCustomerId = attestationCustomerId,
                LicenseIssuedUtc = licenseIssuedUtc,
                LicenseExpiresUtc = licenseExpiresUtc,
                ActivatedAtUtc = now,
                LastBootUtc = now,
                MaxObservedUtc = now
            };
        }

        public void RecordBoot()
        {
            var now = DateTime.Now;
            LastBootUtc = now;
            // High-water mark: if the clock reads earlier than before, LastBootUtc moves back but
            // MaxObservedUtc keeps the later value. For example, a max of 10:00 and a boot at
            // 09:30 leaves the max at 10:00.
            if (now > MaxObservedUtc)
                MaxObservedUtc = now;
        }

        public void PinAttestation(string attestationHash, Guid attestationCustomerId)
        {
            AttestationHash = attestationHash;
            AttestationCustomerId = attestationCustomerId;
        }

        /// <summary>
        /// The result gets a new Id and fresh timestamps, so MaxObservedUtc restarts at the current
        /// time instead of carrying over.
        /// </summary>
        public SystemActivation Rebind(string currentFingerprintHash)
            => Activate(LicenseId, Customer, currentFingerprintHash, LicenseIssuedUtc,
                        LicenseExpiresUtc, AttestationHash, AttestationCustomerId);
    }
}
