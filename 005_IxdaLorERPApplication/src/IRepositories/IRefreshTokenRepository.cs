/*
 * Stores refresh tokens, looks them up by hash, groups them into families, revokes a user's tokens
 * except one optional family, and prunes by cutoff.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.IRepositories;

public interface IRefreshTokenRepository
{
    Task AddAsync(RefreshToken token);
    Task<RefreshToken?> FindByHashAsync(string tokenHash);
    Task<IEnumerable<RefreshToken>> GetFamilyAsync(Guid familyId);
    Task RevokeAllForUserAsync(Guid userId, string reason, Guid? exceptFamilyId = null);
    Task PruneAsync(Guid userId, DateTime cutoff);
}
