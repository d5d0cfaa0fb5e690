/*
 * Holds an account's name, a start and end date, and its entries, which default to an empty list.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels
{
    public class AccountLedgerModel
    {
        public string AccountName { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public ICollection<OutputModel> Entries { get; set; } = new List<OutputModel>();
    }
}
