/*
 * Turns locker output models into key-value pairs, with the id as Key and the name as Value. These
 * are the pair shapes other screens use for selection lists.
 */
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Wpf.Extentions.Lockers;

public static class LockerExtentions
{
    public static KeyValuePair KeyValuePair(this OutputModel model)
    {
        return new()
        {
            Key = model.Id,
            Value = model.Name,
        };
    }

    public static IEnumerable<KeyValuePair> ToKeyValuePair(this IEnumerable<OutputModel> items)
    {
        return items.Select(i => i.KeyValuePair());
    }
}
