/*
 * Pairs an expense key-value pair with its decimal value.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseExpenses
{
    public class InputModel
    {
        public KeyValuePair Expense { get; set; } = null!;
        public decimal Value { get; set; }        
    }
}
