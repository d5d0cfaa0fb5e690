/*
 * Maps purchase expense entities to OutputModel by one expression tree, compiled by ToModel for
 * single loaded entities and applied by ToModels to whole sequences.
 */
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.PurchaseExpenses
{
	public static class AsPurchaseExpense
	{
		public static Expression<Func<PurchaseExpense, OutputModel>> Model
		{
			get
			{
				// The expense is carried only as its Id; no name is filled in.
				return u => new OutputModel
				{
					Expense = new KeyValuePair { Key = u.Expense.Id },
					Value = u.Value
				};
			}
		}
		public static OutputModel ToModel(this PurchaseExpense purchaseExpense) => Model.Compile()(purchaseExpense);
		/// <summary>
		/// Calls ToModel per item and returns a List built at once.
		/// </summary>
		public static ICollection<OutputModel> ToModels(this IEnumerable<PurchaseExpense> purchaseExpenses) => purchaseExpenses.Select(i => ToModel(i)).ToList();
	}
}
