/*
 * Converts an Item to an ExtendOutputModel by running the ModelExtend mapping defined elsewhere in
 * AsItem.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions
{
    public static partial class AsItem
    {
        /// <summary>
        /// ModelExtend is compiled again on every call, then invoked on item.
        /// </summary>
        public static ExtendOutputModel ToModelExtend(this Item item) => ModelExtend.Compile().Invoke(item);
    }
}
