/*
 * Snaps decimal amounts up or down to quarter steps, or up to whole numbers; each method judges
 * only the fractional part rounded to three places, so a fraction such as 0.2496 counts as 0.250.
 */
using System;

namespace IxdaLor.ERP.Wpf.Helpers.Numeric
{
    public class NumericHelper
    {
        /// <summary>
        /// Rounds down to a quarter and also returns the leftover. For example, 2.6 gives d = 0.6,
        /// snaps to 2.5 and returns (0.1, 2.5). A negative value matches no band, so quarter stays
        /// 0.
        /// </summary>
        public static (decimal, decimal) ToSmallCorrectDecimalNumber(decimal value)
        {
            decimal d = Math.Round((value - (int)value), 3);
            decimal quarter = 0.000M;
            if (d >= 0.250M && d < 0.500M)
            {
                quarter = 0.250M;
            }
            else if (d >= 0.500M && d < 0.750M)
            {
                quarter = 0.500M;
            }
            else if (d >= 0.750M && d < 1.000M)
            {
                quarter = 0.750M;
            }

            return ((d - quarter), ((int)value + quarter));
        }

        /// <summary>
        /// Rounds up to the next quarter: 2.6 gives 2.75 and 2.0 stays 2. A fraction rounding to
        /// 1.000, such as 2.9996, gives 3.000. A negative value returns its integer part, so -2.6
        /// gives -2.
        /// </summary>
        public static decimal ToBigCorrectDecimalValue(decimal value)
        {
            decimal d = Math.Round((value - (int)value), 3);
            decimal quarter = 0.000M;
            if (d > 0.000M && d <= 0.250M)
            {
                quarter = 0.250M;
            }

            if (d > 0.250M && d <= 0.500M)
            {
                quarter = 0.500M;
            }
            else if (d > 0.500M && d <= 0.750M)
            {
                quarter = 0.750M;
            }
            else if (d > 0.750M && d <= 1.000M)
            {
                quarter = 1.000M;
            }

            return ((int)value + quarter);
        }

        /// <summary>
        /// Adds one to the integer part when the rounded fraction is above zero, so 2.3 gives 3;
        /// otherwise value comes back as is, so 2.0004 and -2.6 stay unchanged.
        /// </summary>
        public static decimal ToBigCorrectIntegerValue(decimal value)
        {
            if (Math.Round((value - (int)value), 3) > 0.000M)
            {
                return ((int)value + 1);
            }

            return value;
        }
    }
}
