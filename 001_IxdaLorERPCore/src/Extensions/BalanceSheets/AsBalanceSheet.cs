/*
 * Supplies filters that pick accounts-tree rows for a balance sheet by tree level and by the
 * leading digit of the account number.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using System;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Extensions.BalanceSheets
{
    public class AsBalanceSheet
    {

        public static Expression<Func<AccountsTree, bool>> ThirdLevelPredicate
        {
            get
            {
                // Only third-level accounts whose number begins with 1 or 2 pass, and StartsWith
                // checks only the first character, so "1", "105" and "2300" all match.
                return at => at.Level == AccountsTreeLevel.ThirdLevel && ( at.Number.StartsWith("1") || at.Number.StartsWith("2"));
            }
        }

        public static Expression<Func<AccountsTree, bool>> SecondLevelPredicate
        {
            get
            {
                // Unlike the third-level filter, numbers starting with 5 are kept at this level,
                // and at the first level too.
                return at => at.Level == AccountsTreeLevel.SecondLevel && (at.Number.StartsWith("1") || at.Number.StartsWith("2")||at.Number.StartsWith("5"));
            }
        }

        public static Expression<Func<AccountsTree, bool>> FirstLevelPredicate
        {
            get
            {
                return at => at.Level == AccountsTreeLevel.FirstLevel && (at.Number.StartsWith("1") || at.Number.StartsWith("2")|| at.Number.StartsWith("5"));

            }
        }

    }
}
