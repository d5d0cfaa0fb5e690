/*
 * One history row: operation type, number, date and a total. OperationType is the BonodAccount
 * enum, so ToFamily and the marker extensions apply to it.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories
{
    public class OutputModel
    {
        public OperationType OperationType { get; set; }
        public int OperationNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal TotalInventoryDetailAccounting  { get; set; }
        #region Constructor
        public OutputModel()
        {
                
        }
        #endregion
    }
}
