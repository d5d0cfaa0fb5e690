/*
 * Answers the income statement query by creating an IncomeStatementBusiness from the injected
 * ApplicationParameters for each request and returning that class's task, so its result or
 * exception reaches the caller unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.IncomeStatements;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.IncomeStatement;

/// <summary>
/// Passes the report to the business class, which checks the permission.
/// </summary>
public class GetIncomeStatementQueryHandler : IQueryHandler<GetIncomeStatementQuery, List<TrialBalanceModel>>
{
    private readonly ApplicationParameters _parameters;

    public GetIncomeStatementQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    /// <summary>
    /// The department id, exclude-internal flag and cross-branch flag are passed on as they came,
    /// in that order.
    /// </summary>
    public Task<Response<List<TrialBalanceModel>>> Handle(GetIncomeStatementQuery request, CancellationToken cancellationToken)
        => new IncomeStatementBusiness(_parameters).GetIncomeStatementAsync(request.DepartmentId, request.ExcludeInternal, request.CrossBranches);
}
