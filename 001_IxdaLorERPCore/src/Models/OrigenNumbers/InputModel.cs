/*
 * Carries a required name and implements IOrigenNumber.
 */
namespace IxdaLor.ERP.Core.Models.OrigenNumbers
{
    public class InputModel : IOrigenNumber
    {
        public string Name { get; set; } = null!;
    }
}
