/*
 * Expense output: Id, name and classification, declared directly rather than inherited from the
 * input model.
 */
using IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

namespace IxdaLor.ERP.Core.Models.Expenses
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Classification Classification { get; set; }
    }
}
