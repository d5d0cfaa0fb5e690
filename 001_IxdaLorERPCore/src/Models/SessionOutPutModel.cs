namespace IxdaLor.ERP.Core.Models
{
    /// <summary>
    /// Cashier session for display; dates, times and the transfer flag come already formatted as
    /// strings.
    /// </summary>
    public class SessionOutPutModel
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public decimal InitialValue { get; set; }

        public string StartDate { get; set; }

        public string StartTime { get; set; }

        public string EndDate { get; set; }

        public string EndTime { get; set; }

        public string IsTransfer { get; set; }
    }
}
