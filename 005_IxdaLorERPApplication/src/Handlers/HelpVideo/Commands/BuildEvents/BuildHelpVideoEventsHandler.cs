/*
 * Backfills the event store for help videos that have no stored events under the aggregate type
 * "HelpVideo". Each such video gets a Created event at sequence 1; a video flagged as deleted also
 * gets a Deleted event after it. Each video's events are saved separately. A failure on one video
 * is logged and the loop goes on, so the handler returns true even if some or all videos fail.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.HelpVideos;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.BuildEvents;

public record BuildHelpVideoEventsModel : IRequest<bool>;

public class BuildHelpVideoEventsHandler : IRequestHandler<BuildHelpVideoEventsModel, bool>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<BuildHelpVideoEventsHandler> _logger;

    public BuildHelpVideoEventsHandler(IUnitOfWork unitOfWork, ILogger<BuildHelpVideoEventsHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<bool> Handle(BuildHelpVideoEventsModel request, CancellationToken cancellationToken)
    {
        var allVideos = await _unitOfWork.HelpVideos.GetAllAsync();
        var existingIds = await _unitOfWork.EventStore.GetAggregateIdsAsync("HelpVideo");

        // Filtering against the ids already in the store makes reruns skip videos that were
        // backfilled before. When the store holds no ids, every video is processed.
        var videosWithoutEvents = allVideos.Where(v => !existingIds.Contains(v.Id)).ToList();

        if (videosWithoutEvents.Count == 0)
        {
            _logger.LogInformation("لا يوجد فيديوهات شرح بدون أحداث - لا حاجة للبناء");
            return true;
        }

        _logger.LogInformation("تم العثور على {Count} فيديو بدون أحداث، جاري البناء...", videosWithoutEvents.Count);

        var successCount = 0;

        foreach (var helpVideo in videosWithoutEvents)
        {
            try
            {
                var createdEvent = helpVideo.ToCreatedDto().ToBackfillStoredEvent(helpVideo.Id, 1);
                // Sequence is set to 1 so that NextSequence continues after the Created event's
                // sequence 1 when building the Deleted event.
                helpVideo.SetSequence(1);
                await _unitOfWork.EventStore.AddAsync(createdEvent);

                if (helpVideo.IsDeleted)
                {
                    var deletedEvent = helpVideo.ToDeletedDto().ToBackfillStoredEvent(helpVideo.Id, helpVideo.NextSequence());
                    await _unitOfWork.EventStore.AddAsync(deletedEvent);
                }

                // Completing inside the try saves each video's events in their own call, before
                // the next video is handled.
                await _unitOfWork.CompleteAsync();
                successCount++;

                var statusText = helpVideo.IsDeleted ? "محذوف (Created+Deleted)" : "نشط (Created)";
                _logger.LogInformation("تم بناء أحداث لفيديو الشرح {Id} - {Status} ({Index}/{Total})",
                    helpVideo.Id, statusText, successCount, videosWithoutEvents.Count);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "فشل بناء أحداث لفيديو الشرح {Id}", helpVideo.Id);
            }
        }

        _logger.LogInformation("اكتمل البناء: {Success}/{Total} فيديو", successCount, videosWithoutEvents.Count);

        return true;
    }
}
