/*
 * Drives the login screen: it lists users, filters them by typed text, builds the password from an
 * on-screen keypad and authenticates. GetUsersAsync fills Users through MediatR and preselects the
 * first entry. Typing in UserSeacrchValue replaces Users with server search results. LoginAsync
 * checks SelectedUser and Password through IAuthenticator, and LoginBySessionIdAsync tries the
 * stored active session id instead. Both return false on failure after showing messages or
 * logging, so the caller decides what to do next.
 */
using MediatR;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Resources.Messages;
using ERPApp = IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp;

namespace IxdaLor.ERP.Wpf.ViewModel.Login;
public class FormViewModel : NotifyPropertyChanged
{
    private ERPServices _services;
    private readonly IMediator _mediator;
    private readonly IAuthenticator _authenticator;

    /// <summary>
    /// The empty delegate makes Invoke in KeyBoardHandel safe to call when nobody has subscribed.
    /// </summary>
    public event EventHandler<string> OnPassChange = delegate { };
    public RelayCommand<string> KeyBoardCommand { get; }
     
    private string _password = "";
    public string Password
    {
        get => _password;
        set
        {
            _password = value;
            OnPropertyChange();
        }
    }

    private ObservableCollection<KeyValuePair> _users = new();
    public ObservableCollection<KeyValuePair> Users
    {
        get => _users;
        set
        {
            _users = value;
            OnPropertyChange();
        }
    }

    private KeyValuePair? _selectedUser;
    public KeyValuePair? SelectedUser
    {
        get => _selectedUser;
        set
        {
            _selectedUser = value;
            OnPropertyChange();
        }
    }

    private string? _userSeacrchValue;
    public string? UserSeacrchValue { 
    get => _userSeacrchValue;
        set
        {
            // No search runs when the text is unchanged or blank, or when it equals the selected
            // user's Value. For example, picking a user whose Value fills the search box does not
            // re-query and replace the list.
            if (UserSeacrchValue != value)
            {
                _userSeacrchValue = value;
                OnPropertyChange();
                if (string.IsNullOrWhiteSpace(UserSeacrchValue) == false)
                {
                    if (SelectedUser?.Value != value)
                    {
                        // GetAwaiter does not wait for the search, so the setter returns at once.
                        // FilterUserAsync catches and logs its own exceptions.
                        FilterUserAsync().GetAwaiter();
                    }
                }
            }
        }
    }
    public FormViewModel(IMediator mediator, IAuthenticator authenticator)
    {
        _services = new();
        _mediator = mediator;
        _authenticator = authenticator;
        KeyBoardCommand = new(KeyBoardHandel);
    }
    public async Task GetUsersAsync()
    {
        

        try
        {
            // This request goes through the mediator instead of an ERPServices app. On an invalid
            // result it returns silently and leaves Users as it was.
            var result = await _mediator.Send(new GetUsersRequest());

            if (!result.IsValid)
            {
                return;
            }
            Users.Replace(result.Model);
            // FirstOrDefault gives null when the result is empty, and LoginAsync then refuses with
            // SelectUserBefore.
            SelectedUser = Users.FirstOrDefault();
        }
        catch (Exception ex)
        {
            _services.LogError("Login / GetUsersAsync ", null, ex);
        }

    }

    private async Task FilterUserAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            var result = await app.Login.SearchAsync(UserSeacrchValue);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);

                return;
            }

            // The search results replace the whole list, and SelectedUser is not reset here.
            Users.Replace(result.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("PurchaseInvoice / FilterAccountAsync ", null, ex);
        }
    }
    public async Task<bool> LoginAsync()
    {
        if (SelectedUser == null)
        {
            _services.DisplayMessage(SelectUserBefore);
            return false;
        }
     
        try
        {
            // The selected user's Value, not its Key, is passed to the authenticator together with
            // the keypad password.
            var result = await _authenticator.LoginAsync(SelectedUser.Value, Password);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return false;
            }
            return true; 
        }
        catch (Exception ex)
        {
            _services.LogError("Login / LoginAsync ", SelectedUser.Value, ex);
            return false;
        }
        
    }
    public async Task<bool> LoginBySessionIdAsync()
    {
        try
        {
            // This path uses only the active session id held in ERPSettingProperty, with no user
            // or password.
            var result = await _authenticator.LoginAsync(ERPSettingProperty.ActiveSessionId);
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            _services.LogError("Login / LoginBySessionIdAsync ", null, ex);
            return false;
        }
    }

  

    #region Handlers
    private async Task KeyBoardHandel(string input)
    {
        // The helper builds the new password from the current one, the pressed key and the number
        // 10, and its result replaces Password.
        Password = StringScreenHelper.AddNewInput(Password, input, 10);
        // The event fires after Password is set, so subscribers receive the updated text.
        OnPassChange.Invoke(this, Password);
        await Task.CompletedTask;
    }
    #endregion
}
