/*
 * Converts OrigenNumbers output models into key/value pairs, one at a time or over a sequence,
 * with the Id as the key and the Name as the value.
 */
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.OrigenNumbers
{
    public static class OrigenNumberExtentions
    {
        public static KeyValuePair KeyValuePair(this OutputModel model)
        {
            return new()
            {
                Key = model.Id,
                Value = model.Name  
            };
        }

        public static IEnumerable<KeyValuePair> ToKeyValuePair(this IEnumerable<OutputModel> items)
        {
            // The projection is deferred, so Select runs KeyValuePair only when the result is
            // enumerated.
            return items.Select(i => i.KeyValuePair());
        }
    }
}
