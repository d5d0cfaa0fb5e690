/*
 * Two-step password recovery dialog: the user first requests a reset code for a user name, then
 * enters that code and a new password twice. Each click opens its own dependency-injection scope
 * and resolves IPasswordResetService from it, so no service instance outlives one request. The
 * button being handled is disabled for the duration of the call and re-enabled in finally,
 * whatever the outcome. Messages returned by the service, or built from caught exceptions, go to
 * the same status text through ShowStatus.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Wpf.Helpers;

namespace IxdaLor.ERP.Wpf.View.Login;

/// <summary>
/// Lógica de interacción para ForgotPasswordWindow.xaml
/// </summary>
public partial class ForgotPasswordWindow : Window
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ForgotPasswordWindow()
    {
        InitializeComponent();
        // Focus goes to the user name box once the window is loaded, since step one needs it
        // first.
        Loaded += (_, _) => TxtUserName.Focus();
    }

    // Pide el codigo de restablecimiento, sin avisar si el usuario existe.
    private async void SendCode_Click(object sender, RoutedEventArgs e)
    {
        var email = TxtUserName.Text?.Trim();
        // A null, empty or whitespace-only name stops here with a message, before any scope or
        // service is created.
        if (string.IsNullOrWhiteSpace(email))
        {
            ShowStatus(TranslationSource.Instance["EnterUsernameFirst"]);
            return;
        }

        // Disabling the button blocks a second request while the await is pending; finally turns
        // it back on even when the call throws.
        BtnSendCode.IsEnabled = false;
        try
        {
            using var scope = ServiceProviderHelper.ServiceProvider.CreateScope();
            var passwordResetService = scope.ServiceProvider.GetRequiredService<IPasswordResetService>();
            var result = await passwordResetService.RequestCodeAsync(email, null);
            ShowStatus(result.Message);
            // The code step is revealed for any result that did not throw, valid or not, so the
            // user can go on and type the code.
            StepTwoCard.Visibility = Visibility.Visible;
            TxtCode.Focus();
        }
        catch (Exception ex)
        {
            ShowStatus(string.Format(TranslationSource.Instance["SendCodeFailed"], ex.Message));
        }
        finally
        {
            BtnSendCode.IsEnabled = true;
        }
    }

    // Aplica el codigo recibido y la nueva clave.
    private async void Confirm_Click(object sender, RoutedEventArgs e)
    {
        var email = TxtUserName.Text?.Trim();
        var code = TxtCode.Text?.Trim();
        var newPassword = TxtNewPassword.Password;
        // Only the match of the two password boxes is checked here; empty passwords, codes or
        // names are left to the service.
        if (newPassword != TxtConfirmPassword.Password)
        {
            ShowStatus(TranslationSource.Instance["PasswordsDoNotMatch"]);
            return;
        }

        BtnConfirm.IsEnabled = false;
        try
        {
            using var scope = ServiceProviderHelper.ServiceProvider.CreateScope();
            var passwordResetService = scope.ServiceProvider.GetRequiredService<IPasswordResetService>();
            // Null texts are turned into empty strings so the service always receives non-null
            // arguments.
            var result = await passwordResetService.ResetWithCodeAsync(email ?? string.Empty, code ?? string.Empty, newPassword);
            ShowStatus(result.Message);
            // Only a valid result closes the window; otherwise the service message stays in the
            // status line and the user can correct the input and retry.
            if (result.IsValid)
            {
                MessageBox.Show(result.Message, TranslationSource.Instance["PasswordRecoveryTitle"],
                    MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
        }
        catch (Exception ex)
        {
            ShowStatus(string.Format(TranslationSource.Instance["OperationCouldNotBeCompleted"], ex.Message));
        }
        finally
        {
            BtnConfirm.IsEnabled = true;
        }
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// A null message clears the status text instead of setting it to null.
    /// </summary>
    private void ShowStatus(string message) => TxtStatus.Text = message ?? string.Empty;
}
