/*
 * A category in a tree: each category may have a parent, holds its child categories and its items,
 * and is soft-deleted rather than removed. All four public constructors lead to the one that takes
 * every argument. Overloads without an id generate a new Guid, and overloads without a creator use
 * Guid.Empty. Modify and Remove stamp UpdatedAt with the local time.
 */
namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    public class Category : AggregateRoot
    {
        public ICollection<Category> categories { get; private set; } = new HashSet<Category>();
        public ICollection<Item> Items { get; private set; } = new HashSet<Item>();
        private Category()
        {

        }

        public Category(string name, Category parent) : this(Guid.NewGuid(), name, parent, Guid.Empty) { }

        public Category(Guid id, string name, Category parent)
            : this(id, name, parent, Guid.Empty) { }
        public Category(string name, Category parent, Guid createdBy)
            : this(Guid.NewGuid(), name, parent, createdBy) { }

        public Category(Guid id, string name, Category parent, Guid createdBy)
        {
            Id = id;
            Name = name;
            Parent = parent;
            // A null parent makes a root category, with ParentId null.
            ParentId = parent?.Id;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
            // UpdatedAt is filled at creation, so it is non-null even before any Modify, while
            // UpdatedBy stays null.
            UpdatedAt = DateTime.Now;
            IsDeleted = false;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public Guid? ParentId { get; private set; }
        public Category? Parent { get; private set; }
        public bool IsDeleted { get; private set; }
        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// Records Guid.Empty as the updater.
        /// </summary>
        public void Modify(string name, Category parent)
        {
            Modify(name, parent, Guid.Empty);
        }

        public void Modify(string name, Category parent, Guid updatedBy)
        {
            Name = name;
            Parent = parent;
            ParentId = parent?.Id;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(Guid deletedBy)
        {
            IsDeleted = true;
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
