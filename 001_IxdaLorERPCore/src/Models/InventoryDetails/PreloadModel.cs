/*
 * Preload whose Inventorys is a public field initialized to an empty list.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class PreloadModel
    {
        public ICollection<KeyValuePair> Inventorys = new List<KeyValuePair>();
    }
}
