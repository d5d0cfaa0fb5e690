/*
 * Minimal shape of an account tree node: its name and its parent's id.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels
{
    public interface IAccountTreeModel
    {
        string Name { get; set; }

        Guid ParentId { get; set; }
    }
}
