/*
 * Carries the accounts-tree key/value pairs, starting as an empty list.
 */
using IxdaLor.ERP.Core.Shared;
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountModels
{
    public class PreloadModel
    {
        public List<KeyValuePair> AccountsTrees { get; set; } = new List<KeyValuePair>();
    }
}
