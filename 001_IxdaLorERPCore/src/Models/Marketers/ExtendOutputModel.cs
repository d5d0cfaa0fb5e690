/*
 * Extends the marketer InputModel with an id, city and area ids, the marketing area as a key-value
 * pair, and a city list.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Marketers
{
    public class ExtendOutputModel : InputModel
    {
        public Guid Id { get; set; }
        public Guid CityId { get; set; }
        public Guid AreaId { get; set; }
        public KeyValuePair MarketingArea { get; set; } = null!;
        /// <summary>
        /// Cities defaults to an empty HashSet exposed as an IEnumerable.
        /// </summary>
        public IEnumerable<KeyValuePair> Cities { get; set; } = new HashSet<KeyValuePair>();
    }
}
