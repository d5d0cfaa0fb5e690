/*
 * Projects fast-menu output models into FastMenuGridRow rows by copying Id and Name. ToGrid
 * applies Grid to each item lazily, so the mapping runs again whenever the result is enumerated.
 */
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Wpf.ViewModel.FastMenus;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.FastMenus
{
    public static class FastMenuExtentions
    {
        public static FastMenuGridRow Grid(this OutputModel model)
        {
            return new FastMenuGridRow
            {
                Id = model.Id,
                Name = model.Name,
            };
        }
        public static IEnumerable<FastMenuGridRow> ToGrid(this IEnumerable<OutputModel> items)
        => items.Select(i => i.Grid());
    }
}
