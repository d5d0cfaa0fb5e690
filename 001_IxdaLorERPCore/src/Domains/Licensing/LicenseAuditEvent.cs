/*
 * Audit entry for a licensing event. The constructor is private and every setter is private, so
 * instances come from Record and do not change afterwards. Record stamps a new id and the current
 * time together with the event type, the outcome and the optional license, customer, fingerprint
 * and detail fields.
 */
using System;

namespace IxdaLor.ERP.Core.Domains.Licensing
{
    public class LicenseAuditEvent
    {
        public Guid Id { get; private set; } = Guid.NewGuid();
        public DateTime OccurredUtc { get; private set; }
        public LicenseEventType EventType { get; private set; }
        public bool Success { get; private set; }
        public Guid? LicenseId { get; private set; }
        public string? Customer { get; private set; }
        public string? FingerprintHash { get; private set; }
        public string? Details { get; private set; }

        private LicenseAuditEvent() { }

        public static LicenseAuditEvent Record(
            LicenseEventType eventType,
            bool success,
            Guid? licenseId = null,
            string? customer = null,
            string? fingerprintHash = null,
            string? details = null)
        {
            return new LicenseAuditEvent
            {
                Id = Guid.NewGuid(),
                OccurredUtc = DateTime.UtcNow,
                EventType = eventType,
                Success = success,
                LicenseId = licenseId,
                Customer = customer,
                FingerprintHash = fingerprintHash,
                Details = details
            };
        }
    }
}
