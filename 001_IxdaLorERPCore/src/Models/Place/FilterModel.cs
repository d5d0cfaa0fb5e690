/*
 * Carries an optional name to filter places by.
 */
namespace IxdaLor.ERP.Core.Models.Place
{
    public class FilterModel
    {
        public string? Name { get; set; }
    }
}
