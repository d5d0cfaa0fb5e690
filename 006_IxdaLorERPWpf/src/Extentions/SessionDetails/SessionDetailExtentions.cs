/*
 * Projects session detail report models into grid rows, copying operation type, payment account
 * name, value and operation number.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;

namespace IxdaLor.ERP.Wpf.Extentions.SessionDetails;

public static class SessionDetailExtentions
{
    public static SessionDetailGridRow grid(this SessionDetailBaseReportModel model)
    {
        return new SessionDetailGridRow
        {
            OperationType = model.OperationType,
            PaymentAccountName = model.PaymentAccountName,
            Value = model.Value,
            OperationNumber = model.OperationNumber

        };
    }
    /// <summary>
    /// Select is deferred, so rows are built each time the result is enumerated, not when ToGrid is
    /// called.
    /// </summary>
    public static IEnumerable<SessionDetailGridRow> ToGrid(this IEnumerable<SessionDetailBaseReportModel> models)
    {
        return models.Select(m => m.grid());
    }
}
