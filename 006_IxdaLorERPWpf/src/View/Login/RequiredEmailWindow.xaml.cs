/*
 * Modal window that asks for an email, checks that it is not blank and passes EmailHelper.IsValid,
 * and then stores it through UserBusiness.SetOwnEmailAsync. ApplicationParameters are taken from a
 * fresh dependency-injection scope for each save. Saved is true only when the service reports a
 * valid result, and the caller reads it after the window closes.
 */
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Login;

// Ventana modal que pide un email cuando el usuario no tiene ninguno registrado y lo guarda en su cuenta.
public partial class RequiredEmailWindow : Window
{
    /// <summary>Si true, se guardo un email valido.</summary>
    public bool Saved { get; private set; }

    public RequiredEmailWindow()
    {
        InitializeComponent();
        Loaded += (_, _) => TxtEmail.Focus();
    }

    private async void Save_Click(object sender, RoutedEventArgs e)
    {
        var email = TxtEmail.Text?.Trim();
        // Blank input and malformed input get different messages, and both stop before any
        // database work.
        if (string.IsNullOrWhiteSpace(email))
        {
            TxtStatus.Text = TranslationSource.Instance["EmailRequiredMessage"];
            return;
        }
        if (!EmailHelper.IsValid(email))
        {
            TxtStatus.Text = TranslationSource.Instance["EmailNotValidMessage"];
            return;
        }

        // The button stays disabled while saving, and finally re-enables it on every path,
        // including the early return on an invalid result.
        BtnSave.IsEnabled = false;
        try
        {
            using var scope = ServiceProviderHelper.ServiceProvider.CreateScope();
            var parameters = scope.ServiceProvider.GetRequiredService<ApplicationParameters>();
            // UserBusiness is constructed directly with the resolved parameters rather than
            // resolved from the scope.
            var userBusiness = new UserBusiness(parameters);
            var result = await userBusiness.SetOwnEmailAsync(email);
            // A rejected email leaves the window open with the service message, and Saved remains
            // false.
            if (!result.IsValid)
            {
                TxtStatus.Text = result.Message;
                return;
            }
            // Saved is set before the message box and Close, so it is already true when ShowDialog
            // returns to the caller.
            Saved = true;
            MessageBox.Show(TranslationSource.Instance["EmailSavedMessage"], TranslationSource.Instance["RecoveryEmailRequiredTitle"],
                MessageBoxButton.OK, MessageBoxImage.Information);
            Close();
        }
        catch (Exception ex)
        {
            // Only the exception text is shown, and the window stays open for another attempt.
            TxtStatus.Text = ex.Message;
        }
        finally
        {
            BtnSave.IsEnabled = true;
        }
    }

    // Cerrarla sin email significa no entrar: no se permite seguir sin uno registrado.
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Cancelling always leaves Saved false, even after an earlier failed attempt.
        Saved = false;
        Close();
    }
}
