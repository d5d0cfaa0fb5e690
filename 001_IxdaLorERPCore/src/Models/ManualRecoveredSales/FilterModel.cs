/*
 * Holds filter criteria for listing records by number, date range and department.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    public class FilterModel
    {
        public int Number { get; set; }
        /// <summary>
        /// Both dates default to DateTime.Now, time of day included, so an unset range starts and
        /// ends at the moment the object was built.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;
        public Guid? DepartmentId { get; set; }
        public bool IncludeSubDepartments { get; set; }
        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}
