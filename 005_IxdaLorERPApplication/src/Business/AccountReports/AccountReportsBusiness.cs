/*
 * Checks the ViewProfitReport permission, runs the monthly account report query for the filter,
 * and returns a success response carrying a new OutputModel.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.Account;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountReports;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.AccountReports;

public class AccountReportsBusiness : Business
{
    private readonly AccountValidation _validation;

    public AccountReportsBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new AccountValidation(parameters);
    }

    public async Task<Response<OutputModel>> LoadProfitReportAsync(FilterModel model)
    {
        // On a failed permission check, the validator's own Response is returned, so the caller
        // sees whatever failure state the validator set.
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewProfitReport))
            return _validation.Response;

        await UnitOfWork.AccountDetails.GetAccountMonthlyReportsAsync(model);

        return Response.Success(new OutputModel());
    }
}
