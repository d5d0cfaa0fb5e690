/*
 * Adds a Guid Id to every field inherited from InputModel.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountItemModels
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }
    }
}
