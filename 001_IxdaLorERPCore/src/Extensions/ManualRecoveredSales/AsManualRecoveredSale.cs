/*
 * Projects a manual recovered sale entity into the list OutputModel as an expression tree,
 * reducing the linked accounts and user to their names and the date to a short date string.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManualRecoveredSales
{
	//محول للحوار لشاشة
	public static class AsManualRecoveredSale
	{
		public static Expression<Func<ManualRecoveredSale, OutputModel>> Model
		{
			get
			{
				// When PaymentAccount is null the model gets a fixed placeholder text instead of a
				// name; TargetAccount and User are read without a null check.
				return manualRecoveredSale => new OutputModel
				{
					Id = manualRecoveredSale.Id,
					Number = manualRecoveredSale.Number,
					TargetAccountName = manualRecoveredSale.TargetAccount.Name,
					Total = manualRecoveredSale.Total,
					PaidValue = manualRecoveredSale.PaidValue,
					Date = manualRecoveredSale.Date.ToShortDateString(),
					UserName = manualRecoveredSale.User.Name,
					PaymentAccountName = manualRecoveredSale.PaymentAccount == null ? "لايوجد" : manualRecoveredSale.PaymentAccount.Name
				};
			}
		}
	}
}
