/*
 * Assigns a list of item pairs to the item group with the given id.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemGroups;

public class ItemGroupInputModel
{
    public Guid ItemGroupId { get; set; }

    public List<KeyValuePair> Items { get; set; } = new List<KeyValuePair>();
}
