/*
 * A stock transfer from one inventory to another, recorded with its user, date, number, optional
 * note and detail lines. The public constructor sets all of these, marks the record live and
 * stamps the creation time from the local clock. Delete later marks the record as deleted and
 * stamps who did it and when, instead of removing it. The constructor does not set the foreign-key
 * Guid properties, only the related objects.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities.InventoryMovements
{
    public class InventoryMovement : AggregateRoot
    {
        public ICollection<InventoryMovementDetail> InventoryMovementDetails { get; private set; } = new HashSet<InventoryMovementDetail>();

        private InventoryMovement()
        {
        }

        public InventoryMovement(User user, Inventory fromInventory, Inventory toInventory, string note,
            DateTime date, int number, ICollection<InventoryMovementDetail> inventoryMovementDetails, Guid createdBy = default)
        {
            User = user;
            FromInventory = fromInventory;
            ToInventory = toInventory;
            Note = note;
            Date = date;
            Number = number;
            // The caller's collection replaces the empty HashSet by reference, so both the caller
            // and this entity see later changes made through either one.
            InventoryMovementDetails = inventoryMovementDetails;
            IsDeleted = false;
            // When the caller omits createdBy, it is Guid.Empty.
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }


        #region Properties
        public Guid Id { get; private set; }
        public User User { get; private set; }
        public Guid UserId { get; private set; }
        public Inventory FromInventory { get; private set; }
        public Guid FromInventoryId { get; private set; }
        public Inventory ToInventory { get; private set; }
        public Guid ToInventoryId { get; private set; }
        public string? Note { get; private set; }
        public DateTime Date { get; private set; }
        public int Number { get; private set; }

        public bool IsDeleted { get; private set; }
        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }
        #endregion
        #region Methods
        /// <summary>
        /// Soft delete. A second call keeps IsDeleted true and overwrites UpdatedBy and UpdatedAt
        /// with the later values.
        /// </summary>
        public void Delete(Guid updatedBy)
        {
            IsDeleted = true;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }
        #endregion
    }
}
