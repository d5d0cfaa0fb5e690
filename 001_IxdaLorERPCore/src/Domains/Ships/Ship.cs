/*
 * Ship reference entry with a required name and an optional number, owner name and reference
 * number. The constructor and Modify validate and trim in the same way. Remove soft-deletes the
 * ship, after which Modify and Remove throw. The audit fields keep creation separate from the
 * latest edit or removal.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Core.Domains.Ships;

public class Ship : AggregateRoot
{
    private Ship()
    {
        // For EF Core only.
    }

    public Ship(string name, string? number, string? ownerName, string? referenceNumber, Guid createdBy)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Ship name is required.", nameof(name));

        Id = Guid.NewGuid();
        Name = name.Trim();
        // For the optional fields, null stays null and a whitespace-only value becomes an empty
        // string.
        Number = number?.Trim();
        OwnerName = ownerName?.Trim();
        ReferenceNumber = referenceNumber?.Trim();
        CreatedBy = createdBy;
        CreatedAt = DateTime.Now;
        IsDeleted = false;
    }

    public Guid Id { get; private set; }
    public string Name { get; private set; } = null!;
    public string? Number { get; private set; }
    public string? OwnerName { get; private set; }
    public string? ReferenceNumber { get; private set; }
    public bool IsDeleted { get; private set; }
    public Guid CreatedBy { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public Guid? UpdatedBy { get; private set; }
    public DateTime? UpdatedAt { get; private set; }

    public void Modify(string name, string? number, string? ownerName, string? referenceNumber, Guid updatedBy)
    {
        // Checked before the name, so a deleted ship is reported as deleted even when the new name
        // is also blank.
        if (IsDeleted)
            throw new InvalidOperationException("Cannot modify a deleted ship.");
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Ship name is required.", nameof(name));

        Name = name.Trim();
        Number = number?.Trim();
        OwnerName = ownerName?.Trim();
        ReferenceNumber = referenceNumber?.Trim();
        UpdatedBy = updatedBy;
        UpdatedAt = DateTime.Now;
    }

    public void Remove(Guid deletedBy)
    {
        if (IsDeleted)
            throw new InvalidOperationException("Ship is already deleted.");

        // Remove overwrites UpdatedBy and UpdatedAt, so the author of the last edit is no longer
        // kept once the ship is deleted.
        IsDeleted = true;
        UpdatedBy = deletedBy;
        UpdatedAt = DateTime.Now;
    }
}
