/*
 * Fiscal year aggregate with a validated date range and an Open or Closed status. The constructor
 * requires a non-blank code and an end after the start, stores both dates truncated to midnight,
 * and starts the year Open. Close and Reopen switch the status and keep the closure and audit
 * fields in step.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Core.Domains.FiscalYears {
    public class FiscalYear : AggregateRoot
    {
        public string Code { get; private set; } = string.Empty;

        private FiscalYear()
        {
            // For EF Core only.
        }

        public FiscalYear(string code, DateTime startDate, DateTime endDate, Guid createdBy)
        {
            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("FiscalYear code is required.", nameof(code));
            // Compared before the dates are truncated, so a same-day start and end with a later
            // end time passes here but is stored as two identical dates.
            if (endDate <= startDate)
                throw new ArgumentException("EndDate must be after StartDate.", nameof(endDate));

            Id = Guid.NewGuid();
            Code = code;
            StartDate = startDate.Date;
            EndDate = endDate.Date;
            Status = FiscalYearStatus.Open;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
            UpdatedAt = DateTime.Now;
        }

        public Guid Id { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public FiscalYearStatus Status { get; private set; }
        public DateTime? ClosedAt { get; private set; }
        public Guid? ClosedBy { get; private set; }

        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// Bounds are midnight values and the input is truncated too, so any time on the start or
        /// end day counts as inside.
        /// </summary>
        public bool IsDateInRange(DateTime date)
            => date.Date >= StartDate && date.Date <= EndDate;

        public void Close(Guid closedBy)
        {
            // Closing twice throws. Reopen has no matching check and also succeeds on a year that
            // is already open.
            if (Status == FiscalYearStatus.Closed)
                throw new InvalidOperationException($"FiscalYear {Code} is already closed.");

            Status = FiscalYearStatus.Closed;
            ClosedAt = DateTime.Now;
            ClosedBy = closedBy;
            UpdatedBy = closedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Reopen(Guid reopenedBy)
        {
            Status = FiscalYearStatus.Open;
            // Clearing both closure fields keeps them null whenever the status is Open.
            ClosedAt = null;
            ClosedBy = null;
            UpdatedBy = reopenedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
