/*
 * Projects claims-menu output models into grid rows, copying id, date, hour range, number and
 * value one to one.
 */
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.Extentions.ClaimsMenus
{
    public static class ClaimsMenuExtention
    {
        public static ClaimsMenusGridRow Grid(this OutputModel model)
        {
            return new()
            {
                Id = model.Id,
                Date = model.Date,
                FromHour = model.FromHour,
                Number = model.Number,
                ToHour = model.ToHour,
                Value = model.Value
            };
        }

        /// <summary>
        /// The Select is deferred, so rows are rebuilt on each enumeration.
        /// </summary>
        public static IEnumerable<ClaimsMenusGridRow> ToGrid(this IEnumerable<OutputModel> items)
            => items.Select(i => Grid(i));
    }
}
