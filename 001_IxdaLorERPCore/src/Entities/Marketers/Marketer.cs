using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.Marketers;

namespace IxdaLor.ERP.Core.Entities.Marketers
{
    /// <summary>
    /// Represents a marketer entity in the system.
    /// </summary>
    public class Marketer : AggregateRoot
    {
        private Marketer() { } // Required for EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="Marketer"/> class.
        /// </summary>
        /// <param name="customer">The associated customer.</param>
        /// <param name="street">The street.</param>
        /// <param name="marketingArea">The marketing area.</param>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="passportNumber">The passport number.</param>
        /// <param name="classification">The marketer classification.</param>
        /// <param name="createdBy">The ID of the user who created the marketer.</param>
        public Marketer(
            Customer customer,
            Place street,
            Place marketingArea,
            string cardNumber,
            string passportNumber,
            MarketerClassification classification,
            Guid createdBy)
        {
            // The customer, street and marketing area are the only inputs checked for null; card
            // and passport numbers are stored exactly as given, including null or empty.
            if (customer == null)
                throw new ArgumentNullException(nameof(customer));
            if (street == null)
                throw new ArgumentNullException(nameof(street));
            if (marketingArea == null)
                throw new ArgumentNullException(nameof(marketingArea));

            // The key is generated here rather than by the database, so the entity has its
            // identity before it is saved.
            Id = Guid.NewGuid();
            // Only the navigation is set, not CustomerId; the foreign key values stay empty until
            // the persistence layer fills them from the assigned objects.
            Customer = customer;
            Street = street;
            MarketingArea = marketingArea;
            CardNumber = cardNumber;
            PassportNumber = passportNumber;
            Classification = classification;
            // A new marketer always starts active; only Remove sets this flag.
            IsDeleted = false;
            CreatedBy = createdBy;
            // Local server time, not UTC, so timestamps depend on the host's time zone.
            CreatedAt = DateTime.Now;
        }

        /// <summary>
        /// Gets the unique identifier for the marketer.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the associated customer ID.
        /// </summary>
        public Guid CustomerId { get; private set; }

        /// <summary>
        /// Gets the customer associated with the marketer.
        /// </summary>
        public Customer Customer { get; private set; } = default!;

        /// <summary>
        /// Gets the street ID.
        /// </summary>
        public Guid StreetId { get; private set; }

        /// <summary>
        /// Gets the street associated with the marketer.
        /// </summary>
        public Place Street { get; private set; } = default!;

        /// <summary>
        /// Gets the marketing area ID associated with the marketer.
        /// </summary>
        public Guid MarketingAreaId { get; private set; }

        /// <summary>
        /// Gets the marketing area associated with the marketer.
        /// </summary>
        public Place MarketingArea { get; private set; } = default!;

        /// <summary>
        /// Gets the card number of the marketer.
        /// </summary>
        public string CardNumber { get; private set; } = default!;

        /// <summary>
        /// Gets the passport number of the marketer.
        /// </summary>
        public string PassportNumber { get; private set; } = default!;

        /// <summary>
        /// Gets the classification of the marketer.
        /// </summary>
        public MarketerClassification Classification { get; private set; }

        /// <summary>
        /// Indicates whether the marketer is marked as deleted.
        /// </summary>
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// Gets the ID of the user who created the marketer.
        /// </summary>
        public Guid CreatedBy { get; private set; }

        /// <summary>
        /// Gets the creation timestamp.
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets the ID of the user who last updated the marketer.
        /// </summary>
        public Guid? UpdatedBy { get; private set; }

        /// <summary>
        /// Gets the last update timestamp.
        /// </summary>
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// Gets or sets the department ID associated with the marketer.
        /// </summary>
        public Guid? DepartmentId { get; private set; }

        /// <summary>
        /// Gets the department associated with the marketer.
        /// </summary>
        public Department Department { get; private set; } = default!;

        /// <summary>
        /// Sets the department ID for the marketer.
        /// </summary>
        /// <param name="departmentId">The department ID to set.</param>
        public void SetDepartmentId(Guid departmentId)
        {
            // This can be called at any time, including on a deleted marketer, and it does not
            // touch UpdatedBy or UpdatedAt.
            DepartmentId = departmentId;
        }

        /// <summary>
        /// Modifies the marketer details.
        /// </summary>
        /// <param name="street">The new street.</param>
        /// <param name="marketingArea">The new marketing area.</param>
        /// <param name="cardNumber">The new card number.</param>
        /// <param name="passportNumber">The new passport number.</param>
        /// <param name="classification">The new classification.</param>
        /// <param name="updatedBy">The ID of the user who updated the marketer.</param>
        public void Modify(
            Place street,
            Place marketingArea,
            string cardNumber,
            string passportNumber,
            MarketerClassification classification,
            Guid updatedBy)
        {
            // The deleted check runs before the argument checks, so a deleted marketer reports
            // InvalidOperationException even when the arguments are also null.
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted marketer.");
            if (street == null)
                throw new ArgumentNullException(nameof(street));
            if (marketingArea == null)
                throw new ArgumentNullException(nameof(marketingArea));

            // The customer cannot be changed after creation; only the place links, documents and
            // classification are replaceable.
            Street = street;
            MarketingArea = marketingArea;
            CardNumber = cardNumber;
            PassportNumber = passportNumber;
            Classification = classification;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Marks the marketer as deleted.
        /// </summary>
        /// <param name="deletedBy">The ID of the user performing the deletion.</param>
        public void Remove(Guid deletedBy)
        {
            // Removing twice throws instead of being ignored, so callers must check IsDeleted
            // first if they want the call to be idempotent.
            if (IsDeleted)
                throw new InvalidOperationException("Marketer is already deleted.");

            // This is a soft delete: the row stays, and the deleting user is recorded in the
            // update audit fields because no separate deleted-by field exists.
            IsDeleted = true;
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
