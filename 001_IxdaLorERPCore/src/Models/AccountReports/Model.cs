/*
 * Holds two decimal values, FirstValue and SecondValue, and has no logic of its own.
 */
namespace IxdaLor.ERP.Core.Models.AccountReports
{
    public class Model
    {
        public decimal FirstValue { get; set; }
        public decimal SecondValue { get; set; }
    }
}
