/*
 * Preload data with the highest number, a count, a Suppliers list declared as a field, and a
 * Countries list; both lists start empty.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Supplier
{
    public class PreloadModel
    {
        public int MaxNumber { get; set; }

        public int Count { get; set; }

        public ICollection<OutputModel> Suppliers = new List<OutputModel>();

        public ICollection<KeyValuePair> Countries { get; set; } = new List<KeyValuePair>();
    }
}
