/*
 * Extends the market InputModel with an id, city and area ids, and a city list that defaults to an
 * empty set.
 */
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Markets
{
    public class ExtendOutputModel : InputModel
    {
        public Guid Id { get; set; }
        public Guid CityId { get; set; }
        public Guid AreaId { get; set; }
        public IEnumerable<KeyValuePair> Cities { get; set; } = new HashSet<KeyValuePair>();
    }
}
