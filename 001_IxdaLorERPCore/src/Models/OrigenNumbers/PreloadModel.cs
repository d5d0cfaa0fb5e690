/*
 * Lists origen numbers as key-value pairs, starting empty.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.OrigenNumbers
{
    public class PreloadModel
    {
        public ICollection<KeyValuePair> OrigenNumbers { get; set; } = [];
    }   
}
