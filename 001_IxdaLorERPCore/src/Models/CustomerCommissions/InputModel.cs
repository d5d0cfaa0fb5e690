namespace IxdaLor.ERP.Core.Models.CustomerCommissions
{
    /// <summary>
    /// Pays out the selected commissions, keyed by commission Id, into PaymentAccountId.
    /// </summary>
    public class InputModel
    {
        /// <summary>
        /// رقم الحساب الذي سيُرحَّل إليه مبلغ العمولة.
        /// </summary>
        public Guid PaymentAccountId { get; set; }

        /// <summary>
        /// ملاحظة اختيارية على عملية دفع العمولة.
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// قاموس العمولات (المعرف ← القيمة).
        /// </summary>
        public IDictionary<Guid, int> Commissions { get; set; } = new Dictionary<Guid, int>();

        /// <summary>
        /// معرف المستخدم المنفذ.
        /// </summary>
        public Guid UserId { get; set; }
    }
}
