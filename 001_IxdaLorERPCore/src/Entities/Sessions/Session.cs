using IxdaLor.ERP.Core.Domains.Departments;

namespace IxdaLor.ERP.Core.Entities.Sessions
{
    /// <summary>
    /// Represents a user session with tracking capabilities for session lifecycle, transfer status, and activity details.
    /// </summary>
    /// <remarks>The <see cref="Session"/> class provides methods to manage the session's state, including
    /// closing the session and marking it as transferred. It also exposes properties to track
    /// session timing, activity details, and state.</remarks>
    public class Session
    {
        /// <summary>
        /// Set when the object is built, so a new session's start time is its creation time.
        /// </summary>
        public DateTime StartDate { get; private set; } = DateTime.Now;
        public ICollection<SessionDetail> SessionDetails { get; private set; } = new HashSet<SessionDetail>();
        private Session() { }
        /// <summary>
        /// EndDate stays null while the session is open; CloseSession fills it in.
        /// </summary>
        public Session(Guid userId, decimal initialValue, Guid departmentId)
        {
            UserId = userId;
            InitialValue = initialValue;
            DepartmentId = departmentId;
        }

        public Guid Id { get; private set; }
        public Guid UserId { get; private set; }
        public decimal InitialValue { get; private set; }
        public DateTime? EndDate { get; private set; }
        public User User { get; private set; }
        public bool IsTransfer { get; private set; }

        public Guid? DepartmentId { get; private set; }
        public virtual Department? Department { get; private set; }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        /// <summary>
        /// Closes the current session by setting the end date to the current date and time.
        /// </summary>
        public void CloseSession()
        {
            // Calling it again moves EndDate to the new close time; nothing stops a repeat close.
            EndDate = DateTime.Now;
        }

        /// <summary>
        /// Marks sesssion as transferred by setting the <see cref="IsTransfer"/> property to
        /// <see langword="true"/>.
        /// </summary>
        public void Transfer()
        {
            // One-way: no method here sets IsTransfer back to false.
            IsTransfer = true;
        }
    }
}
