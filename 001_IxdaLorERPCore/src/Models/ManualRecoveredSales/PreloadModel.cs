/*
 * Bundles the highest number with payment account and inventory key-value lists.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    public class PreloadModel
    {
        public int MaxNumber { get; set; }
        /// <summary>
        /// Both lists stay null until assigned, because null! only silences the compiler.
        /// </summary>
        public IEnumerable<KeyValuePair> PaymentAccounts { get; set; } = null!;
        public ICollection<KeyValuePair> Inventories { get; set; } = null!;
    }
}
