/*
 * Loads the account tree report and fetches purchase or recovered-purchase records with details by
 * number. Both ExtendOutputModel types are fully qualified because the two share one name in
 * different namespaces.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IBusiness.AccountingModels
{
    public interface IAccountTreeReportBusiness
    {
        Task<Response<OutputModel>> LoadAccountTreeReportAsync();
        Task<Response<IxdaLor.ERP.Core.Models.PurchaseInvoices.ExtendOutputModel>> GetPurchaseWithDetailsByNumber(int number);
        Task<Response<IxdaLor.ERP.Core.Models.RecoveredPurchases.ExtendOutputModel>> GetRecoveredPurchaseWithDetailsByNumber(int number);
    }
}
