/*
 * Startup login window that loads the user list on Loaded, then puts focus in the user
 * autocompleter. The password box is kept in step with FormViewModel.Password in both directions:
 * typing updates the view model, and the view model's OnPassChange event writes back into the box.
 * LoginAsync runs the view model login, then the mandatory password-change gate, and only after
 * both succeed hands control to the injected Dashboard with a fresh TabPanelViewModel. Closing
 * this window any other way shuts the whole application down, which is what the _isLoggingIn flag
 * prevents on the success path.
 */
using System.Reflection;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Help;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Login;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Login;

public partial class Login : Window, IWindow
{
    private readonly FormViewModel _viewModel;
    private readonly Dashboard _dashboard;
    private readonly IAuthenticator _authenticator;
    /// <summary>
    /// Set only in LoginAsync after every check passes, so that the Close() at the end of login
    /// does not trigger the shutdown in Login_Closing.
    /// </summary>
    private bool _isLoggingIn;

    public Login(FormViewModel viewModel, Dashboard dashboard, IAuthenticator authenticator)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _dashboard = dashboard;
        _authenticator = authenticator;
        Loaded += GetUsersAsync;
        Closing += Login_Closing;
        DataContext = _viewModel;
        // PasswordBox.Password is not bindable, so changes made by the view model arrive through
        // this event instead of through the binding.
        _viewModel.OnPassChange += _viewModel_OnPassChange;

        var currentDb = DatabaseConfigFile.ReadCurrentDatabaseName();
        // With no configured database name the label is left empty instead of showing the format
        // text with a blank name.
        TxtCurrentDbName.Text = string.IsNullOrEmpty(currentDb)
            ? string.Empty
            : string.Format(Localization.TranslationSource.Instance["SwitchDbCurrentOnLogin"], currentDb);
        TxtAppVersion.Text = string.Format(Localization.TranslationSource.Instance["AppVersionFormat"], AppVersion.Display);
    }

    public async void GetUsersAsync(object sender, RoutedEventArgs e)
    {
        // Carga la lista de usuarios.
        await _viewModel.GetUsersAsync();
        SetFocusOnAutoCompleter();
    }

    private void _viewModel_OnPassChange(object? sender, string e)
    {
        // Setting Password raises PasswordChanged, which writes the same value back into the view
        // model.
        UserPass.Password = _viewModel.Password;
        SetFocusOnUserPass();
    }

    public List<object> GetControles()
    {
        var controles = new List<object>
        {
            UserPass
        };
        return controles;
    }

    private async void Button_Click(object sender, RoutedEventArgs e) => await LoginAsync();

    private void UserPass_PasswordChanged(object sender, RoutedEventArgs e)
    {
        _viewModel.Password = UserPass.Password;
    }

    private void SetFocusOnUserPass()
    {
        UserPass.Focus();
        // The non-public Select(start, length) is called with start = password length and length
        // 0, putting the caret after the last character with nothing selected; unlike the
        // autocompleter version, the method is assumed to exist.
        UserPass.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(UserPass, new object[] { UserPass.Password.Length, 0 });
    }

    private void SetFocusOnAutoCompleter()
    {
        AutoCompleter.Focus();
        var selectMethod = AutoCompleter.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic);
        // If the control type has no such method, the caret is left where Focus put it.
        if (selectMethod != null)
        {
            selectMethod.Invoke(AutoCompleter, new object[] { AutoCompleter.Text.Length, 0 });
        }
    }

    private async void UserPass_KeyDown(object sender, KeyEventArgs e)
    {
        // Enter on a blank password does nothing here; OnPreviewKeyDown has already moved focus to
        // the password box before this handler runs.
        if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.Password))
        {
            await LoginAsync();
        }
    }

    private void FocusUserPass()
    {
        UserPass.Focus();
        // Selecting everything lets a mistyped password be replaced by simply typing again.
        UserPass.SelectAll();
    }

    private void HelpVideo_Click(object sender, RoutedEventArgs e)
    {
        // Each helper dialog below is opened modally and, when it returns, focus goes back to the
        // password box.
        HelpVideoProvider.Open("Login");
        FocusUserPass();
    }

    private void ContactUs_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContactUsDialog { Owner = this };
        dialog.ShowDialog();
        FocusUserPass();
    }

    private void ForgotPassword_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ForgotPasswordWindow { Owner = this };
        dialog.ShowDialog();
        FocusUserPass();
    }

    private void SwitchDatabase_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SwitchDatabaseWindow { Owner = this };
        dialog.ShowDialog();
        FocusUserPass();
    }

    /// <summary>
    /// Ejecuta el login y, si va bien, abre el dashboard. Usado por el boton y por Enter.
    /// </summary>
    private async Task LoginAsync()
    {
        // A failed login or a refused password change keeps the window open with focus back on the
        // password.
        if (!await _viewModel.LoginAsync())
        {
            FocusUserPass();
            return;
        }

        // Cambio obligatorio de contrasena.
        if (!await Helpers.PasswordChangeGate.EnsureChangedAsync(this))
        {
            FocusUserPass();
            return;
        }

        // From here on the window is only hidden and closed as part of the hand-off, not as a
        // cancel.
        _isLoggingIn = true;
        // A new TabPanelViewModel is built on each successful login and shares the injected
        // authenticator.
        _dashboard.DataContext = new TabPanelViewModel(_authenticator);
        Hide();
        _dashboard.Show();
        _dashboard.Activate();
        // The dashboard is shown and activated, then 200 ms pass before it displays the current
        // user and this window is closed.
        await Task.Delay(200);
        _dashboard.DisplayCurrentUser();
        Close();
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // Enter anywhere in the window, including the autocompleter, first moves focus to the
        // password box.
        if (e.Key == Key.Enter)
        {
            FocusUserPass();
        }
    }

    private void AutoCompleter_KeyDown(object sender, KeyEventArgs e)
    {
    }

    // Si se cierra sin haber iniciado sesion, se cierra la aplicacion.
    private void Login_Closing(object? sender, CancelEventArgs e)
    {
        if (_isLoggingIn)
        {
            return;
        }

        // Reached when the window closes before a completed login, for example through the title
        // bar close button.
        System.Windows.Application.Current.Shutdown();
    }
}
