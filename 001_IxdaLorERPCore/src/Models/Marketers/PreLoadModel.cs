/*
 * Holds a number and a city list that starts as an empty HashSet.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Marketers
{
    public class PreLoadModel
    {        
        public int Number { get; set; }
        public IEnumerable<KeyValuePair> Cities { get; set; } = new HashSet<KeyValuePair>();
    }
}
