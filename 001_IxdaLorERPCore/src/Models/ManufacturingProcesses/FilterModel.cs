/*
 * Holds optional filters for querying processes, with every criterion nullable except
 * IncludeSubDepartments.
 */
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;

namespace IxdaLor.ERP.Core.Models.ManufacturingProcesses
{
    public class FilterModel
    {
        public Guid? InventoryId { get; set; }

        public Guid? UserId { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public ProcessStatus? Status { get; set; }

        public int? Number { get; set; }

        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// IncludeSubDepartments is a plain bool, so it defaults to false.
        /// </summary>
        public bool IncludeSubDepartments { get; set; }

        /// <summary>
        /// DepartmentIds is a read-only collection that may be null.
        /// </summary>
        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}
