/*
 * Projects recovered purchase detail lines into output models that name the item and its measure
 * unit, both reached through ItemMeasureUnit, and that carry a line total computed from price and
 * quantity.
 */
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.RecoveredPurchaseDetails
{
    public static class AsRecoveredPurchaseDetail
    {
        public static Expression<Func<RecoveredPurchaseDetail, OutputModel>> OutputModel
        {
            get
            {
                // TotalPrice is computed, not copied: Price 2.5 and Quantity 4 give 10.
                return u => new OutputModel()
                {
                    ItemName = u.ItemMeasureUnit.Item.Name,
                    MeasureUnitName = u.ItemMeasureUnit.MeasureUnit.Name,
                    Price = u.Price,
                    Quantity = u.Quantity,
                    TotalPrice = u.Price * u.Quantity
                };
            }
        }

        public static OutputModel ToOutputModel(this RecoveredPurchaseDetail recoveredPurchaseDetail)
            => OutputModel.Compile().Invoke(recoveredPurchaseDetail);

        /// <summary>
        /// Returns a materialized List typed as IEnumerable; a null sequence throws
        /// ArgumentNullException from Select, and an empty one gives an empty list.
        /// </summary>
        public static IEnumerable<OutputModel> ToOutputModel(this IEnumerable<RecoveredPurchaseDetail> recoveredPurchaseDetails)
            => recoveredPurchaseDetails.Select(i => i.ToOutputModel()).ToList();
    }
}
