/*
 * Converts accounts-tree nodes to output models. The single-node path compiles an expression that
 * maps the node and, through ToModel, its whole parent chain, setting IsEditable from CanDelete.
 * The collection overload builds models directly and sets ParentId, but leaves IsEditable unset.
 * Both paths leave Childrens empty.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using OutputModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels.OutputModel;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.AccountAndBonod.AccountsTrees;

public static class AsAccountsTree
{
    public static Expression<Func<AccountsTree, OutputModel>> Model
    {
        get
        {
            return a => new OutputModel
            {
                Id = a.Id,
                Name = a.Name,
                Number = a.Number,
                Nature = a.Nature,
                Level = a.Level,
                IsEditable = a.CanDelete,
                ParentAccount = a.Parent == null ? null : ToModel(a.Parent),
                Childrens = new List<OutputModel>()
            };
        }
    }

    public static OutputModel ToModel(this AccountsTree accountsTree)
        => Model.Compile().Invoke(accountsTree);



    public static ICollection<OutputModel> ToModel(this ICollection<AccountsTree> accountsTrees)
    {
        List<OutputModel> result = new();
        foreach (var b in accountsTrees)
        {

            result.Add(new OutputModel
            {
                Id = b.Id,
                Name = b.Name,
                Number = b.Number,
                Nature = b.Nature,
                Level = b.Level,
                ParentId = b.ParentId,
                ParentAccount = b.Parent == null ? null : ToModel(b.Parent),
                Childrens = []
            });
        }
        return result;
    }



    public static List<OutputModel> result = [];

}
