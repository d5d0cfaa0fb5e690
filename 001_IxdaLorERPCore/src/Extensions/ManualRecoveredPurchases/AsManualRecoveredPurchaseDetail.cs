/*
 * Holds two expression-tree projections of a manual recovered purchase detail line, one for
 * display and one for editing; both reduce the linked item measure unit to the item name and
 * measure unit name.
 */
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManualRecoveredPurchases
{
	//محول من كايان لناشة العرض
	public static class AsManualRecoveredPurchaseDetail
	{
		public static Expression<Func<ManualRecoveredPurchaseDetail, DetailOutputModel>> Model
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
		/// <summary>
		/// Unlike Model, this keeps ItemMeasureUnitId next to the names so an edited line can point
		/// back to its unit; TotalPrice is copied as stored and is not recomputed from Price and
		/// Quantity.
		/// </summary>
		public static Expression<Func<ManualRecoveredPurchaseDetail, DetailEditModel>> EditModel
		{
			get
			{
				return detail => new DetailEditModel
				{
					Id = detail.Id,
					ItemMeasureUnitId = detail.ItemMeasureUnitId,
					ItemName = detail.ItemMeasureUnit.Item.Name,
					MeasureUnitName = detail.ItemMeasureUnit.MeasureUnit.Name,
					Quantity = detail.Quantity,
					Price = detail.Price,
					TotalPrice = detail.TotalPrice,				
				};
			}
		}
	}
}
