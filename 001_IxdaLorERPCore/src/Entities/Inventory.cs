/*
 * Represents an inventory with its area, rent value, start date and department, plus inverse
 * collections for purchase and sales invoices, details, item damage details and movements. The
 * constructor and Modify require a non-blank name and a non-null department, and Remove
 * soft-deletes, after which Modify and Remove throw. IsDefault starts false and changes only
 * through SetIsDefault, which, like ModifyDepartment, skips the deleted check and leaves the
 * update stamp alone.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class Inventory : AggregateRoot
    {
        public ICollection<PurchaseInvoice> PurchaseInvoice { get; private set; } = new HashSet<PurchaseInvoice>();
        public ICollection<InventoryDetail> InventoryDetails { get; set; } = new HashSet<InventoryDetail>();

        /// <summary>
        /// Movements use this inventory in two roles, so they are split into From and To
        /// collections of the same type.
        /// </summary>
        public ICollection<InventoryMovement> FromInventoryMovements { get; private set; } = new HashSet<InventoryMovement>();
        public ICollection<InventoryMovement> ToInventoryMovements { get; private set; } = new HashSet<InventoryMovement>();
        public ICollection<ItemDamageDetail> ItemDamageDetails { get; private set; } = new HashSet<ItemDamageDetail>();

        public ICollection<SalesInvoice> SalesInvoices { get; private set; } = new HashSet<SalesInvoice>();
        public Inventory(string name, string plaseId, float area, decimal rentValue, DateTime startDate, Department department , System.Guid createdBy)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Inventory name is required.", nameof(name));
            if (department == null)
                throw new ArgumentNullException(nameof(department));

            Id = System.Guid.NewGuid();
            Name = name;
            PlaseId = plaseId;
            // Area is a float and keeps about seven significant digits, so a value like 0.1 is
            // stored approximately; RentValue is decimal and stays exact.
            Area = area;
            RentValue = rentValue;
            StartDate = startDate;
            IsDeleted = false;
            // Every new inventory starts as non-default; only SetIsDefault can change that.
            IsDefault = false;
            Department = department;

            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }

        private Inventory() { }

        public System.Guid Id { get; private set; }
        public string Name { get; private set; }
        public string PlaseId { get; private set; }
        public float Area { get; private set; }
        public decimal RentValue { get; private set; }
        public DateTime StartDate { get; private set; }
        public bool IsDeleted { get; private set; }
        public bool IsDefault { get; private set; }
        /// <summary>
        /// DepartmentId is not written by this class; the constructor, Modify and ModifyDepartment
        /// set only the Department navigation.
        /// </summary>
        public System.Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }
        public System.Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public System.Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string name, string plaseId, float area, decimal rentValue, DateTime startDate, Department department, System.Guid updatedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted inventory.");

            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Inventory name is required.", nameof(name));

            if (department == null)
                throw new ArgumentNullException(nameof(department));
            Name = name;
            PlaseId = plaseId;
            Area = area;
            RentValue = rentValue;
            StartDate = startDate;
            Department = department;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Sets this instance's flag only; other inventories are not touched, so several can be
        /// default at once unless callers prevent it.
        /// </summary>
        public void SetIsDefault(bool isDefault)
        {
            IsDefault = isDefault;
        }

        public void Remove(System.Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Inventory is already deleted.");

            IsDeleted = true;

            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Accepts any value, including null, unlike Modify, and does not change UpdatedBy or
        /// UpdatedAt.
        /// </summary>
        public void ModifyDepartment(Department mainDepartment)
        {
            Department = mainDepartment;
        }
    }

}
