/*
 * Modal window that forces a password change and asks for a recovery email only when the account
 * has none on file. Save first checks locally that the new password and confirmation match and
 * that any required email is present and valid. It then calls UserBusiness.ChangePasswordAsync
 * inside a fresh DI scope. Changed is set to true only after the call succeeds, so callers read it
 * once the window has closed.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Wpf.View.Login
{
    public partial class ForcedPasswordChangeWindow : Window
    {
        /// <summary>
        /// Stays false after Cancel, after a failed save, or when the window is closed without
        /// saving.
        /// </summary>
        public bool Changed { get; private set; }

        // Non-null when the account already has a recovery email on file
        // (returning users). We then skip asking for one again.
        private readonly string? _existingEmail;

        public ForcedPasswordChangeWindow(string? existingEmail = null)
        {
            InitializeComponent();
            _existingEmail = existingEmail;
            // The email panel is visible only when no existing email was passed in.
            PnlEmail.Visibility = string.IsNullOrWhiteSpace(existingEmail) ? Visibility.Visible : Visibility.Collapsed;
            Loaded += (_, _) => TxtCurrentPassword.Focus();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Only the match is checked here; any other password rules come back from the server
            // as response.Message.
            if (TxtNewPassword.Password != TxtConfirmPassword.Password)
            {
                TxtStatus.Text = Localization.TranslationSource.Instance["PasswordsDoNotMatchMessage"];
                return;
            }

            string? email = TxtEmail.Text?.Trim();
            // Derived from the constructor argument, not from the panel's visibility, so this
            // matches what the panel showed.
            bool emailRequired = string.IsNullOrWhiteSpace(_existingEmail);
            if (emailRequired)
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    TxtStatus.Text = Localization.TranslationSource.Instance["EmailRequiredMessage"];
                    TxtEmail.Focus();
                    return;
                }

                if (!ERP.Core.Helpers.EmailHelper.IsValid(email))
                {
                    TxtStatus.Text = Localization.TranslationSource.Instance["EmailNotValidMessage"];
                    TxtEmail.Focus();
                    return;
                }
            }

            // Disabling Save during the await blocks a second submit. The finally block re-enables
            // it on every path, including after Close.
            BtnSave.IsEnabled = false;
            try
            {
                using Microsoft.Extensions.DependencyInjection.IServiceScope scope = Helpers.ServiceProviderHelper.ServiceProvider.CreateScope();
                var business = new Application.Business.UserBusiness(scope.ServiceProvider.GetRequiredService<Application.Application.ApplicationParameters>());
                ERP.Core.Shared.Response response = await business.ChangePasswordAsync(new ERP.Core.Models.User.ChangePasswordModel
                {
                    Password = TxtCurrentPassword.Password,
                    NewPassword = TxtNewPassword.Password,
                    ConfirmNewPassword = TxtConfirmPassword.Password,
                    Email = emailRequired ? email : null
                });

                // On a rejected change the window stays open and shows the server's message, so
                // the user can correct the input and retry.
                if (!response.IsValid)
                {
                    TxtStatus.Text = response.Message;
                    return;
                }

                Changed = true;
                MessageBox.Show(Localization.TranslationSource.Instance["PasswordChangedMessage"], Localization.TranslationSource.Instance["PasswordTitle"], MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            catch (Exception ex)
            {
                // Unexpected failures are shown inside the window rather than thrown, and Changed
                // stays false.
                TxtStatus.Text = string.Format(Localization.TranslationSource.Instance["PasswordChangeFailedFormat"], ex.Message);
            }
            finally
            {
                BtnSave.IsEnabled = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Changed = false;
            Close();
        }
    }
}
