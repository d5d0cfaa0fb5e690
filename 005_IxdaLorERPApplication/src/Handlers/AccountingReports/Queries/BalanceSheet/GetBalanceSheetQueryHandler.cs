/*
 * Answers the balance sheet query by creating a BalanceSheetBussiness from the injected
 * ApplicationParameters for each request and returning that class's task, so its result or
 * exception reaches the caller unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.BalanceSheets;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.BalanceSheet;

/// <summary>
/// Passes the report to the business class, which checks the permission.
/// </summary>
public class GetBalanceSheetQueryHandler : IQueryHandler<GetBalanceSheetQuery, IEnumerable<TrialBalanceModel>>
{
    private readonly ApplicationParameters _parameters;

    public GetBalanceSheetQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    /// <summary>
    /// The department id, exclude-internal flag and cross-branch flag are passed on as they came,
    /// in that order.
    /// </summary>
    public Task<Response<IEnumerable<TrialBalanceModel>>> Handle(GetBalanceSheetQuery request, CancellationToken cancellationToken)
        => new BalanceSheetBussiness(_parameters).GetBalanceSheetAsync(request.DepartmentId, request.ExcludeInternal, request.CrossBranches);
}
