/*
 * Holds a start and end date, optional department and wallet ids, and an AccountDetailDateField
 * value.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels
{
    public class FilterModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid? WalletId { get; set; }

        public AccountDetailDateField DateField { get; set; }
    }
}
