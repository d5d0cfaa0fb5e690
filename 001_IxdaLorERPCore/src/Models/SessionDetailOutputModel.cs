/*
 * Carries the same fields as the base report line, but adds the date and time as two separate
 * strings rather than a DateTime.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models
{
    public class SessionDetailOutputModel
    {
        public string PaymentAccountName { get; set; }

        public OperationType OperationType { get; set; }

        public decimal Value { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }

        public int OperationNumber { get; set; }
    }
}
