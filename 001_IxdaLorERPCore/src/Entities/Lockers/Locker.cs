using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.Lockers
{
    /// <summary>
    /// Represents a locker entity in the system.
    /// </summary>
    public class Locker : AggregateRoot
    {
        /// <summary>
        /// Lockers have no soft delete and no department.
        /// </summary>
        private Locker() { } // Required for EF Core

        /// <summary>
        /// When createdBy is omitted it stays Guid.Empty.
        /// </summary>
        public Locker(string name, Guid createdBy = default)
        {
            // A null, empty or whitespace-only name is rejected; otherwise the name is stored
            // untrimmed.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Locker name is required.", nameof(name));

            Name = name;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }
        /// <summary>
        /// Gets the unique identifier for the locker.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the name of the locker.
        /// </summary>
        public string Name { get; private set; } = default!;

        /// <summary>
        /// Gets the ID of the user who created this locker.
        /// </summary>
        public Guid CreatedBy { get; private set; }

        /// <summary>
        /// Gets the creation timestamp.
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets the ID of the user who last updated this locker.
        /// </summary>
        public Guid? UpdatedBy { get; private set; }

        /// <summary>
        /// Gets the last updated timestamp.
        /// </summary>
        public DateTime? UpdatedAt { get; private set; }

        // Navigation
        public ICollection<Item> Items { get; private set; } = new HashSet<Item>();
        /// <summary>
        /// Modifies the locker name.
        /// </summary>
        public void Modify(string name, Guid updatedBy = default)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Locker name is required.", nameof(name));

            Name = name;

            // An omitted updatedBy keeps the previous editor while UpdatedAt still moves to now.
            if (updatedBy != default)
            UpdatedBy = updatedBy;

            UpdatedAt = DateTime.Now;
        }
    }

}
