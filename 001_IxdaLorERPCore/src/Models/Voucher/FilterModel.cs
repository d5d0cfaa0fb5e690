/*
 * A date range with no defaults, an optional department with a sub-department flag, and a nullable
 * IsReserved filter.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Voucher
{
    public class FilterModel
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Guid? DepartmentId { get; set; }

        public bool IncludeSubDepartments { get; set; }

        public bool? IsReserved { get; set; }
    }
}
