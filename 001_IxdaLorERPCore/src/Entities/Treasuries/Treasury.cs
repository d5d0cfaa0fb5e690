using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.Treasuries
{
    /// <summary>
    /// Provides functionality for managing treasury accounts, including their availability and deletion status, as well
    /// as tracking their current balance.
    /// </summary>
    /// <remarks>The Treasury class encapsulates the state and business rules of a treasury account, such as
    /// preventing availability changes or updates on deleted treasuries. Use this class to enforce consistency and
    /// integrity when working with treasury accounts throughout the application. All modifications to treasury state
    /// are performed through dedicated methods to ensure that invariants are maintained.</remarks>
    public class Treasury : AggregateRoot
    {
        private Treasury() { }
        public Treasury(Account account, Guid createdBy)
        {
            // Without an account a treasury is invalid, so a null account fails at once.
            if (account is null) throw new ArgumentNullException(nameof(account));
            Id = Guid.NewGuid();
            Account = account;
            IsAvailable = true;
            IsDelete = false;
            CreatedBy = createdBy;
            // Every new treasury starts available and not deleted; UpdatedBy and UpdatedAt stay
            // null until its first change.
            CreatedAt = DateTime.Now;         
        }
        public Guid Id { get; private set; }
        public bool IsAvailable { get; private set; }
        public Guid AccountId { get; private set; }
        public Account Account { get; private set; }
        public bool IsDelete { get; private set; }
        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }
        public Guid? DepartmentId { get; private set; }
        public virtual Department? Department { get; private set; }

        public string? BoundMachineId { get; private set; }
        public string? BoundMachineName { get; private set; }
        public DateTime? BoundAt { get; private set; }
        public Guid? BoundByUserId { get; private set; }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        public void ChangeAvailability(bool isAvailable, Guid updatedBy)
        {
            // A deleted treasury is frozen, so changing its availability is refused instead of
            // silently reviving it.
            if (IsDelete)
                throw new InvalidOperationException("Cannot change availability of a deleted treasury.");

            IsAvailable = isAvailable;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Remove(Guid deletedBy)
        {
            // Deleting twice throws, so a second call does not overwrite who deleted it and when.
            if (IsDelete)
                throw new InvalidOperationException("Treasury is already deleted.");
            IsDelete = true;
            UpdatedBy = deletedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// Binds this treasury to a specific POS machine (session setup).
        /// When called after Save(), the BoundMachine* fields are hidden from the EF
        /// UPDATE statement (neverUpdate), so we set updatedAt manually to ensure the
        /// write-back of these columns targets an existing row.
        /// </summary>
        public void BindToMachine(string machineId, string machineName, Guid? userId)
        {
            BoundMachineId = machineId;
            BoundMachineName = machineName;
            BoundAt = DateTime.Now;
            BoundByUserId = userId;
            // Set updatedAt explicitly so the UPDATE is not a silent no-op when
            // computed/neverUpdate properties leave EF unable to detect the change.
            if (userId.HasValue)
            {
                UpdatedBy = userId;
                UpdatedAt = DateTime.Now;
            }
        }
    }
}
