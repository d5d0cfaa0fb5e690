/*
 * Lists users only as KeyValuePairs, in a field that starts empty.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.User
{
    public class PreloadModelV2
    {
        public IEnumerable<KeyValuePair> Users = new List<KeyValuePair>();
    }
}
