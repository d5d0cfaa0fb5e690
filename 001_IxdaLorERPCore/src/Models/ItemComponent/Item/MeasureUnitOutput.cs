/*
 * Lists measure unit pairs in a public field that starts empty.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class MeasureUnitOutput
{
    public List<KeyValuePair> MeasureUnits = new List<KeyValuePair>();
}
