/*
 * Adds a Guid id plus country, city, location and street as KeyValuePairs to the inherited input
 * fields, which still include StreetId.
 */
using IxdaLor.ERP.Core.Models.Enums.Supplier;
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Core.Models.Supplier
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }

        public KeyValuePair Country { get; set; }

        public KeyValuePair City { get; set; }

        public KeyValuePair Location { get; set; }

        public KeyValuePair Street { get; set; }
    }
}
