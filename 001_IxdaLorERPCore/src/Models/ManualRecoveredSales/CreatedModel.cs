/*
 * Pairs a Guid identifier with an integer number.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    public class CreatedModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
    }
}
