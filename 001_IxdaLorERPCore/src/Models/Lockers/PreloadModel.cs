/*
 * Supplies locker pairs, starting as an empty list.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Lockers;

public class PreloadModel
{
    public ICollection<KeyValuePair> Lockers { get; set; } = new List<KeyValuePair>();

}
