using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

/// <summary>
/// Refresh tokens by hash and rotation family. Changes are only tracked here; nothing is saved
/// until the caller saves the context.
/// </summary>
public class RefreshTokenRepository : IRefreshTokenRepository
{
    private readonly ERPDbContext _context;
    public RefreshTokenRepository(ERPDbContext context) => _context = context;

    public async Task AddAsync(RefreshToken token) =>
        await _context.RefreshTokens.AddAsync(token);

    public async Task<RefreshToken?> FindByHashAsync(string tokenHash) =>
        await _context.RefreshTokens.FirstOrDefaultAsync(t => t.TokenHash == tokenHash);

    public async Task<IEnumerable<RefreshToken>> GetFamilyAsync(Guid familyId) =>
        await _context.RefreshTokens
            .Where(t => t.FamilyId == familyId)
            .OrderBy(t => t.CreatedAt)
            .ToListAsync();

    /// <summary>
    /// Revokes the user's tokens that are not revoked yet; tokens of exceptFamilyId stay valid.
    /// </summary>
    public async Task RevokeAllForUserAsync(Guid userId, string reason, Guid? exceptFamilyId = null)
    {
        var tokens = await _context.RefreshTokens
            .Where(t => t.UserId == userId && t.RevokedAt == null
                        && (exceptFamilyId == null || t.FamilyId != exceptFamilyId))
            .ToListAsync();
        foreach (var t in tokens) t.Revoke(reason);
    }

    /// <summary>
    /// Removes the user's tokens created before the cutoff.
    /// </summary>
    public async Task PruneAsync(Guid userId, DateTime cutoff)
    {
        var stale = await _context.RefreshTokens
            .Where(t => t.UserId == userId && t.CreatedAt < cutoff)
            .ToListAsync();
        _context.RefreshTokens.RemoveRange(stale);
    }
}
