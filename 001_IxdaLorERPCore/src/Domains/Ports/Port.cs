/*
 * Port reference entry with a required name and an optional English name, both trimmed before
 * storage. The constructor records the creator. Modify and Remove both write UpdatedBy and
 * UpdatedAt. Once Remove sets the soft-delete flag, any further Modify or Remove call throws.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Core.Domains.Ports {
    public class Port : AggregateRoot
    {
        private Port()
        {
            // For EF Core only.
        }

        public Port(string name, string? englishName, Guid createdBy)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Port name is required.", nameof(name));

            Id = Guid.NewGuid();
            Name = name.Trim();
            // A null English name stays null, while a whitespace-only one becomes an empty string.
            EnglishName = englishName?.Trim();
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
            IsDeleted = false;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; } = null!;
        public string? EnglishName { get; private set; }
        public bool IsDeleted { get; private set; }

        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string name, string? englishName, Guid updatedBy)
        {
            // The deleted check comes before the name check, so a deleted port reports that state
            // first even when the name is also blank.
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted port.");
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Port name is required.", nameof(name));

            Name = name.Trim();
            EnglishName = englishName?.Trim();
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Port is already deleted.");

            // The entry is only flagged, so it still exists afterwards; UpdatedBy now records who
            // removed it.
            IsDeleted = true;
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
