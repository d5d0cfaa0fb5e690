/*
 * Supplies the last process number along with inventory and item key-value lists, each list
 * starting empty.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ManufacturingProcesses
{
    public class PreloadModel
    {
        public int LastProcessNumber { get; set; }

        public List<KeyValuePair> Inventories { get; set; } = [];

        public List<KeyValuePair> Items { get; set; } = [];
    }
}
