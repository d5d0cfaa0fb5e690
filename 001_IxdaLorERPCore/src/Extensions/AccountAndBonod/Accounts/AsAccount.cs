/*
 * Projections for Account entities. Expression trees map an account to an id/name pair or to a
 * balance model, and extension methods compile those expressions and apply them to objects in
 * memory. The balance is the sum of Debtor minus Creditor over the account's details.
 * GetPurchaseAccount is a filter expression that selects active accounts of four account types.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.AccountAndBonod.Accounts;

public static class AsAccount
{
    public static Expression<Func<Account, KeyValuePair>> KeyValuePair
    {
        get
        {
            return g => new KeyValuePair
            {
                Key = g.Id,
                Value = g.Name
            };
        }
    }

    public static KeyValuePair ToKeyValuePair(this Account account)
        => KeyValuePair.Compile().Invoke(account);

    public static ICollection<KeyValuePair> ToKeyValuePairs(this IEnumerable<Account> account)
        => [.. account.Select(b => b.ToKeyValuePair())];

    public static Expression<Func<Account, AccontBalanceModel>> BalanceModel
    {
        get
        {
            return g => new AccontBalanceModel
            {
                Account = g.ToKeyValuePair(),
                Balance = g.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor)
            };
        }
    }

    public static AccontBalanceModel ToBalanceModel(this Account account)
        => BalanceModel.Compile().Invoke(account);

    public static ICollection<AccontBalanceModel> ToBalanceModels(this IEnumerable<Account> account)
      => [.. account.Select(b => b.ToBalanceModel())];


    public static Expression<Func<Account, bool>> GetPurchaseAccount
    {
        get
        {
            // The parentheses make IsActive apply to all four types, not only to the last one.
            return account => (account.Type == Models.Enums.BonodAccount.AccountType.Customer
                    || account.Type == Models.Enums.BonodAccount.AccountType.Marketer
                    || account.Type == Models.Enums.BonodAccount.AccountType.Market
                    || account.Type == Models.Enums.BonodAccount.AccountType.SupplierCompany) &&
                    account.IsActive;
        }
    }

}
