using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.CustomerCommissions
{
    /// <summary>
    /// Preload model for the customer commissions page. Contains the
    /// available payment accounts alongside the commission records.
    /// </summary>
    public class PreLoadModel
    {
        /// <summary>
        /// Commission records.
        /// </summary>
        public IEnumerable<OutputModel> Commissions { get; set; } = new HashSet<OutputModel>();

        /// <summary>
        /// Key-value accounts that can be used to deposit commissions.
        /// </summary>
        public IEnumerable<KeyValuePair> PaymentAccounts { get; set; } = new HashSet<KeyValuePair>();
    }
}
