/*
 * Records a hashed refresh token for a user, grouped by FamilyId and bound to a selected branch,
 * with expiry, revocation and client details. A token is active only while unrevoked and strictly
 * before ExpiresAt, and Revoke stamps revocation once.
 */
using System;

namespace IxdaLor.ERP.Core.Entities
{
    public class RefreshToken
    {
        /// <summary>
        /// Reason strings for Revoke; WasRotated compares RevokedReason with Rotated by exact
        /// ordinal equality, so any other text reads as not rotated.
        /// </summary>
        public static class RevokeReason
        {
            public const string Rotated = "rotated";
            public const string Logout = "logout";
            public const string ReuseDetected = "reuse-detected";
            public const string PasswordChanged = "password-changed";
            public const string UserDisabled = "user-disabled";
        }

        private RefreshToken() { }

        public RefreshToken(Guid userId, string tokenHash, Guid familyId, Guid selectedBranchId, DateTime expiresAt, string? createdByIp, string? userAgent)
        {
            Id = Guid.NewGuid();
            UserId = userId;
            TokenHash = tokenHash;
            FamilyId = familyId;
            SelectedBranchId = selectedBranchId;
            ExpiresAt = expiresAt;
            CreatedByIp = createdByIp;
            UserAgent = userAgent;
            CreatedAt = DateTime.Now;
        }

        public Guid Id { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; }
        public Guid FamilyId { get; private set; }
        public string TokenHash { get; private set; } = default!;
        public Guid SelectedBranchId { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public DateTime ExpiresAt { get; private set; }
        public DateTime? RevokedAt { get; private set; }
        public string? RevokedReason { get; private set; }
        public Guid? ReplacedById { get; private set; }
        public string? CreatedByIp { get; private set; }
        public string? UserAgent { get; private set; }

        /// <summary>
        /// At exactly ExpiresAt the token is already inactive because the comparison is strict.
        /// </summary>
        public bool IsActive(DateTime now) => RevokedAt is null && ExpiresAt > now;

        public bool WasRotated => RevokedReason == RevokeReason.Rotated;

        public void Revoke(string reason, Guid? replacedById = null)
        {
            // The first revocation wins: later calls return early and keep the original time,
            // reason and ReplacedById.
            if (RevokedAt != null) return;

            RevokedAt = DateTime.Now;
            RevokedReason = reason;
            ReplacedById = replacedById;
        }

        /// <summary>
        /// Branch switching does not check IsActive, so it also works on revoked or expired tokens.
        /// </summary>
        public void SwitchBranch(Guid branchId) =>
            SelectedBranchId = branchId;
    }
}
