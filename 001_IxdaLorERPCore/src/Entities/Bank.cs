/*
 * Represents a bank as a soft-deletable entity holding its payment methods and vouchers. The name
 * must be non-blank at creation and in Modify and is stored as given, without trimming. Once
 * Remove sets IsDeleted, Modify and a second Remove throw InvalidOperationException.
 */
using IxdaLor.ERP.Core.Entities.Vouchers;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities
{
    public class Bank : AggregateRoot
    {
        public Bank(string name, System.Guid createdBy)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Bank name is required.", nameof(name));

            Id = System.Guid.NewGuid();
            Name = name;

            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
            IsDeleted = false;
        }

        private Bank() { }

        public System.Guid Id { get; private set; }
        public string Name { get; private set; }
        public bool IsDeleted { get; private set; }
        /// <summary>
        /// Navigation collections start as empty HashSets rather than null; adding an item already
        /// present is ignored.
        /// </summary>
        public ICollection<PaymentMethod> PaymentMethods { get; set; } = new HashSet<PaymentMethod>();

        public ICollection<Voucher> Vouchers { get; set; } = new HashSet<Voucher>();
        public System.Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public System.Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public void Modify(string name, System.Guid updatedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted bank.");

            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Bank name is required.", nameof(name));

            // Unlike the company profile, the name is not trimmed, so "Bank " and "Bank" are
            // stored as different values.
            Name = name;

            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;

        }

        public void Remove(System.Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Bank is already deleted.");

            IsDeleted = true;

            // Deletion overwrites the UpdatedBy and UpdatedAt pair, so the last edit stamp is
            // lost.
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;

        }
    }
}
