/*
 * Backfills event-store history for users that have none. It loads every user, reads the aggregate
 * ids already stored under the User aggregate name, and keeps only users missing from that set.
 * For each of these it writes a created event at sequence 1, and a deleted event as well when the
 * user is soft-deleted. Each user is committed on its own, so one failure is logged and skipped
 * without stopping the rest.
 */
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Events;

namespace IxdaLor.ERP.Application.Handlers.User.Commands.BuildEvents;

public class BuildUserEventsHandler(
    IUnitOfWork unitOfWork,
    ILogger<BuildUserEventsHandler> logger) : MediatR.IRequestHandler<BuildUserEventsModel, bool>
{
    public async Task<bool> Handle(BuildUserEventsModel request, CancellationToken cancellationToken)
    {
        var allUsers = await unitOfWork.Users.GetAllAsync();
        var existingIds = await unitOfWork.EventStore.GetAggregateIdsAsync(nameof(User));
        var usersWithoutEvents = allUsers.Where(u => !existingIds.Contains(u.Id)).ToList();

        if (usersWithoutEvents.Count == 0)
        {
            logger.LogInformation("لا يوجد مستخدمين بدون أحداث");
            return true;
        }

        logger.LogInformation("تم العثور على {Count} مستخدم بدون أحداث", usersWithoutEvents.Count);

        int successCount = 0;
        foreach (var user in usersWithoutEvents)
        {
            try
            {
                var createdStored = user.ToCreatedDto().ToBackfillStoredEvent(user.Id, 1L);
                // The user's sequence is set to 1, matching the created event, before any deleted
                // event is numbered from it.
                user.SetSequence(1L);
                await unitOfWork.EventStore.AddAsync(createdStored);

                if (user.IsDelete)
                {
                    var deletedStored = user.ToDeletedDto().ToBackfillStoredEvent(user.Id, user.NextSequence());
                    await unitOfWork.EventStore.AddAsync(deletedStored);
                }

                // Committing inside the loop makes each user's events an independent unit; a throw
                // here only skips this user.
                await unitOfWork.CompleteAsync();
                successCount++;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "فشل بناء أحداث للمستخدم {UserId}", user.Id);
            }
        }

        logger.LogInformation("اكتمل البناء: {Success}/{Total} مستخدم", successCount, usersWithoutEvents.Count);
        // Returns true even when some or all users failed; failures show only in the logs and the
        // success tally.
        return true;
    }
}

public record BuildUserEventsModel : MediatR.IRequest<bool>;
