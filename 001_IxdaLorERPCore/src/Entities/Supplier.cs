/*
 * Represents a supplier tied to an account and a place, with contact details, classification,
 * start date and two optional department links. Creation requires a non-null account and place and
 * a positive number; Modify checks the place and number again but cannot change the account. A
 * non-null LinkedDepartmentId marks the supplier as an internal branch. Remove soft-deletes, after
 * which Modify and a second Remove throw.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Models.Enums;
using System;

namespace IxdaLor.ERP.Core.Entities
{
    public class Supplier : AggregateRoot
    {
        /// <summary>
        /// RowVersion starts as an empty array rather than null and is not written anywhere else in
        /// this class.
        /// </summary>
        public byte[] RowVersion { get; private set; } = Array.Empty<byte>();
        private Supplier() { }
        public Supplier(Account? account, Place? place, string? englishName, string ownarName, int number, string phoneNumber, string secondPhoneNumber, IxdaLor.ERP.Core.Models.Enums.Supplier.Classification classification, string? email, DateTime startDate, string? note, System.Guid createdBy)
        {
            if (account is null)
                throw new ArgumentNullException(nameof(account));

            if (place is null)
                throw new ArgumentNullException(nameof(place));

            // Zero fails as well as negatives: 0 or -3 throws, 1 passes.
            if (number <= 0)
                throw new ArgumentException("Supplier number must be positive.", nameof(number));

            Id = System.Guid.NewGuid();
            Account = account;
            Place = place;
            EnglishName = englishName;
            OwnarName = ownarName;
            Number = number;
            PhoneNumber = phoneNumber;
            SecondPhoneNumber = secondPhoneNumber;
            Classification = classification;
            Email = email;
            StartDate = startDate;
            Note = note;
            IsDeleted = false;

            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }
        /// <summary>
        /// Id has a public setter, unlike the other properties, so outside code can replace the
        /// value set in the constructor.
        /// </summary>
        public System.Guid Id { get; set; }
        /// <summary>
        /// AccountId and StreetId are not assigned in this class; only the Account and Place
        /// navigations are.
        /// </summary>
        public System.Guid AccountId { get; private set; }
        public Account Account { get; private set; }
        public System.Guid StreetId { get; private set; }
        public Place Place { get; private set; }
        public string EnglishName { get; private set; }
        public string OwnarName { get; private set; }
        public int Number { get; private set; }
        public IxdaLor.ERP.Core.Models.Enums.Supplier.Classification Classification { get; private set; }
        public string Email { get; private set; }
        public DateTime StartDate { get; private set; }
        public string Note { get; private set; }
        public string PhoneNumber { get; private set; }
        public string SecondPhoneNumber { get; private set; }
        public bool IsDeleted { get; private set; }
        public System.Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public System.Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }
        public System.Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        /// <summary>
        /// Sets only the foreign key, not the Department navigation, and skips the deleted check
        /// and update stamp.
        /// </summary>
        public void SetDepartmentId(System.Guid departmentId)
        {
            DepartmentId = departmentId;
        }

        public System.Guid? LinkedDepartmentId { get; private set; }
        public Department? LinkedDepartment { get; private set; }

        /// <summary>
        /// For example, SetLinkedDepartmentId with any id makes this true, and passing null makes
        /// it false again.
        /// </summary>
        public bool IsInternalBranch => LinkedDepartmentId is not null;

        public void SetLinkedDepartmentId(System.Guid? linkedDepartmentId)
        {
            LinkedDepartmentId = linkedDepartmentId;
        }
        /// <summary>
        /// Account is not a parameter, so the account chosen at creation stays; department links
        /// are also left as they are.
        /// </summary>
        public void Modify(Place? place, string? englishName, string ownarName, int number, string phoneNumber, string secondPhoneNumber, IxdaLor.ERP.Core.Models.Enums.Supplier.Classification classification, string? email, DateTime startDate, string? note, System.Guid updatedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Cannot modify a deleted supplier.");

            if (place is null)
                throw new ArgumentNullException(nameof(place));

            if (number <= 0)
                throw new ArgumentException("Supplier number must be positive.", nameof(number));

            Place = place;
            EnglishName = englishName;
            OwnarName = ownarName;
            Number = number;
            PhoneNumber = phoneNumber;
            SecondPhoneNumber = secondPhoneNumber;
            Classification = classification;
            Email = email;
            StartDate = startDate;
            Note = note;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(System.Guid deletedBy)
        {
            if (IsDeleted)
                throw new InvalidOperationException("Supplier is already deleted.");

            IsDeleted = true;

            // Deletion overwrites UpdatedBy and UpdatedAt with the deleter and deletion time.
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
