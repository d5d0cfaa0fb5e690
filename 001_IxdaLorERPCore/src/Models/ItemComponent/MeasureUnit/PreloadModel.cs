/*
 * Supplies the measure unit pairs for a picker, starting as an empty list.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

public class PreloadModel
{
    public ICollection<KeyValuePair> MeasureUnits { get; set; } = new List<KeyValuePair>();

}
