/*
 * Fiscal year output: code, start and end dates, status, creation time and closing data. Code
 * starts as an empty string rather than null. ClosedAt and ClosedBy are nullable, so they can be
 * absent.
 */
using IxdaLor.ERP.Core.Domains.FiscalYears;

namespace IxdaLor.ERP.Core.Models.FiscalYears
{
    public class OutputModel
    {
        public Guid      Id       { get; set; }
        public string    Code     { get; set; } = string.Empty;
        public DateTime  StartDate { get; set; }
        public DateTime  EndDate   { get; set; }
        public FiscalYearStatus Status { get; set; }
        public DateTime? ClosedAt { get; set; }
        public Guid?     ClosedBy  { get; set; }
        public DateTime  CreatedAt { get; set; }
    }
}
