/*
 * Customer output: every field of the customer input model, including PriceLevel defaulting to 1,
 * plus a Guid Id.
 */
namespace IxdaLor.ERP.Core.Models.Customer
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }
    }
}
