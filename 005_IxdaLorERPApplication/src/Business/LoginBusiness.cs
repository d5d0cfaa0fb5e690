/*
 * Authenticates a user either by login input or by an existing session id, and returns users as
 * key/value pairs for pick lists. Both login paths ask the unit of work's user repository for the
 * user and return a NotFound failure when none is found. On success they add a Login UserLog for
 * that user and then call CompleteAsync, so the log entry is saved in a single commit. Credential
 * login first runs LoginValidation and returns its Response if the input is rejected. Both listing
 * methods use the same repository search.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IBusiness.Login;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Validations.Login;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#nullable enable

namespace IxdaLor.ERP.Application.Business
{
    public class LoginBusiness : Business, ILoginBusiness
    {
        /// <summary>
        /// Built once per instance from the current user; when IsCorrectAsync fails, the
        /// validator's Response holds the failure to return.
        /// </summary>
        private LoginValidation _validation;

        public LoginBusiness(ApplicationParameters parameters, IUnitOfWork unitOfWork) : base(parameters)
        {
            _validation = new LoginValidation(parameters.CurrentUser);
            // UnitOfWork is assigned after the base constructor runs, and every method below
            // dereferences it with the null-forgiving operator on the strength of this assignment.
            UnitOfWork = unitOfWork;
        }

        /// <summary>
        /// Login To System
        /// </summary>
        public async Task<Response<OutputModel>> LoginAsync(InputModel model)
        {
            // Validation runs before any repository call, so rejected input never reaches the user
            // lookup.
            if (!await _validation.IsCorrectAsync(model)) return _validation.Response!;
            var user = await UnitOfWork!.Users.LoginAsync(model);
            if (user == null)
                return Response.Fail(ResponseState.NotFound, Messages.UserLoginFail);
            // AddAsync only stages the log entry; without the following CompleteAsync the login
            // record would not be saved.
            await UnitOfWork.UserLogs.AddAsync(new UserLog(user.Id, LogProcessType.Login, Messages.LoginMessage));
            await UnitOfWork.CompleteAsync();
            return Response.Success(user.ToLoginModel());
        }

        /// <summary>
        /// Login To System by session id
        /// </summary>
        public async Task<Response<OutputModel>> LoginBySessionIdAsync(Guid sessionId)
        {
            var user = await UnitOfWork!.Users.LoginBySessionIdAsync(sessionId);
            if (user == null)
                return Response.Fail(ResponseState.NotFound, "لم يتم العثور على جلسة العمل الحالية");
            await UnitOfWork.UserLogs.AddAsync(new UserLog(user.Id, LogProcessType.Login, Messages.LoginMessage));
            await UnitOfWork.CompleteAsync();
            // Unlike the credential path, the repository result is returned as is, without a
            // ToLoginModel conversion.
            return Response.Success(user);
        }

        /// <summary>
        /// Get users
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync()
        {
            // Uses the same repository search as SearchAsync, but passes an empty term instead of
            // a caller-supplied name.
            return Response.Success((await UnitOfWork!.Users.SearchAsync(string.Empty)));
        }

        /// <summary>
        /// Search
        /// </summary>
        /// <param name="searchName">The name.</param>
        public async Task<Response<IEnumerable<KeyValuePair>>> SearchAsync(string searchName)
        {
            return Response.Success((await UnitOfWork!.Users.SearchAsync(searchName)));
        }
    }
}
