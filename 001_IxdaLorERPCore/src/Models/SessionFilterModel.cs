using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models
{
    /// <summary>
    /// Session search with paging. UserId is the asking user; unset dates and a blank user name
    /// leave that filter out, and Guid.Empty in DepartmentId means no branch filter.
    /// </summary>
    public class SessionFilterModel : IPagination
    {
        public Guid UserId { get; set; }

        public string? UserName { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;

        public Guid DepartmentId { get; set; }

        public bool IncludeSubDepartments { get; set; }

        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}
