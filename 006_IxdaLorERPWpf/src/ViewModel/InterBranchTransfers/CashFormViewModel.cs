/*
 * Drives a form that records a cash transfer from the current user's branch to another branch.
 * LoadAsync fetches the source accounts, the target departments and a number. Choosing a target
 * department clears the chosen target account and loads that department's accounts in the
 * background. SaveCommand is enabled only when a positive value, a source account and a target
 * department are set. It builds an input model with Kind Cash and sends it, and on success
 * ClearAsync resets the inputs and reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.InterBranchTransfers;

public class CashFormViewModel : NotifyPropertyChanged
{
    private readonly ERPServices _services;
    private readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private int _number;
    private DateTime _date = DateTime.Now;
    private decimal _value;
    private string _note;
    private ObservableCollection<CustomModel> _sourceAccounts = new();
    private CustomModel _selectedSourceAccount;
    private ObservableCollection<KeyValuePair> _targetDepartments = new();
    private KeyValuePair _selectedTargetDepartment;
    private ObservableCollection<KeyValuePair> _targetAccounts = new();
    private KeyValuePair _selectedTargetAccount;

    public CashFormViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        // CanSave is the command's can-execute check; SaveAsync checks it again before building
        // the model.
        SaveCommand = new RelayCommand(SafeSaveAsync, CanSave);
        ClearCommand = new RelayCommand(ClearAsync, () => true);
    }

    #region [ Properties ]

    public RelayCommand SaveCommand { get; }
    public RelayCommand ClearCommand { get; }

    public int Number
    {
        get => _number;
        set { _number = value; OnPropertyChange(); }
    }

    public DateTime Date
    {
        get => _date;
        set { _date = value; OnPropertyChange(); }
    }

    public decimal Value
    {
        get => _value;
        set { _value = value; OnPropertyChange(); }
    }

    public string Note
    {
        get => _note;
        set { _note = value; OnPropertyChange(); }
    }

    public ObservableCollection<CustomModel> SourceAccounts
    {
        get => _sourceAccounts;
        private set { _sourceAccounts = value; OnPropertyChange(); }
    }

    public CustomModel SelectedSourceAccount
    {
        get => _selectedSourceAccount;
        set { _selectedSourceAccount = value; OnPropertyChange(); }
    }

    public ObservableCollection<KeyValuePair> TargetDepartments
    {
        get => _targetDepartments;
        private set { _targetDepartments = value; OnPropertyChange(); }
    }

    public KeyValuePair SelectedTargetDepartment
    {
        get => _selectedTargetDepartment;
        set
        {
            _selectedTargetDepartment = value; OnPropertyChange();
            // Clears any account that belonged to the previous department before the new list
            // arrives.
            SelectedTargetAccount = null;
            // Setting the department to null, as ClearAsync does, starts no load.
            if (value != null)
                _ = LoadTargetAccountsAsync(value.Key);
        }
    }

    public ObservableCollection<KeyValuePair> TargetAccounts
    {
        get => _targetAccounts;
        private set { _targetAccounts = value; OnPropertyChange(); }
    }

    public KeyValuePair SelectedTargetAccount
    {
        get => _selectedTargetAccount;
        set { _selectedTargetAccount = value; OnPropertyChange(); }
    }

    #endregion

    #region [[ Methods ]]

    public async Task LoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);

            // One call returns the source accounts, the available target departments and MaxNumber
            // together.
            var response = await app.TransferVoucher.PreloadInterBranchTransferAsync();
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            SourceAccounts.Replace(response.Model.SourceAccounts);
            TargetDepartments.Replace(response.Model.AvailableTargetDepartments);
            // The preload's MaxNumber becomes the form's number on every load, including the
            // reload after a successful save.
            Number = response.Model.MaxNumber;
        }
        catch (Exception ex)
        {
            // Load failures are logged and not rethrown, so callers such as ClearAsync carry on.
            _services.LogError("InterBranchCashTransfer / " + nameof(LoadAsync), null, ex);
        }
    }

    private async Task LoadTargetAccountsAsync(Guid targetDeptId)
    {
        try
        {
            using var app = await _services.InitializeAsync(false);

            var response = await app.TransferVoucher.GetTargetDepartmentAccountsAsync(targetDeptId);
            // Drops the response if the user picked another department while it was loading, so an
            // older request cannot overwrite the newer list.
            if (SelectedTargetDepartment?.Key != targetDeptId)
                return;
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            TargetAccounts.Replace(response.Model);
            // Resets the selection so it never refers to an item from the replaced list.
            SelectedTargetAccount = null;
        }
        catch (Exception ex)
        {
            _services.LogError("InterBranchCashTransfer / " + nameof(LoadTargetAccountsAsync), null, ex);
        }
    }

    private bool CanSave()
    {
        // The target account is not required; a missing one is sent as a null TargetAccountId.
        return Value > 0 && SelectedSourceAccount != null && SelectedTargetDepartment != null;
    }

    private async Task SafeSaveAsync()
    {
        await _services.SafeExcuteAsync(SaveAsync);
    }

    private async Task SaveAsync()
    {
        if (!CanSave())
        {
            _services.DisplayMessage(Messages.ValueMustBeGreatherThanZero);
            return;
        }

        var model = new InterBranchTransferInputModel
        {
            Number = Number,
            Date = Date,
            Value = Value,
            Note = Note,
            SourceDepartmentId = _currentUser.CurrentBranchId ?? Guid.Empty,
            TargetDepartmentId = SelectedTargetDepartment.Key,
            SourceAccountId = SelectedSourceAccount.Id,
            TargetAccountId = SelectedTargetAccount?.Key,
            UserId = _currentUser.Id,
            Kind = TransferKind.Cash,
        };

        try
        {
            using var app = await _services.InitializeAsync(false);

            var response = await app.TransferVoucher.CreateInterBranchTransferAsync(model);
            _services.DisplayMessage(response);
            if (response.IsValid)
            {
                // Only a valid response resets the form; on failure the entered values stay so
                // they can be corrected.
                await ClearAsync();
            }
        }
        catch (Exception ex)
        {
            // The model is passed along so the log records what was being saved.
            _services.LogError("InterBranchCashTransfer / " + nameof(SaveAsync), model, ex);
        }
    }

    private async Task ClearAsync()
    {
        // The department is set to null before TargetAccounts is cleared. LoadAsync then refreshes
        // the source and department lists and the number.
        Value = 0;
        Note = null;
        SelectedSourceAccount = null;
        SelectedTargetDepartment = null;
        SelectedTargetAccount = null;
        TargetAccounts.Clear();
        await LoadAsync();
    }

    #endregion
}
