using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Login;

namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>
    /// After sign-in: a user whose account is marked "must change password" changes it (and gives
    /// a recovery e-mail when the account has none) before the dashboard opens; any other user
    /// without an e-mail gives one. False when the change or the e-mail is refused; the stored
    /// sign-in is then dropped.
    /// </summary>
    public static class PasswordChangeGate
    {
        public static async Task<bool> EnsureChangedAsync(Window owner)
        {
            var login = ERPSettingProperty.UserLogin;
            if (login == null) return false;

            Core.Entities.User user;
            using (var scope = ServiceProviderHelper.ServiceProvider.CreateScope())
                user = await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Users.FindSelfAsync(login.Id);
            if (user == null) return true;
            if (!user.MustChangePassword)
            {
                if (!string.IsNullOrWhiteSpace(user.Email)) return true;

                var emailDialog = new RequiredEmailWindow { Owner = owner.IsVisible ? owner : null };
                emailDialog.ShowDialog();
                if (emailDialog.Saved) return true;

                ERPSettingProperty.LogOutUser();
                return false;
            }

            var dialog = new ForcedPasswordChangeWindow(user.Email) { Owner = owner.IsVisible ? owner : null };
            dialog.ShowDialog();
            if (dialog.Changed) return true;

            ERPSettingProperty.LogOutUser();
            return false;
        }
    }
}
