/*
 * Records one user action as a log entry: the user, the process type, a description and, where
 * given, the affected entity, the client IP address and user agent, and the stored event that
 * produced it. Each of the three constructors takes a larger set of these fields, and any field a
 * constructor doesn't take stays null. Date defaults to the local time at construction, and
 * DepartmentId is set afterward through SetDepartmentId.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Entities.Events;

namespace IxdaLor.ERP.Core.Entities.UserLogs
{
    public class UserLog
    {
        private UserLog() { }
        /// <summary>
        /// The shortest form leaves IpAddress, UserAgent and StoredEventId null.
        /// </summary>
        public UserLog(Guid userId, LogProcessType processType, string description, Guid? entityId = null)
        {
            UserId = userId;
            ProcessType = processType;
            Description = description;
            EntityId = entityId;
        }
        public UserLog(Guid userId, LogProcessType processType, string description, string ipAddress, string userAgent, Guid? entityId = null)
        {
            UserId = userId;
            ProcessType = processType;
            Description = description;
            IpAddress = ipAddress;
            UserAgent = userAgent;
            EntityId = entityId;
        }
        /// <summary>
        /// This is the only constructor that links the entry to a stored event; it sets the id but
        /// not the StoredEvent navigation.
        /// </summary>
        public UserLog(Guid userId, LogProcessType processType, string description, Guid storedEventId, string ipAddress, string userAgent, Guid? entityId = null)
        {
            UserId = userId;
            ProcessType = processType;
            Description = description;
            StoredEventId = storedEventId;
            IpAddress = ipAddress;
            UserAgent = userAgent;
            EntityId = entityId;
        }
        public Guid Id { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; }
        public LogProcessType ProcessType { get; private set; }
        public string Description { get; private set; }
        public Guid? EntityId { get; private set; }
        /// <summary>
        /// Gets or sets the unique identifier of the event that triggered this log entry.
        /// </summary>
        public Guid? StoredEventId { get; private set; }
        public StoredEvent StoredEvent { get; private set; }
        public string IpAddress { get; private set; }
        public string UserAgent { get; private set; }
        public Guid? DepartmentId { get; private set; }
        public virtual Department? Department { get; private set; }
        /// <summary>
        /// Gets or sets the date and time when the log entry was created.
        /// </summary>
        public DateTime Date { get; private set; } = DateTime.Now;

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;
    }

}
