/*
 * One report line pairing a payment account name with a decimal value, an operation number and its
 * OperationType.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models
{
    public class SessionDetailBaseReportModel
    {
        public string PaymentAccountName { get; set; }

        public decimal Value { get; set; }

        public int OperationNumber { get; set; }

        public OperationType OperationType { get; set; }

    }
}
