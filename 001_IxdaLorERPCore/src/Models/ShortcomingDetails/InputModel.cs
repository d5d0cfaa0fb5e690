/*
 * Carries one item name string, its only input field.
 */
namespace IxdaLor.ERP.Core.Models.ShortcomingDetails
{
    public class InputModel
    {
        public string ItemName { get; set; }
    }
}
