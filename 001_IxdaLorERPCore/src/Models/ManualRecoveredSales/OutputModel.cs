/*
 * Defines a listing row with ids, totals and display names, where Date is already a string and not
 * a DateTime.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// TargetAccountName is nullable here, unlike in OutputEditModel.
        /// </summary>
        public string? TargetAccountName { get; set; }
        public decimal Total { get; set; }
        public decimal PaidValue { get; set; }
        public string Date { get; set; } = null!;
        public string UserName { get; set; } = null!;
        public string? PaymentAccountName { get; set; }
    }
}
