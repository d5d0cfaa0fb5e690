/*
 * Help video entry that links a video file to a screen key, with a category, activity domain, sort
 * order and optional keywords. The constructor and Modify apply the same checks: screen key, title
 * and file name must be non-blank, and all text is trimmed before it is stored. Remove sets a
 * soft-delete flag, after which Modify and a second Remove throw. Creation fills CreatedBy and
 * CreatedAt, while edits and deletion share UpdatedBy and UpdatedAt.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Domains.HelpVideos
{
    public class HelpVideo : AggregateRoot
    {
        private HelpVideo()
        {
            // For EF Core only.
        }

        public HelpVideo(string screenKey, string title, string fileName, HelpVideoCategory category, ActivityDomain domain, int sortOrder, Guid createdBy, string? keywords = null)
        {
            if (string.IsNullOrWhiteSpace(screenKey))
                throw new ArgumentException("Screen key is required.", nameof(screenKey));

            if (string.IsNullOrWhiteSpace(title))
                throw new ArgumentException("Help video title is required.", nameof(title));

            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("Help video file name is required.", nameof(fileName));

            Id = Guid.NewGuid();
            // Trimming happens after the blank checks, so " intro " is stored as "intro" and a
            // whitespace-only value never gets this far.
            ScreenKey = screenKey.Trim();
            Title = title.Trim();
            FileName = fileName.Trim();
            Category = category;
            Domain = domain;
            SortOrder = sortOrder;
            // Null keywords stay null, while whitespace-only keywords become an empty string
            // rather than null.
            Keywords = keywords?.Trim();
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
            IsDeleted = false;
        }

        public Guid Id { get; private set; }
        /// <summary>
        /// The public constructor and Modify always assign a trimmed non-blank value. The null!
        /// initializer only covers the parameterless constructor.
        /// </summary>
        public string ScreenKey { get; private set; } = null!;
        public string Title { get; private set; } = null!;
        public string FileName { get; private set; } = null!;
        public HelpVideoCategory Category { get; private set; }
        public ActivityDomain Domain { get; private set; }
        public int SortOrder { get; private set; }
        public string? Keywords { get; private set; }

        public bool IsDeleted { get; private set; }

        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string screenKey, string title, string fileName, HelpVideoCategory category, ActivityDomain domain, int sortOrder, Guid updatedBy, string? keywords = null)
        {
            // The deleted check runs before argument validation, so a deleted video reports that
            // state even when the arguments are also invalid.
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted help video.");
            if (string.IsNullOrWhiteSpace(screenKey))
                throw new ArgumentException("Screen key is required.", nameof(screenKey));
            if (string.IsNullOrWhiteSpace(title))
                throw new ArgumentException("Help video title is required.", nameof(title));
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("Help video file name is required.", nameof(fileName));

            ScreenKey = screenKey.Trim();
            Title = title.Trim();
            FileName = fileName.Trim();
            Category = category;
            Domain = domain;
            SortOrder = sortOrder;
            Keywords = keywords?.Trim();
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Help video is already deleted.");

            // The deleting user goes into UpdatedBy, so after removal the update fields describe
            // the deletion, not the last edit.
            IsDeleted = true;
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
