/*
 * Matches InputModel's shape, with an expense key-value pair and its value.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseExpenses
{
    public class OutputModel
    {
        public KeyValuePair Expense { get; set; } = null!;
        public decimal Value { get; set; }        
    }
}
