using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities.ManufacturingProcesses
{
    /// <summary>
    /// Represents a manufacturing process entity in the system.
    /// </summary>
    public class Manufacturing : AggregateRoot
    {
        /// <summary>
        /// The collection of details associated with this manufacturing process.
        /// </summary>
        public ICollection<ManufacturingDetail> ProcessDetails { get; private set; } = new HashSet<ManufacturingDetail>();

        /// <summary>
        /// The collection of manufacturing expenses associated with this manufacturing process.
        /// </summary>
        public ICollection<ManufacturingExpense> ManufacturingExpenses { get; private set; } = new HashSet<ManufacturingExpense>();

        private Manufacturing() { } // Required for EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="Manufacturing"/> class.
        /// </summary>
        /// <param name="createdBy">The ID of the user who created the manufacturing process.</param>
        public Manufacturing(User user, Inventory inventory, int number, DateTime date, string note, ProcessStatus status, ICollection<ManufacturingDetail> processDetails , Guid createdBy = default)
        {
            // No argument is checked for null, so a null user, inventory or detail collection is
            // accepted as is.
            User = user;
            Inventory = inventory;
            Number = number;
            Date = date;
            Note = note;
            Status = status;
            // This replaces the default empty set with the caller's collection, so the caller and
            // the entity share the same instance.
            ProcessDetails = processDetails;
            // Year and Month come from the clock at creation, not from Date, so a run dated in
            // another month is filed under the month it was entered.
            Year = (ushort)DateTime.Now.Year;
            Month = (byte)DateTime.Now.Month;
            IsDeleted = false;
            // When createdBy is omitted it stays Guid.Empty, which is indistinguishable from a
            // real empty audit value.
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }

        /// <summary>
        /// Gets the unique identifier for the manufacturing process.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the ID of the user associated with the manufacturing process.
        /// </summary>
        public Guid UserId { get; private set; }

        /// <summary>
        /// Gets the user associated with the manufacturing process.
        /// </summary>
        public User User { get; private set; }

        /// <summary>
        /// Gets the ID of the inventory associated with the manufacturing process.
        /// </summary>
        public Guid InventoryId { get; private set; }

        /// <summary>
        /// Gets the inventory associated with the manufacturing process.
        /// </summary>
        public Inventory Inventory { get; private set; }

        /// <summary>
        /// Gets the number of the manufacturing process.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Gets the year of the manufacturing process.
        /// </summary>
        public ushort Year { get; private set; }
        /// <summary>
        /// Gets the month of the manufacturing process.
        /// </summary>
        public byte Month { get; private set; }

        /// <summary>
        /// Gets the date of the manufacturing process.
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Gets the note for the manufacturing process.
        /// </summary>
        public string? Note { get; private set; }

        /// <summary>
        /// Gets the status of the manufacturing process.
        /// </summary>
        public ProcessStatus Status { get; private set; }

        /// <summary>
        /// Indicates whether the manufacturing process is marked as deleted.
        /// </summary>
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// Gets the ID of the user who created the manufacturing process.
        /// </summary>
        public Guid CreatedBy { get; private set; }

        /// <summary>
        /// Gets the creation timestamp.
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets the ID of the user who last updated the manufacturing process.
        /// </summary>
        public Guid? UpdatedBy { get; private set; }

        /// <summary>
        /// Gets the last update timestamp.
        /// </summary>
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// Modifies the manufacturing process details.
        /// </summary>
        public void Modify(User user, Inventory inventory, int number, DateTime date, string note, ProcessStatus status, ICollection<ManufacturingDetail> processDetails, Guid? updatedBy = default)
        {
            // Year and Month are not recalculated here, so changing Date leaves them at their
            // creation values.
            User = user;
            Inventory = inventory;
            Number = number;
            Date = date;
            Note = note;
            Status = status;
            // The whole detail collection is swapped in a single assignment rather than merged
            // item by item.
            ProcessDetails = processDetails;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Changes the status alone; the update audit fields are left as they were.
        /// </summary>
        public void ModifyStatus(ProcessStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// Marks the manufacturing process as deleted.
        /// </summary>
        public void Delete()
        {
            // Neither soft delete nor Restore checks the current state or records who made the
            // change, so repeated calls have no effect.
            IsDeleted = true;
        }
        /// <summary>
        /// Restores a deleted manufacturing process.
        /// </summary>
        public void Restore()
        {
            IsDeleted = false;
        }
    }
}
