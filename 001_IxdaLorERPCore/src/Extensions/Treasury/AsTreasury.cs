/*
 * Maps treasuries to output models whose name and account id come from the linked account, and
 * provides complementary filters on the IsDelete flag.
 */
using IxdaLor.ERP.Core.Entities.Treasuries;
using IxdaLor.ERP.Core.Models.Treasury;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Treasury;

public static class AsTreasury
{
    #region To Model
    /// <summary>
    /// The type is fully qualified because, inside the namespace ending in Treasury, the bare name
    /// Treasury resolves to that namespace.
    /// </summary>
    public static Expression<Func<Entities.Treasuries.Treasury, OutputModel>> Model
        => m => new()
        {
            Id = m.Id,
            Name = m.Account.Name,
            IsAvailable = m.IsAvailable,
            AccountId = m.Account.Id
        };
    public static OutputModel ToModel(this Entities.Treasuries.Treasury domain)
        => Model.Compile()(domain);
    public static ICollection<OutputModel> ToModels(this ICollection<Entities.Treasuries.Treasury> domains)
        => domains.Select(d => d.ToModel()).ToList();


    #endregion

    #region  where deleted
    public static Expression<Func<Entities.Treasuries.Treasury, bool>> IgnoreDeleted => c => !c.IsDelete;
    public static Expression<Func<Entities.Treasuries.Treasury, bool>> OnlyDeleted => c => c.IsDelete;
    #endregion
}
