/*
 * Exposes payment methods, payment types and banks as public fields, not properties, each starting
 * empty.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PaymentMethods
{
    public class PreloadModel
    {
        public ICollection<OutputModel> PaymentMethods = [];
        public List<KeyValuePair> PaymentType = [];
        public ICollection<KeyValuePair> Banks = [];
    }
}
