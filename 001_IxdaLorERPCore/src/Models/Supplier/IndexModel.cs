/*
 * A set of suppliers with a total count and the highest number; Suppliers starts as an empty list.
 */
using IxdaLor.ERP.Core.Models.Pagination;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Supplier
{
    public class IndexModel
    {
        public int Count { get; set; }

        public int MaxNumber { get; set; }

        public ICollection<OutputModel> Suppliers { get; set; } = new List<OutputModel>();
    }
}
