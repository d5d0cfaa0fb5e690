/*
 * Holds predicates that select accounts-tree nodes by level.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.TrialBalances;

public class AsTrailBalance
{
    public static Expression<Func<AccountsTree, bool>> ThirdLevelPredicate =>
              at => at.Level == AccountsTreeLevel.ThirdLevel;
    /// <summary>
    /// Second-level nodes are kept unless their Number is exactly the string "502" or "203". The
    /// comparison is textual, so a number such as "0502" still passes.
    /// </summary>
    public static Expression<Func<AccountsTree, bool>> SecondLevelPredicate =>
      at => at.Level == AccountsTreeLevel.SecondLevel &&
      at.Number != "502"
      && at.Number != "203";
    public static Expression<Func<AccountsTree, bool>> FirstLevelPredicate =>
          at => at.Level == AccountsTreeLevel.FirstLevel;



}
