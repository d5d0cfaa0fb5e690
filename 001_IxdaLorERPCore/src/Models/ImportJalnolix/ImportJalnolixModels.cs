/*
 * Flat row shapes for imported customers and suppliers. Most numeric, date and flag fields are
 * nullable so a row can lack them, while Number is a plain int that reads 0 when unset. Both
 * shapes carry balance, edited balance and debit and credit totals.
 */
namespace IxdaLor.ERP.Core.Models.ImportJalnolix
{
    /// <summary>
    /// The customer row adds credit data: an allowed value, a maximum payment period and a VIP
    /// flag, all optional.
    /// </summary>
    public class ImportJalnolixCustomer
    {
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public string SecondPhoneNumber { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public decimal? AllowedValue { get; set; }
        public int? MaximumPaymentPeriod { get; set; }
        public bool? IsVIP { get; set; }
        public string Note { get; set; }
        public DateTime? StartDate { get; set; }
        public decimal? Balance { get; set; }
        public decimal? BalanceEdit { get; set; }
        public decimal? TotalDebit { get; set; }
        public decimal? TotalCredit { get; set; }
    }

    /// <summary>
    /// The supplier row has an owner name and a Classification kept as a nullable int rather than
    /// an enum.
    /// </summary>
    public class ImportJalnolixSupplier
    {
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public string OwnarName { get; set; }
        public int Number { get; set; }
        public string PhoneNumber { get; set; }
        public string SecondPhoneNumber { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public int? Classification { get; set; }
        public string Note { get; set; }
        public DateTime? StartDate { get; set; }
        public decimal? TotalDebit { get; set; }
        public decimal? TotalCredit { get; set; }
        public decimal? Balance { get; set; }
        public decimal? BalanceEdit { get; set; }
    }
}
