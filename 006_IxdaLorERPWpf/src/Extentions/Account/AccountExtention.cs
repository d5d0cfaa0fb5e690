/*
 * Copies accounting account models into WPF grid row objects field for field, and the collection
 * methods apply that copy to each item.
 */
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Wpf.ViewModel.Account;

namespace IxdaLor.ERP.Wpf.Extentions.Account
{
    public static class AccountExtention
    {
        /// <summary>
        /// Calling this on a null model throws NullReferenceException at the first field read, so a
        /// null element in a collection fails the same way.
        /// </summary>
        public static AccountGridRow ToGrid(this Core.Models.AccountingModels.AccountModels.OutputModel model)
        {
            return new AccountGridRow
            {
                Id = model.Id,
                Number = model.Number,
                Name = model.Name,
                Debtor = model.Debtor,
                Creditor = model.Creditor,
                Type = model.Type,
            };
        }

        public static ICollection<AccountGridRow> ToGrids(this IEnumerable<Core.Models.AccountingModels.AccountModels.OutputModel> models)
        {
            // ToList runs the mapping at once, so later changes to the source sequence don't alter
            // the returned collection.
            return models.Select(m =>m.ToGrid()).ToList();
        }

        public static AccountCustomRow ToCustomGrid(this Core.Models.AccountingModels.AccountModels.CustomModel model)
        {
            return new AccountCustomRow
            {
                Id = model.Id,
                Name = model.Name,
                Type = model.Type,
                Number = model.Number,
                Balance = model.Balance,


            };
        }

        public static IEnumerable<AccountCustomRow> ToCustomGrids(this IEnumerable<Core.Models.AccountingModels.AccountModels.CustomModel> models)
        {
            // Unlike ToGrids, this stays lazy: each enumeration of the result re-runs ToCustomGrid
            // and builds new row objects.
            return models.Select(m =>m.ToCustomGrid());
        }
    }
}
