/*
 * Checks FiscalYear date ranges and closing. A year contains whole days at both ends, and a second
 * Close on a closed year throws.
 */
using IxdaLor.ERP.Core.Domains.FiscalYears;

namespace IxdaLor.ERP.Tests.Core;

public class FiscalYearTests
{
    [Fact]
    public void Range_holds_whole_days_at_both_ends_and_nothing_outside()
    {
        // The start carries a 9:00 time, yet midnight of that day is in range, and 23:59 on the
        // end day is too, so the comparison is by whole days.
        var year = new FiscalYear("2026", new DateTime(2026, 1, 1, 9, 0, 0), new DateTime(2026, 12, 31), Guid.NewGuid());

        Assert.True(year.IsDateInRange(new DateTime(2026, 1, 1)));
        Assert.True(year.IsDateInRange(new DateTime(2026, 12, 31, 23, 59, 0)));
        Assert.False(year.IsDateInRange(new DateTime(2025, 12, 31, 23, 59, 0)));
        Assert.False(year.IsDateInRange(new DateTime(2027, 1, 1)));
    }

    [Fact]
    public void Closing_a_closed_year_is_refused()
    {
        var year = new FiscalYear("2026", new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), Guid.NewGuid());
        year.Close(Guid.NewGuid());

        Assert.Equal(FiscalYearStatus.Closed, year.Status);
        // A closed year refuses Close with InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => year.Close(Guid.NewGuid()));
    }
}
