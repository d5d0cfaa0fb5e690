using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using Microsoft.Extensions.DependencyInjection;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Wpf.ViewModel.User
{
    /// <summary>
    /// {en} ViewModel to the form of changing password of user
    /// {ar} واجهة نموذج تغيير كلمة المرور للمستخدم
    /// </summary>
    public class ChangeUserPassVM : NotifyPropertyChanged
    {
        /// <summary>
        /// Created per instance; the email lookup and save each open their own scope or session.
        /// </summary>
        private ERPServices _services;
        public ChangeUserPassVM()
        {
            _services = new();
            // Always enabled; every check happens inside SaveAsync.
            SaveCommand = new RelayCommand(SaveAsync, () => { return true; });
            // Not awaited, so EmailRequired starts false and only becomes true once the lookup
            // finishes; a quick save may skip the email check.
            LoadEmailStateAsync().GetAwaiter();
        }

        /// <summary>
        /// The force-change screen shows the Email box only when the user's account has
        /// no email yet (data created before Email was required), so they can set it.
        /// شاشة التغيير الإجباري تظهر صندوق البريد فقط عندما لا يملك المستخدم بريداً بعد
        /// (بيانات مُنشأة قبل جعل البريد مطلوباً) ليتمكن من تعيينه.
        /// </summary>
        private async Task LoadEmailStateAsync()
        {
            try
            {
                using IServiceScope? scope = ServiceProviderHelper.ServiceProvider.CreateScope();
                IUnitOfWork? work = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
                Guid userId = IxdaLorApp.ERPSettingProperty.UserLogin?.Id ?? Guid.Empty;
                // With no logged-in user, EmailRequired stays false and the email box stays
                // hidden.
                if (userId == Guid.Empty) return;
                var user = await work.Users.FindSelfAsync(userId);
                // A user that is not found counts as not needing an email, since only an existing
                // account with a blank email needs one.
                EmailRequired = user is not null && string.IsNullOrWhiteSpace(user.Email);
            }
            catch (Exception ex)
            {
                _services.LogError("ChangeUserPassVM / LoadEmailStateAsync ", null, ex);
            }
        }

        public RelayCommand SaveCommand { get; }

        private string _password;
        /// <summary>
        /// {en} Current password
        /// {ar} كلمة المرور الحالية
        /// </summary>
        public string Password { get => _password; set { _password = value; OnPropertyChange(nameof(Password)); } }
        private string _newPassword;
        /// <summary>
        /// {en} New password
        /// {ar} كلمة المرور الجديدة
        /// </summary>
        public string NewPassword { get => _newPassword; set { _newPassword = value; OnPropertyChange(nameof(NewPassword)); } }
        private string _email;
        /// <summary>
        /// Email field, shown (and required) only when the account has no email yet.
        /// حقل البريد، يظهر (ويكون مطلوباً) فقط عندما لا يملك الحساب بريداً بعد.
        /// </summary>
        public string Email { get => _email; set { _email = value; OnPropertyChange(nameof(Email)); } }
        private bool _emailRequired;
        /// <summary>
        /// True when the account lacks an email and the screen must collect one.
        /// صحيح عندما يفتقر الحساب إلى بريد وتجمعه الشاشة.
        /// </summary>
        public bool EmailRequired { get => _emailRequired; set { _emailRequired = value; OnPropertyChange(nameof(EmailRequired)); } }
        private string _confirmNewPassword;
        /// <summary>
        /// {en} The new password confirmation
        /// {ar} تأكيد كلمة المرور الجديدة
        /// </summary>
        public string ConfirmNewPassword { get => _confirmNewPassword; set { _confirmNewPassword = value; OnPropertyChange(nameof(ConfirmNewPassword)); } }

        public async Task SaveAsync()
        {
            // Empty fields are checked in screen order, so only the first missing field is
            // reported.
            if (string.IsNullOrWhiteSpace(Password))
            {
                _services.DisplayMessage(Messages.EnterPassword);
                return;
            }
            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                _services.DisplayMessage(Messages.EnterNewPassword);
                return;
            }
            if (string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                _services.DisplayMessage(Messages.EnterConfiremNewPassword);
                return;
            }
            // The email is checked only when the box is shown; otherwise any text in Email is
            // ignored.
            if (EmailRequired)
            {
                if (string.IsNullOrWhiteSpace(Email))
                {
                    _services.DisplayMessage(Messages.EmailRequired);
                    return;
                }
                if (!EmailHelper.IsValid(Email))
                {
                    _services.DisplayMessage(Messages.EmailNotValid);
                    return;
                }
            }
            try
            {
                ChangePasswordModel model = new()
                {
                    Password = Password,
                    NewPassword = NewPassword,
                    ConfirmNewPassword = ConfirmNewPassword,
                    // Included only in the force-change flow (account had no email); null = unchanged.
                    // مُدرج فقط في تدفق التغيير الإجباري (الحساب لا يملك بريداً)؛ null = بلا تغيير.
                    Email = EmailRequired ? Email : null
                };
                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    // The new and confirm values are both sent, and the form itself does not check
                    // that they match.
                    response = await app.Users.ChangePasswordAsync(model);
                }
                _services.DisplayMessage(response);
                if (response.IsValid)
                {
                    // Fields are cleared only on success, so after a failure the user can correct
                    // them and try again.
                    Clear();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("ChangeUserPassVM / SaveAsync ", null, ex);
            }
        }

        private void Clear()
        {
            Password = string.Empty;
            NewPassword = string.Empty;
            ConfirmNewPassword = string.Empty;
            if (EmailRequired)
            {
                Email = string.Empty;
                // Once an email is saved the box is hidden, so a later save on this screen does
                // not ask for it again.
                EmailRequired = false;
            }
        }
    }
}
