/*
 * Maps expense entities to output models and key/value pairs, and supplies filter expressions on
 * the deleted flag and the classification. Each mapping is an expression tree, so a LINQ query can
 * take it as is. The To* extension methods compile that same tree into a delegate and run it on
 * objects already in memory.
 */
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.Expenses
{
    public static class AsExpense
    {
        public static Expression<Func<Expense, OutputModel>> Model
        {
            get
            {
                // Name is read through the Account navigation, so in ToModel an expense whose
                // Account is null throws NullReferenceException.
                return (model => new OutputModel
                {
                    Id = model.Id,
                    Name = model.Account.Name,
                    Classification = model.Classification,
                });
            }
        }

        public static OutputModel ToModel(this Expense expense)
            => Model.Compile()(expense);

        public static ICollection<OutputModel> ToModels(this IEnumerable<Expense> expenses)
            => expenses.Select(c => c.ToModel()).ToList();

        public static Expression<Func<Expense, KeyValuePair>> KeyValuePair
        {
            get
            {
                return (g => new KeyValuePair
                {
                    Key = g.Id,
                    Value = g.Account.Name
                });
            }
        }


        public static KeyValuePair  ToKeyValuePair(this Expense expense)
            => KeyValuePair.Compile()(expense);

        public static ICollection<KeyValuePair> ToKeyValuePairs(this IEnumerable<Expense> expenses)
            => expenses.Select(b => b.ToKeyValuePair()).ToList();


        public static Expression<Func<Expense, bool>> IgnoreDeleted
            => c => !c.IsDeleted;

        public static Expression<Func<Expense, bool>> OnlyDeleted
           => c => c.IsDeleted;

        /// <summary>
        /// Matches only expenses that are not deleted and whose classification is ShippingExpenses;
        /// any other classification is excluded.
        /// </summary>
        public static Expression<Func<Expense, bool>> GetPurchaseExpense
          => c => !c.IsDeleted && c.Classification == Models.Enums.ExpenseClassifications.Classification.ShippingExpenses;
    }
}
