/*
 * Preload data holding an int and the inventories as KeyValuePair values in a public field.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryMovements
{
    public class PreloadModel
    {
        public int Namber { get; set; }
        public ICollection<KeyValuePair> Inventorys = new List<KeyValuePair>();
    }
}
