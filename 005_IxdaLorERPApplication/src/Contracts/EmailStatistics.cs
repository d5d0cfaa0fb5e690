/*
 * Plain holder of daily email counts, limits and SMTP and validation switches; it has no logic.
 */
namespace IxdaLor.ERP.Application.Contracts
{
    public class EmailStatistics
    {
        public int DailyEmailCount { get; set; }
        public int MaxEmailsPerDay { get; set; }
        public int EmailRateLimit { get; set; }
        public bool IsSmtpEnabled { get; set; }
        public bool IsValidationEnabled { get; set; }
    }
}
