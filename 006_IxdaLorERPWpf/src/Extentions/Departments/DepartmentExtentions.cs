/*
 * Turns department output models into shared KeyValuePair entries, with Id as Key and Name as
 * Value; the sequence version maps each item through the single-item method lazily.
 */
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.Departments
{
    public static class DepartmentExtentions
    {
        public static KeyValuePair KeyValuePair(this OutputModel model)
        {
            return new KeyValuePair
            {
                Key = model.Id,
                Value = model.Name,
            };
        }

        public static IEnumerable<KeyValuePair> ToKeyValuePair(this IEnumerable<OutputModel> items)
        => items.Select(i => i.KeyValuePair());
    }
}
