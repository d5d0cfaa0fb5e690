/*
 * Projects a recovered sale detail entity into its output model, flattening the item and measure
 * unit reached through ItemMeasureUnit into plain name fields.
 */
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;
using System;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.RecoveredSaleDetails;

public static class AsRecoveredSaleDetail
{
    #region  Model
    /// <summary>
    /// Built as an expression tree so an IQueryable Select can translate it; each access of the
    /// getter builds a new expression.
    /// </summary>
    public static Expression<Func<RecoveredSaleDetail, OutputModel>> Model
    {
        get
        {
            return (recoveredDetail) => new OutputModel
            {
                Id = recoveredDetail.Id,
                Item = recoveredDetail.ItemMeasureUnit.Item.Name,
                MeasureUnit = recoveredDetail.ItemMeasureUnit.MeasureUnit.Name,
                Price = recoveredDetail.Price,
                Quantity = recoveredDetail.Quantity,
                TotalPrice = recoveredDetail.TotalPrice
            };
        }
    }
    #endregion
}
