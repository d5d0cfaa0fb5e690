/*
 * Filter for currencies; Name is nullable, so a filter may leave it unset.
 */
namespace IxdaLor.ERP.Core.Models.Currencies
{
    public class FilterModel
    {
        public string? Name { get; set; }
    }
}
