/*
 * Drives a fiscal-year screen: LoadAsync fills the grid from the fiscal-year service, while the
 * create and close commands validate the form or the selection, call the service, and then patch
 * the grid locally instead of reloading it. Each service call gets an app object from ERPServices
 * inside a using scope, so it is disposed when that scope ends. Create and close run through
 * SafeExcuteAsync, and both are gated by the EditFiscalYear permission of the shared current user.
 * A grid row's status text is derived from its status, so the two are notified together.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.FiscalYears;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;
using System;

namespace IxdaLor.ERP.Wpf.ViewModel.FiscalYears;
/// <summary>
/// One row of the fiscal-year grid. <see cref="StatusText"/> is computed from the status
/// and resolved through the translation source at read time.
/// </summary>
public class FiscalYearGridRow : NotifyPropertyChanged
{
    private FiscalYearStatus _status;

    public Guid Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }

    public FiscalYearStatus Status
    {
        get => _status;
        set
        {
            _status = value;
            OnPropertyChange(this, nameof(Status));
            // StatusText has no backing field, so it must be notified here or bound text would
            // keep showing the old status.
            OnPropertyChange(this, nameof(StatusText));
        }
    }

    /// <summary>
    /// Localised status text; notified whenever Status changes.
    /// </summary>
    public string StatusText =>
        Status == FiscalYearStatus.Open
            ? TranslationSource.Instance["FiscalYearOpenStatus"]
            : TranslationSource.Instance["FiscalYearClosedStatus"];
}

public class FormViewModel : NotifyPropertyChanged
{
    private readonly ERPServices _services;
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private FiscalYearGridRow? _selected;

    private ObservableCollection<FiscalYearGridRow> _rows = new();
    private string _code = string.Empty;
    /// <summary>
    /// The default range is January 1 to December 31 of the current year; ClearAsync restores these
    /// same values.
    /// </summary>
    private DateTime _startDate = new DateTime(DateTime.Today.Year, 1, 1);
    private DateTime _endDate = new DateTime(DateTime.Today.Year, 12, 31);

    public FormViewModel(IWindow window)
    {
        _services = new ERPServices(window);

        // New is always enabled; only create and close depend on permission.
        NewCommand = new RelayCommand(ClearAsync, () => true);

        CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        CloseCommand = new RelayCommand(SafeCloseAsync, CanClose);
    }

    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand CloseCommand { get; }

    public string Code { get => _code; set { _code = value; OnPropertyChange(this, nameof(Code)); } }
    public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChange(this, nameof(StartDate)); } }
    public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChange(this, nameof(EndDate)); } }

    public FiscalYearGridRow? SelectedRow
    {
        get => _selected;
        // SelectedIsOpen is derived from the selection, so it is notified alongside it.
        set { _selected = value; OnPropertyChange(this, nameof(SelectedRow)); OnPropertyChange(this, nameof(SelectedIsOpen)); }
    }

    /// <summary>True when the selected row is Open.</summary>
    public bool SelectedIsOpen => SelectedRow != null && SelectedRow.Status == FiscalYearStatus.Open;

    public ObservableCollection<FiscalYearGridRow> Rows
    {
        get => _rows;
        set { _rows = value; OnPropertyChange(this, nameof(Rows)); }
    }

    public async Task LoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.FiscalYear.GetAllAsync();
            // On an invalid response the message is shown and the grid is left untouched.
            if (!response.IsValid) { _services.DisplayMessage(response); return; }
            Rows.Replace(response.Model!.Select(ToRow));
        }
        catch (Exception ex)
        {
            _services.LogError("FiscalYear / LoadAsync ", null, ex);
        }
    }

    private async Task SafeCreateAsync() => await _services.SafeExcuteAsync(CreateAsync);
    private async Task CreateAsync()
    {
        // Validation runs before any service call.
        if (string.IsNullOrWhiteSpace(Code))
        {
            _services.DisplayMessage(TranslationSource.Instance["EnterFiscalYearCode"]);
            return;
        }
        // An end date equal to the start date is also rejected; for example, January 1 to January
        // 1 shows the message.
        if (EndDate <= StartDate)
        {
            _services.DisplayMessage(TranslationSource.Instance["EndDateMustBeAfterStartDate"]);
            return;
        }

        try
        {
            var response = default(Core.Shared.Response<Core.Shared.KeyValuePair>);
            // The app is disposed before the message is shown and the grid is updated.
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.FiscalYear.CreateAsync(Code.Trim(), StartDate, EndDate);
            }
            // The response message is shown for both success and failure.
            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            // The row takes its id and code from the response, trims the time from the form dates,
            // and starts as Open, so no reload is needed. It must be added before ClearAsync,
            // which would otherwise reset the dates to January 1 and December 31.
            Rows.Add(new FiscalYearGridRow
            {
                Id = response.Model!.Key,
                Code = response.Model.Value,
                StartDate = StartDate.Date,
                EndDate = EndDate.Date,
                Status = FiscalYearStatus.Open,
            });
            await ClearAsync();
        }
        catch (Exception ex)
        {
            // The entered code and dates are logged as context with the error.
            _services.LogError("FiscalYear / CreateAsync ", (Code, StartDate, EndDate), ex);
        }
    }

    private async Task SafeCloseAsync() => await _services.SafeExcuteAsync(CloseAsync);
    private async Task CloseAsync()
    {
        if (SelectedRow == null)
        {
            _services.DisplayMessage(TranslationSource.Instance["SelectFiscalYear"]);
            return;
        }
        // Closed rows are rejected before the user is asked to confirm.
        if (SelectedRow.Status == FiscalYearStatus.Closed)
        {
            _services.DisplayMessage(TranslationSource.Instance["FiscalYearAlreadyClosed"]);
            return;
        }

        // If the user declines, nothing is sent to the service.
        if (!_services.Confirm(Messages.CloseSystemNote)) return;

        try
        {
            var id = SelectedRow.Id;
            var response = default(Core.Shared.Response);
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.FiscalYear.CloseAsync(id);
            }
            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            // Update the grid row in place; StatusText is recomputed from the new status.
            SelectedRow.Status = FiscalYearStatus.Closed;
            // Setting the row's status notifies only the row, so the view model has to raise
            // SelectedIsOpen itself.
            OnPropertyChange(this, nameof(SelectedIsOpen));
        }
        catch (Exception ex)
        {
            _services.LogError("FiscalYear / CloseAsync ", SelectedRow, ex);
        }
    }

    public async Task ClearAsync()
    {
        Code = string.Empty;
        StartDate = new DateTime(DateTime.Today.Year, 1, 1);
        EndDate = new DateTime(DateTime.Today.Year, 12, 31);
        // Clearing the selection also notifies SelectedIsOpen, which becomes false.
        SelectedRow = null;
        _services.ClearErrors();
        // All work above is synchronous; the completed task only gives the method its asynchronous
        // form.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Maps each model field one to one; Status goes through its setter, so StatusText is notified
    /// too.
    /// </summary>
    private static FiscalYearGridRow ToRow(OutputModel m) => new()
    {
        Id = m.Id,
        Code = m.Code,
        StartDate = m.StartDate,
        EndDate = m.EndDate,
        Status = m.Status,
    };

    /// <summary>
    /// Create and close share the same EditFiscalYear check.
    /// </summary>
    private bool CanCreate() => _currentUser.HasPermission(Core.EnumPermission.EditFiscalYear);
    private bool CanClose() => _currentUser.HasPermission(Core.EnumPermission.EditFiscalYear);
}
