/*
 * Sort orders for the account report; Number follows LastInvoice and so takes 4.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport
{
    public enum AccountReportOrderBy
    {
        Alphabetical = 0,

        Balance = 1,

        LastPayment = 2,

        LastInvoice = 3,
        Number,
    }
}
