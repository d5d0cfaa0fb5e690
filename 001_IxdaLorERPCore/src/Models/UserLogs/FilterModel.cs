using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Pagination;
using System;

namespace IxdaLor.ERP.Core.Models.UserLogs
{
    /// <summary>
    /// User log search with paging; unset dates, a blank user name and a zero process type leave
    /// that filter out.
    /// </summary>
    public class FilterModel : IPagination
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string? UserName { get; set; }

        public LogProcessType ProcessType { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;

        public Guid? DepartmentId { get; set; }

        public bool IncludeSubDepartments { get; set; }

        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}
