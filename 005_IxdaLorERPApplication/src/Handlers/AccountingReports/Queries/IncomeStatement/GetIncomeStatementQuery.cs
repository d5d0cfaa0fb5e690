using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;

namespace IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.IncomeStatement;

/// <summary>
/// Income statement of one branch, or of all branches with crossBranches (main department only).
/// </summary>
public record GetIncomeStatementQuery(Guid? DepartmentId, bool ExcludeInternal, bool CrossBranches) : IQuery<List<TrialBalanceModel>>;
