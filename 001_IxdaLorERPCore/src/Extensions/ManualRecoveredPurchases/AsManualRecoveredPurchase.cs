/*
 * Projects a manual recovered purchase entity into the list OutputModel as an expression tree, so
 * it can be given to an IQueryable Select or compiled; the target account, user and payment
 * account become names and the date becomes a short date string.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManualRecoveredPurchases
{
	//محول للحوار لشاشة
	public static class AsManualRecoveredPurchase
	{
		public static Expression<Func<ManualRecoveredPurchase, OutputModel>> Model
		{
			get
			{
				// PaymentAccount is optional and falls back to a fixed placeholder text when null,
				// while TargetAccount and User are read with no null check.
				return manualRecoveredPurchase => new OutputModel
				{
					Id = manualRecoveredPurchase.Id,
					Number = manualRecoveredPurchase.Number,
					TargetAccountName = manualRecoveredPurchase.TargetAccount.Name,
					Total = manualRecoveredPurchase.Total,
					PaidValue = manualRecoveredPurchase.PaidValue,
					Date = manualRecoveredPurchase.Date.ToShortDateString(),
					UserName = manualRecoveredPurchase.User.Name,
					PaymentAccountName = manualRecoveredPurchase.PaymentAccount == null ? "لايوجد" : manualRecoveredPurchase.PaymentAccount.Name
				};
			}
		}
	}
}
