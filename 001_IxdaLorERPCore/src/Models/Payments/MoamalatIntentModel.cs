/*
 * Holds the values for starting a payment: merchant and terminal ids, amount, reference,
 * date-time, secure hash and script URL, all strings defaulting to empty.
 */
namespace IxdaLor.ERP.Core.Models.Payments
{
    public class MoamalatIntentModel
    {
        public string MerchantId { get; set; } = string.Empty;
        public string TerminalId { get; set; } = string.Empty;
        public string AmountTrxn { get; set; } = string.Empty;
        public string MerchantReference { get; set; } = string.Empty;
        public string TrxDateTime { get; set; } = string.Empty;
        public string SecureHash { get; set; } = string.Empty;
        public string ScriptUrl { get; set; } = string.Empty;
    }
}
