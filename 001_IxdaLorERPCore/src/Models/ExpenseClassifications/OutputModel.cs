/*
 * Adds a Guid Id to the expense classification input fields.
 */
namespace IxdaLor.ERP.Core.Models.ExpenseClassifications
{
    public class OutputModel:InputModel
    {
        public Guid Id { get; set; }

    }
}
