/*
 * Adds an Id to the name and implements IOrigenNumber.
 */
namespace IxdaLor.ERP.Core.Models.OrigenNumbers
{
    public class OutputModel : IOrigenNumber
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
    }
}
