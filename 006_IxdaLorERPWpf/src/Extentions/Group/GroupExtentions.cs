/*
 * Builds combo-box entries from group output models by copying Id to Key and Name to Value.
 * ToComboBox maps each item through ToComboRow lazily and re-runs on every enumeration.
 */
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Wpf.ViewModel.Group;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.Group
{
    public static class GroupExtentions
    {
        public static KeyValuePair ToComboRow(this OutputModel model)
        {
            return new KeyValuePair { Key = model.Id, Value = model.Name };
        }
        public static IEnumerable<KeyValuePair> ToComboBox(this IEnumerable<OutputModel> items)
        => items.Select(i => i.ToComboRow());
    }
}
