/*
 * Holds a single Name string as its input field.
 */
namespace IxdaLor.ERP.Core.Models.Treasury
{
    public class InputModel
    {
        public string Name { get; set; }
    }
}
