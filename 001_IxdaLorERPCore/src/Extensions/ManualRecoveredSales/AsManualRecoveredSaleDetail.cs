/*
 * Projects a manual recovered sale detail line into a display model as an expression tree,
 * flattening its item measure unit to the item and unit names and copying price, quantity and
 * stored total.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManualRecoveredSales
{
	//محول من كايان لناشة العرض
	public static class AsManualRecoveredSaleDetail
	{
		public static Expression<Func<ManualRecoveredSaleDetail, DetailOutputModel>> Model
		{
			get
			{
				return detail => new DetailOutputModel
				{
					Id = detail.Id,
					Item = detail.ItemMeasureUnit.Item.Name,
					MeasureUnit = detail.ItemMeasureUnit.MeasureUnit.Name,
					Price = detail.Price,
					Quantity = detail.Quantity,
					TotalPrice = detail.TotalPrice,
				};
			}
		}
	}
}
