/*
 * Converts inventory detail accounting history output models into OutputModelGridRow rows for
 * display. It copies the date, operation number and operation type, and passes the total through
 * the core TrimDecimal extension. ToGrid applies this to each element lazily.
 */
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Wpf.ViewModel.InventoryDetailAccountingHistories;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.InventoryDetailAccountingHistories
{
    public static class InventoryDetailAccountingHistoriesExtensions
    {
        public static OutputModelGridRow Grid(this OutputModel model)
        {
            return new OutputModelGridRow
            {
                Date = model.Date, 
                OperationNumber = model.OperationNumber, 
                OperationType = model.OperationType, 
                TotalInventoryDetailAccounting = model.TotalInventoryDetailAccounting.TrimDecimal(), 
            };
        }
        /// <summary>
        /// No row is built until the result is enumerated.
        /// </summary>
        public static IEnumerable<OutputModelGridRow> ToGrid(this IEnumerable<OutputModel> purchaseInvoice)
        => purchaseInvoice.Select(i => i.Grid());
    }
}
