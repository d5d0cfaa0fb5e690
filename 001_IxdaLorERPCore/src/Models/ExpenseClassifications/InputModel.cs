/*
 * Expense classification input: a Classification enum value and a name.
 */
using IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

namespace IxdaLor.ERP.Core.Models.ExpenseClassifications
{
    public class InputModel
    {
        public Classification Classification { get; set; }
        public string Name { get; set; }
    }
}
