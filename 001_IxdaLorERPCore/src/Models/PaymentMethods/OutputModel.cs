/*
 * Adds an Id and a bank key-value pair to InputModel.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PaymentMethods
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }
        public KeyValuePair Bank { get; set; } = null!;
    }
}
