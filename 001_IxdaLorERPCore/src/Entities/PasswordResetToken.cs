/*
 * Holds a hashed reset code for one user, with expiry, failed-attempt count and use time deciding
 * whether it is still usable.
 */
using System;

namespace IxdaLor.ERP.Core.Entities
{
    public class PasswordResetToken
    {
        public const int MaxFailedAttempts = 5;

        private PasswordResetToken()
        {
        }

        public PasswordResetToken(Guid userId, string codeHash, DateTime expiresAt, string requestIp)
        {
            Id = Guid.NewGuid();
            UserId = userId;
            CodeHash = codeHash;
            ExpiresAt = expiresAt;
            RequestIp = requestIp;
            CreatedAt = DateTime.Now;
        }

        public Guid Id { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; } = default!;

        public string CodeHash { get; private set; } = default!;
        public DateTime CreatedAt { get; private set; }
        public DateTime ExpiresAt { get; private set; }
        public DateTime? UsedAt { get; private set; }

        public int FailedAttempts { get; private set; }
        public string? RequestIp { get; private set; }

        /// <summary>
        /// After the fifth failure FailedAttempts is 5 and 5 &lt; 5 is false, so the token stops
        /// working even before ExpiresAt.
        /// </summary>
        public bool IsUsable(DateTime now) =>
            UsedAt is null && ExpiresAt > now && FailedAttempts < MaxFailedAttempts;

        public void RegisterFailedAttempt() =>
            FailedAttempts++;

        public void MarkUsed() =>
            UsedAt = DateTime.Now;

        /// <summary>
        /// ??= keeps any earlier UsedAt, so invalidating a used token preserves its use time;
        /// MarkUsed always overwrites.
        /// </summary>
        public void Invalidate() =>
            UsedAt ??= DateTime.Now;
    }
}
