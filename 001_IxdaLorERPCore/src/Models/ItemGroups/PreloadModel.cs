/*
 * Holds a list of item group output models that starts empty.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemGroups;
public class PreloadModel
{
    public ICollection<OutputModel> ItemGroups { get; set; } = new List<OutputModel>();
}
