/*
 * Maps manufacturing expense entities to OutputModel through one expression tree, which serves
 * both query projection and, once compiled, loaded entities one at a time or as a list.
 */
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Models.ManufacturingExpenses;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManufacturingExpenses
{
	public static class AsManufacturingExpense
	{
		public static Expression<Func<ManufacturingExpense, OutputModel>> Model
		{
			get
			{
				// Expense carries only its Id, with no name; PaymentAccount is read without a null
				// check, whereas a null TargetAccount yields a null TargetAccount pair.
				return u => new OutputModel
				{
					Expense = new KeyValuePair { Key = u.Expense.Id },
					Value = u.Value,
					PaymentType = u.PaymentType,
					PaymentMethod = new KeyValuePair
					{
						Key = u.PaymentAccount.Id,
						Value = u.PaymentAccount.Name
					},
					PaidValue = u.PaidValue
               ,
					TargetAccount = u.TargetAccount != null ? new KeyValuePair
					{
						Key = u.TargetAccount.Id,
						Value = u.TargetAccount.Name
					} : null
				};
			}
		}
		/// <summary>
		/// Compiles Model and invokes it on a single in-memory entity, so in-memory results match
		/// the query projection.
		/// </summary>
		public static OutputModel ToModel(this ManufacturingExpense manufacturingExpense) => Model.Compile()(manufacturingExpense);
		/// <summary>
		/// Materializes into a List immediately rather than returning a deferred sequence.
		/// </summary>
		public static ICollection<OutputModel> ToModels(this IEnumerable<ManufacturingExpense> manufacturingExpenses) => manufacturingExpenses.Select(i => ToModel(i)).ToList();
	}
}
