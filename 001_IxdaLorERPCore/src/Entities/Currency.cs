/*
 * Represents a currency with a name, code and exchange rate, soft-deletable and stamped on
 * creation and update. Name and code must be non-blank at creation and in Modify; the rate is
 * stored as passed with no range check, so zero or negative values are accepted. IsEditable is set
 * only in the constructor, and Modify neither reads nor changes it. Removed currencies reject
 * Modify and a second Remove.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class Currency : AggregateRoot
    {
        /// <summary>
        /// Purchase invoices referencing this currency; starts as an empty HashSet so it is not
        /// null after construction.
        /// </summary>
        public ICollection<PurchaseInvoice> PurchaseInvoice { get; private set; } = new HashSet<PurchaseInvoice>();
        public Currency(string name, string code, decimal exchangeRate, bool isEditable, System.Guid createdBy)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Currency name is required.", nameof(name));
            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("Currency code is required.", nameof(code));

            Id = System.Guid.NewGuid();
            Name = name;
            Code = code;
            ExchangeRate = exchangeRate;
            IsEditable = isEditable;
            IsDeleted = false;

            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }

        private Currency() { }

        public System.Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Code { get; private set; }
        /// <summary>
        /// decimal holds base-ten values exactly, so a rate such as 1.25 is kept without binary
        /// rounding.
        /// </summary>
        public decimal ExchangeRate { get; private set; }

        public bool IsEditable { get; private set; }
        public bool IsDeleted { get; private set; }
        public System.Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public System.Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string name, string code, decimal exchangeRate, System.Guid updatedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted currency.");

            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Currency name is required.", nameof(name));

            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("Currency code is required.", nameof(code));

            Name = name;
            Code = code;
            ExchangeRate = exchangeRate;

            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(System.Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Currency is already deleted.");

            IsDeleted = true;

            // Removal reuses the update stamp fields instead of separate deletion fields.
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
