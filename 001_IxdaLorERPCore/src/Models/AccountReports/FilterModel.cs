/*
 * Carries the start and end dates that bound an account report.
 */
namespace IxdaLor.ERP.Core.Models.AccountReports
{
    public class FilterModel
    {
        public DateTime StartDate { get; set; }        
        public DateTime EndDate { get; set; }
    }
}
