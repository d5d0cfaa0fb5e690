/*
 * Maps core bank output models into WPF bank grid rows, copying only Id and Name, singly or as a
 * lazily projected sequence.
 */
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Wpf.ViewModel.Bank;

namespace IxdaLor.ERP.Wpf.Extentions.Bank
{
    public static class BankExtentions
    {
        public static BankGridRow ToGridRow(this OutputModel model)
        {
            return new BankGridRow
            {
                Id = model.Id,
                Name = model.Name
            };
        }

        /// <summary>
        /// Lazy: each enumeration re-runs the mapping and builds new row objects.
        /// </summary>
        public static IEnumerable<BankGridRow> ToGridRows(this IEnumerable<OutputModel> items)
            => items.Select(C => ToGridRow(C));
    }
}
