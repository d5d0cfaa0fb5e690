/*
 * Expense input: a name and the Classification it belongs to.
 */
using IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

namespace IxdaLor.ERP.Core.Models.Expenses
{
    public class InputModel
    {
        public string Name { get; set; }
        public Classification Classification { get; set; }
    }
}
