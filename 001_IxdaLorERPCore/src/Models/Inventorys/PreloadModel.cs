/*
 * Preload data: inventories as output models and departments as KeyValuePair values, both public
 * fields that start empty.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Inventorys;
public class PreloadModel
{
    public IEnumerable<OutputModel> Inventory = new List<OutputModel>();
    public List<KeyValuePair> Departments = new List<KeyValuePair>();
}
