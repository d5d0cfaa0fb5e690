/*
 * Supplies date boundaries for the current month and week, plus a check for whether a start date
 * falls after an end date. Month bounds are captured once when the class is first used, while week
 * bounds are recomputed from the clock on each read.
 */
using System;

namespace IxdaLor.ERP.Wpf.Helpers.Date
{
    public class DateTimeHelper
    {
        private static DateTime _now = DateTime.Now;
        /// <summary>
        /// Static initializers run in order, so _now is set before this line uses it.
        /// </summary>
        private static DateTime _fistDayOfCurrentMonth = new DateTime(_now.Year, _now.Month, 1);
        /// <summary>
        /// Going one month ahead and one day back lands on the month's last day, e.g. March 1 minus
        /// one day is February 29 in a leap year.
        /// </summary>
        private static DateTime _lastDayOfCurrentMonth = _fistDayOfCurrentMonth.AddMonths(1).AddDays(-1);

        public static DateTime FirstDayOfCurrentMonth { get { return _fistDayOfCurrentMonth; } }
        public static DateTime LastDayOfCurrentMonth { get { return _lastDayOfCurrentMonth; } }
        public static DateTime FirstDayOfCurrentWeek { get { return StartOfWeek(); } }
        public static DateTime LastDayOfCurrentWeek { get { return FirstDayOfCurrentWeek.AddDays(6); } }
        public static bool CompareDate(DateTime startDate, DateTime endDate)
        {
            return startDate.Date > endDate.Date;
        }
        /// <summary>
        /// Returns false when either date is missing.
        /// </summary>
        public static bool CompareDate(DateTime? startDate, DateTime? endDate)
        {
            if (startDate.HasValue && endDate.HasValue)
            {
                return startDate.Value.Date > endDate.Value.Date;
            }
            else
            { return false; }
        }
        static DateTime StartOfWeek()
        {
            // Weeks start on Saturday: on Monday, (7 + (1 - 6)) % 7 = 2, so it steps back two
            // days; on Saturday it gives 0.
            int diff = (7 + (DateTime.Now.DayOfWeek - DayOfWeek.Saturday)) % 7;
            return DateTime.Now.AddDays(-1 * diff).Date;
        }
    }
}
