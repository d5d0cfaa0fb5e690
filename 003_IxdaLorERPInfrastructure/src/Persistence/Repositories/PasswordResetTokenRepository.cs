/*
 * Stores and queries password reset tokens for a user. Every query bypasses the context's global
 * query filters. AddAsync and InvalidateAllForUserAsync only stage changes on the context and
 * never save, so the caller must call SaveChanges afterwards.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public class PasswordResetTokenRepository : IPasswordResetTokenRepository
{
    private readonly ERPDbContext _context;
    public PasswordResetTokenRepository(ERPDbContext context) => _context = context;

    public async Task AddAsync(PasswordResetToken token) =>
        await _context.PasswordResetTokens.AddAsync(token);

    /// <summary>
    /// Returns the user's unused tokens, meaning those with a null UsedAt, newest first.
    /// </summary>
    public async Task<IEnumerable<PasswordResetToken>> GetUsableAsync(Guid userId) =>
        await _context.PasswordResetTokens.IgnoreQueryFilters()
            .Where(t => t.UserId == userId && t.UsedAt == null)
            .OrderByDescending(t => t.CreatedAt)
            .ToListAsync();

    public async Task InvalidateAllForUserAsync(Guid userId)
    {
        var tokens = await _context.PasswordResetTokens.IgnoreQueryFilters()
            .Where(t => t.UserId == userId && t.UsedAt == null)
            .ToListAsync();
        // Invalidate changes only the tracked entities, so nothing reaches the database until the
        // caller saves.
        foreach (var t in tokens) t.Invalidate();
    }

    /// <summary>
    /// Counts every token created at or after since, whether or not it has been used.
    /// </summary>
    public async Task<int> CountIssuedSinceAsync(Guid userId, DateTime since) =>
        await _context.PasswordResetTokens.IgnoreQueryFilters()
            .CountAsync(t => t.UserId == userId && t.CreatedAt >= since);
}
