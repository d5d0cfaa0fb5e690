namespace IxdaLor.ERP.Core.Models
{
    /// <summary>
    /// Session lines of one user between two moments, both ends included.
    /// </summary>
    public class SessionDetailFilterModelV2
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public Guid UserId { get; set; }
    }
}
