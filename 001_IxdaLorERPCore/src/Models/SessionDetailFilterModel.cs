using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models
{
    /// <summary>
    /// Search in the lines of one session, with paging; a blank payment account name leaves that
    /// filter out.
    /// </summary>
    public class SessionDetailFilterModel : IPagination
    {
        public Guid SessionId { get; set; }

        public string? PaymentAccountName { get; set; }

        public int CurrentPage { get; set; } = 1;

        public int PageSize { get; set; } = 25;
    }
}
