/*
 * Extends the currency input with a Guid Id and an IsEditable flag.
 */
namespace IxdaLor.ERP.Core.Models.Currencies
{
    public class OutputModel:InputModel
    {
        public Guid Id { get; set; }
        public bool IsEditable { get; set; }
    }
}
