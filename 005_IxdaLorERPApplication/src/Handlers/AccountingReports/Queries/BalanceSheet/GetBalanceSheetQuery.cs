using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;

namespace IxdaLor.ERP.Application.Handlers.AccountingReports.Queries.BalanceSheet;

/// <summary>
/// Balance sheet of one branch, or of all branches with crossBranches (main department only).
/// </summary>
public record GetBalanceSheetQuery(Guid? DepartmentId, bool ExcludeInternal, bool CrossBranches) : IQuery<IEnumerable<TrialBalanceModel>>;
