/*
 * Reads and updates outbox messages through their status lifecycle: pending, processing, then
 * failed or removed. Processed rows that still exist are purged by age. The batch readers return
 * the oldest rows first and cap them at batchSize. Each single-message method loads a message by
 * id, changes it and saves at once. An unknown id is ignored without error.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Core.Entities.Outbox;
using System.Collections.Generic;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;
public class OutboxMessageRepository : Repository<OutboxMessage>, IOutboxMessageRepository
{
    private readonly ERPDbContext _context;

    public OutboxMessageRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// Returns pending messages in creation order, oldest first, with at most batchSize rows.
    /// </summary>
    public async Task<List<OutboxMessage>> GetPendingAsync(int batchSize = 100)
    {
        return await _context.OutboxMessages
            .Where(m => m.Status == OutboxStatus.Pending)
            .OrderBy(m => m.CreatedAt)
            .Take(batchSize)
            .ToListAsync();
    }

    /// <summary>
    /// Returns failed messages whose RetryCount is still below maxRetryCount. For example, with
    /// maxRetryCount 3, a message at count 2 is returned and one at count 3 is not.
    /// </summary>
    public async Task<List<OutboxMessage>> GetFailedForRetryAsync(int maxRetryCount, int batchSize = 100)
    {
        return await _context.OutboxMessages
            .Where(m => m.Status == OutboxStatus.Failed && m.RetryCount < maxRetryCount)
            .OrderBy(m => m.CreatedAt)
            .Take(batchSize)
            .ToListAsync();
    }

    public async Task<List<OutboxMessage>> GetStuckInProcessingAsync(TimeSpan timeout)
    {
        // The cutoff is the local clock minus timeout. For example, with a 5-minute timeout at
        // 10:00, rows that started processing before 9:55 are returned. No batch limit applies
        // here.
        var cutoff = DateTime.Now - timeout;
        return await _context.OutboxMessages
            .Where(m => m.Status == OutboxStatus.Processing && m.ProcessingStartedAt < cutoff)
            .ToListAsync();
    }

    public async Task MarkAsProcessingAsync(Guid messageId, string processedBy)
    {
        // FindAsync returns null for an unknown id, so the message is left unchanged and nothing
        // is saved.
        var message = await _context.OutboxMessages.FindAsync(messageId);
        if (message != null)
        {
            message.MarkAsProcessing(processedBy);
            await _context.SaveChangesAsync();
        }
    }

    public async Task MarkAsProcessedAndDeleteAsync(Guid messageId)
    {
        var message = await _context.OutboxMessages.FindAsync(messageId);
        if (message != null)
        {
            // On success the row is removed outright rather than given a processed status.
            _context.OutboxMessages.Remove(message);
            await _context.SaveChangesAsync();
        }
    }

    public async Task MarkAsFailedAsync(Guid messageId, string errorMessage)
    {
        var message = await _context.OutboxMessages.FindAsync(messageId);
        if (message != null)
        {
            message.MarkAsFailed(errorMessage);
            await _context.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Only failed (dead-letter) messages are reset; ids that are unknown or in another state are skipped,
    /// and the count returned covers only the reset ones.
    /// </summary>
    public async Task<int> ResetForRetryAsync(List<Guid> messageIds)
    {
        var messages = await _context.OutboxMessages
            .Where(m => messageIds.Contains(m.Id) && m.Status == OutboxStatus.Failed)
            .ToListAsync();

        foreach (var message in messages)
        {
            message.ResetForRetry();
        }

        // Save is called even when no message matched, and the count is then 0.
        await _context.SaveChangesAsync();
        return messages.Count;
    }

    public async Task<int> DeleteProcessedOlderThanAsync(DateTime olderThan)
    {
        // Matching rows are loaded into memory before removal, so the returned count equals the
        // number deleted.
        var toDelete = await _context.OutboxMessages
            .Where(m => m.Status == OutboxStatus.Processed && m.ProcessedAt < olderThan)
            .ToListAsync();

        _context.OutboxMessages.RemoveRange(toDelete);
        await _context.SaveChangesAsync();

        return toDelete.Count;
    }
}
