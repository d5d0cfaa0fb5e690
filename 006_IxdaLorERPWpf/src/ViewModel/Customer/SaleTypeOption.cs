/*
 * Supplies the fixed payment-type choices for a picker. Each choice pairs a translated title with
 * a PaymentType, and a null value stands for the system default.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.ViewModel.Customer
{
    public class SaleTypeOption
    {
        public string Title { get; set; }
        public PaymentType? Value { get; set; }

        public static IReadOnlyList<SaleTypeOption> All { get; } =
        [
            new SaleTypeOption
            {
                // Titles are read once, when the static list is first built, so they keep the
                // language active at that moment.
                Title = TranslationSource.Instance["SaleTypeSystemDefaultOption"],
                Value = null
            },
            new SaleTypeOption
            {
                Title = TranslationSource.Instance["SaleTypeCashOption"],
                Value = PaymentType.cash
            },
            new SaleTypeOption
            {
                Title = TranslationSource.Instance["SaleTypeCreditOption"],
                Value = PaymentType.Delayed
            }
        ];

        public static SaleTypeOption Default => All[0];

        /// <summary>
        /// Matches null to the first entry, and an unmatched value falls back to Default, so the
        /// result is never null.
        /// </summary>
        public static SaleTypeOption? FromValue(PaymentType? value) =>
            All.FirstOrDefault(o => o.Value == value) ?? Default;

        public SaleTypeOption()
        {
        }
    }
}
