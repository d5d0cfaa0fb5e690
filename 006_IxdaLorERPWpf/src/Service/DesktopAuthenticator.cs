/*
 * Authenticates desktop users against the users repository and stores the resulting UserLogin in
 * the application settings. CurrentUser and IsAuthenticated read from that same slot. LoginAsync
 * builds the login and saves it through SaveToSettings. LogoutAsync clears it through
 * ClearSettings.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Requests.Login;
using MediatR;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Abstractions;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;

namespace IxdaLor.ERP.Wpf.Service
{
    public class DesktopAuthenticator : IxdaLor.ERP.Application.Service.Authenticator, IDesktopAuthenticator
    {
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The same unit of work goes to the base class and is also kept here for the credential
        /// lookup in LoginAsync.
        /// </summary>
        public DesktopAuthenticator(IMediator mediator, IUnitOfWork unitOfWork, Core.Application.UserLogin userLogin, ISessionStore sessionStore)
            : base(mediator, unitOfWork, userLogin, sessionStore)
        {
            _unitOfWork = unitOfWork;
        }

        public IUserLogin CurrentUser => IxdaLorApp.ERPSettingProperty.UserLogin;

        /// <summary>
        /// True whenever a UserLogin is stored in settings, whoever stored it.
        /// </summary>
        public bool IsAuthenticated => IxdaLorApp.ERPSettingProperty.UserLogin != null;

        public async Task<IUserLogin> LoginAsync(LoginRequest request, CancellationToken ct)
        {
            var user = await _unitOfWork.Users.LoginAsync(new InputModel
            {
                Name = request.Username,
                Password = request.Password
            });

            // On unknown credentials, nothing is written to settings.
            if (user == null)
                throw new UnauthorizedAccessException(Messages.UserNotExist);

            var model = user.ToLoginModel();
            // This is a new UserLogin built from the mapped model's id, name, permission names and
            // department data.
            var userLogin = new Core.Application.UserLogin(
                model.Id, model.Name, model.PermissionsNames, model.DepartmentId, model.IsMainDepartment);

            SaveToSettings(userLogin);
            return userLogin;
        }

        public void SaveToSettings(IUserLogin user)
        {
            // The cast means only Core.Application.UserLogin instances can be saved. Any other
            // IUserLogin implementation throws InvalidCastException.
            IxdaLorApp.ERPSettingProperty.UserLogin = (Core.Application.UserLogin)user;
        }

        public void ClearSettings()
        {
            IxdaLorApp.ERPSettingProperty.LogOutUser();
        }

        public Task LogoutAsync()
        {
            ClearSettings();
            return Task.CompletedTask;
        }

        // IAuthenticator
        public Task<bool> HasPermissionAsync(EnumPermission permission)
            => Task.FromResult(CurrentUser?.HasPermission(permission) ?? false);
    }
}
