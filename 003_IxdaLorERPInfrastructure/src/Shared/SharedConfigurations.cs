/*
 * Holds shared SQL column type names and length constants. Both decimal types hold 18 digits in
 * total, with 3 or 9 of them after the point.
 */
namespace IxdaLor.ERP.Infrastructure.Shared
{
    public class SharedConfigurations
    {
        public const string DecimalField = "decimal(18, 3)";
        public const string Decimal9DigitField = "decimal(18, 9)";
        public const string DateField = "Date";
        public const string DateTimeField = "datetime";
        public const string NvarcharField = "nvarchar";
        public const string MaxNvarcharField = "nvarchar(max)";
        /// <summary>
        /// Lengths range from 50 to 4000, and 4000 is the largest fixed nvarchar length SQL Server
        /// allows.
        /// </summary>
        public const int Fifty = 50;
        public const int OneHundred = 100;
        public const int SmallField = 255;
        public const int FiveHundred = 500;
        public const int MidField = 1000;
        public const int BigField = 4000;
    }
}
