/*
 * Carries an optional account identifier held as a string.
 */
namespace IxdaLor.ERP.Core.Models.PaymentMethods
{
    public class FilterModel
    {
        public string? AcountId { get; set; }    
    }
}
