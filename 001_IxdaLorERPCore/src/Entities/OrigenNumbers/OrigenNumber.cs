/*
 * Holds a named Origen Number that items can reference, along with creation and update stamps. The
 * constructor and Modify both reject null, empty or whitespace names, and each stamps local time.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.OrigenNumbers;

/// <summary>
/// Represents an Origen Number assigned to items.
/// </summary>
public class OrigenNumber : AggregateRoot
{
    public Guid Id { get; private set; }
    public string Name { get; private set; } = default!;
    public Guid CreatedBy { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public Guid? UpdatedBy { get; private set; }
    public DateTime? UpdatedAt { get; private set; }

    /// <summary>
    /// Holds the items linked to this number. It starts as an empty set, and nothing in this class
    /// adds to it.
    /// </summary>
    public ICollection<Item> Items { get; private set; } = new HashSet<Item>();

    private OrigenNumber() { }

    public OrigenNumber(string name, Guid createdBy = default)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("OrigenNumber name is required.", nameof(name));

        Name = name;
        CreatedBy = createdBy;
        CreatedAt = DateTime.Now;
    }

    public void Modify(string name, Guid updatedBy = default)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("OrigenNumber name is required.", nameof(name));

        Name = name;
        // UpdatedBy only changes when a non-empty Guid is passed. For example, Modify("A") after
        // Modify("B", userX) keeps userX, while UpdatedAt still moves to now.
        if (updatedBy != default)
            UpdatedBy = updatedBy;
        UpdatedAt = DateTime.Now;
    }
}
