using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Repository contract for <see cref="PasswordResetToken"/> entries.
/// </summary>
public interface IPasswordResetTokenRepository
{
    /// <summary>
    /// Adds a new token row.
    /// </summary>
    /// <param name="token">The token entity to persist.</param>
    Task AddAsync(PasswordResetToken token);

    /// <summary>
    /// Returns non-expired, non-consumed tokens for a given user.
    /// </summary>
    /// <param name="userId">The user identifier.</param>
    Task<IEnumerable<PasswordResetToken>> GetUsableAsync(Guid userId);

    /// <summary>
    /// Invalidates every outstanding usable token for a user (used right after
    /// a successful reset to prevent multiple in-flight tokens).
    /// </summary>
    /// <param name="userId">The user identifier whose tokens should be invalidated.</param>
    Task InvalidateAllForUserAsync(Guid userId);

    /// <summary>
    /// Counts tokens issued for a user since the supplied point in time
    /// (used for per-user rate limiting).
    /// </summary>
    /// <param name="userId">The user identifier.</param>
    /// <param name="since">The lower bound timestamp to count from.</param>
    Task<int> CountIssuedSinceAsync(Guid userId, DateTime since);
}
