/*
 * Models a market that belongs to a customer and sits on a street, with audit fields and soft
 * deletion. The public constructor requires both the customer and the street, generates a new Guid
 * and stamps the creator. Modify and Remove both refuse to run once IsDeleted is true, so a
 * removed market can no longer be edited or removed again. All timestamps use local time from
 * DateTime.Now.
 */
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Market;

namespace IxdaLor.ERP.Core.Entities.Markets;

public class Market : AggregateRoot
{
    public Guid Id { get; private set; }
    public Guid CustomerId { get; private set; }
    public Customer Customer { get; private set; } = default!;
    public Guid StreetId { get; private set; }
    public Place Street { get; private set; } = default!;
    public string? OwnerName { get; private set; }
    public MarketClassification Classification { get; private set; }
    public bool IsDeleted { get; private set; }
    public Guid CreatedBy { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public Guid? UpdatedBy { get; private set; }
    public DateTime? UpdatedAt { get; private set; }

    /// <summary>
    /// The department link is optional and stays null until SetDepartmentId is called. That setter
    /// is not blocked for deleted markets.
    /// </summary>
    public Guid? DepartmentId { get; private set; }
    public IxdaLor.ERP.Core.Domains.Departments.Department? Department { get; private set; }

    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

    /// <summary>
    /// EF Core constructor.
    /// </summary>
    private Market() { }

    /// <summary>
    /// Creates a new market for a customer.
    /// </summary>
    public Market(
        Customer customer,
        Place street,
        string? ownerName,
        MarketClassification classification,
        Guid createdBy)
    {
        if (customer == null)
            throw new ArgumentNullException(nameof(customer));
        if (street == null)
            throw new ArgumentNullException(nameof(street));

        // The Id is generated here rather than left to the store. CustomerId and StreetId are not
        // assigned directly; only the Customer and Street navigations are set.
        Id = Guid.NewGuid();
        Customer = customer;
        Street = street;
        OwnerName = ownerName;
        Classification = classification;
        IsDeleted = false;
        CreatedBy = createdBy;
        CreatedAt = DateTime.Now;
    }

    /// <summary>
    /// Modifies market details.
    /// </summary>
    public void Modify(
        Place street,
        string? ownerName,
        MarketClassification classification,
        Guid updatedBy)
    {
        // Edits on a soft-deleted market throw, so callers must check IsDeleted first or handle
        // InvalidOperationException.
        if (IsDeleted)
            throw new InvalidOperationException("Cannot modify a deleted market.");
        if (street == null)
            throw new ArgumentNullException(nameof(street));

        Street = street;
        OwnerName = ownerName;
        Classification = classification;
        UpdatedBy = updatedBy;
        UpdatedAt = DateTime.Now;
    }

    /// <summary>
    /// Soft-deletes the market.
    /// </summary>
    public void Remove(Guid deletedBy)
    {
        // A second Remove throws instead of being ignored, so removal is not idempotent.
        if (IsDeleted)
            throw new InvalidOperationException("Market is already deleted.");

        IsDeleted = true;
        // The deleter is recorded in the update audit fields, which overwrites whoever last
        // modified the market.
        UpdatedBy = deletedBy;
        UpdatedAt = DateTime.Now;
    }
}
