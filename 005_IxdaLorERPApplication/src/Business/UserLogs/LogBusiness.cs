/*
 * Exposes read-only queries over user logs. Each method first checks the ViewUserLog permission,
 * then hands the query to UnitOfWork.UserLogs and wraps the result in a Response.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.UserLogs;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.UserLogs;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.UserLogs;

public class LogBusiness : Business
{
    private readonly UserLogValidation _validation;

    public LogBusiness(ApplicationParameters parameters) : base(parameters)
    {
        // The validation is built from the current user alone, since these methods only check
        // permissions.
        _validation = new UserLogValidation(parameters.CurrentUser);
    }

    public async Task<Response<PaginationModel<OutputModel>>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewUserLog))
            return _validation.Response!;

        // The index view is a search with a fresh FilterModel, so it uses whatever defaults that
        // model carries.
        return Response.Success(await UnitOfWork.UserLogs.SearchAsync(new FilterModel()));
    }
    
    public async Task<Response<PaginationModel<OutputModel>>> SearchAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewUserLog))
            return _validation.Response!;

        return Response.Success(await UnitOfWork.UserLogs.SearchAsync(model));
    }
    
    public async Task<Response<List<OutputModel>>> GetInvoiceLogAsync(Guid invoiceId, int invoiceNumber)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewUserLog))
            return _validation.Response!;

        // Both the invoice id and its number are passed through for the repository to match logs
        // on.
        return Response.Success(await UnitOfWork.UserLogs.GetInvoiceLogAsync(invoiceId, invoiceNumber));
    }
    
    public async Task<Response<OutputModel>> GetLastEntityLogAsync(Guid entityId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewUserLog))
            return _validation.Response!;

        OutputModel? log = await UnitOfWork.UserLogs.GetLastEntityLogAsync(entityId);
        
        // A null result means the entity has no log; it is reported as NotFound with no message.
        if (log is null) return Response.Fail(ResponseState.NotFound);

        return Response.Success(log);
    }
}
