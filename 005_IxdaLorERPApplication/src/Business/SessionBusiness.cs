/*
 * Manages sessions, each opened with an initial value, for the current user: searching them,
 * starting and closing them, and reading session details and reports. Read methods first check the
 * ViewSession permission through a SessionValidation built from the current user, and return its
 * response when the check fails. Start and close instead pass WriteGuard's financial-operation
 * check. Data goes through UnitOfWork repositories, and writes are saved by CompleteAsync.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Validations.Sessions;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business
{
    public class SessionBusiness : Business
    {
        private readonly SessionValidation _validation;
        private readonly Guid _userId;
        /// <summary>
        /// Optional. When it is null, SearchAsync searches with the caller's filter unchanged.
        /// </summary>
        private readonly IDepartmentFilterService? _departmentFilterService;

        public SessionBusiness(ApplicationParameters parameters,
            IDepartmentFilterService? departmentFilterService = null) : base(parameters)
        {
            _validation = new SessionValidation(parameters.CurrentUser);
            // The current user's id is taken once, at construction, and becomes the owner of any
            // session that StartSessionAsync creates.
            _userId = parameters.CurrentUser.Id;
            _departmentFilterService = departmentFilterService;
        }

        public async Task<Response<PaginationModel<SessionOutPutModel>>> SearchAsync(SessionFilterModel filterModel)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSession))
                return _validation.Response;

            // The department restriction overwrites any department values the caller set. With
            // IncludeSubDepartments true, DepartmentIds becomes the filter department plus its
            // descendants, as the service returns them. Otherwise DepartmentId is set to the
            // single department. If no department id comes back, the filter stays as given.
            if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
            {
                var deptId = _departmentFilterService.GetFilterDepartmentId();
                if (deptId.HasValue)
                {
                    if (filterModel.IncludeSubDepartments)
                        filterModel.DepartmentIds = await _departmentFilterService.GetDescendantDepartmentIdsAsync(deptId.Value);
                    else
                        filterModel.DepartmentId = deptId.Value;
                }
            }

            return Response.Success(await UnitOfWork.Sessions.SearchAsync(filterModel));
        }

        public async Task<Response<Guid>> StartSessionAsync(decimal initialValue)
        {
            // On failure the guard supplies the response to return, so nothing is read or written.
            if (!WriteGuard.CanPerformFinancialOperation(out var guardResponse))
                return guardResponse!;

            // The user is looked up again so that a session is never created for a user who no
            // longer exists.
            var userExist = await UnitOfWork.Users.FindAsync(_userId) != null;

            if (!userExist)
                return Response.Fail(ResponseState.BadRequest, Core.Resources.Messages.CurrentUserNotFound);

            // Requires CurrentBranchId to have a value; if it is null, reading .Value throws.
            var session = new Session(_userId, initialValue, CurrentUser.CurrentBranchId!.Value);
            await UnitOfWork.Sessions.AddAsync(session);
            // Nothing is stored until CompleteAsync saves the added session.
            await UnitOfWork.CompleteAsync();
            return Response.Success<Guid>(session.Id, Core.Resources.Messages.SucssesStartSession);
        }

        public async Task<Response> CloseSessionAsync(Guid sessionId)
        {
            if (!WriteGuard.CanPerformFinancialOperation(out var guardResponse))
                return guardResponse!;
            // A missing session returns NotFound before the ownership check, which needs the
            // session's DepartmentId.
            var session = await UnitOfWork.Sessions.FindAsync(sessionId);
            if (session == null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.SessionNotFound);
            if (session != null && !WriteGuard.CheckOwnership(session.DepartmentId, out var departmentResponse))
                return departmentResponse!;
            // Closing changes the entity only; the following CompleteAsync persists it.
            session!.CloseSession();
            await UnitOfWork.CompleteAsync();
            return Response.Success(Core.Resources.Messages.SuccessCloseSession);
        }

        public async Task<Response<PaginationModel<SessionDetailOutputModel>>> SearchSessionDetailAsync(SessionDetailFilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSession))
                return _validation.Response;

            // Only the permission check applies here; no department filter is added to the model.
            return Response.Success(await UnitOfWork.SessionDetails.SearchAsync(model));
        }
        public async Task<Response<SessionDetailReportModel>> GetSessionReportAsync(Guid sessionId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSession))
                return _validation.Response;

            var report = await UnitOfWork.SessionDetails.GetSessionReportAsync(sessionId);
            // A null report means no session matched the id, so the method answers NotFound
            // instead of an empty success.
            if (report is null)
                return Response.Fail(ResponseState.NotFound, Core.Resources.Messages.SessionNotFound);

            return Response.Success(report);
        }
        public async Task<Response<SessionDetailReportModel>> GetSessionReportV2Async(SessionDetailFilterModelV2 modelV2)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSession))
                return _validation.Response;

            // The repository result is wrapped in Success as returned, without the null check that
            // GetSessionReportAsync makes.
            return Response.Success(await UnitOfWork.SessionDetails.GetSessionReportV2Async(modelV2));
        }

        public async Task<Response<SessionDetailReportModel>> GetSessionReportV3Async(SessionDetailFilterModelV2 modelV2)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewSession))
                return _validation.Response;

            return Response.Success(await UnitOfWork.SessionDetails.GetSessionReportV3Async(modelV2));
        }
    }
}
