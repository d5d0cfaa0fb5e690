/*
 * Lists transfer vouchers in a date range, filtered by department, and cancels the selected one.
 * Selecting a row starts a lookup that resolves its Id. Cancelling needs that Id, asks the user to
 * confirm, calls the server, marks the row cancelled locally and may adopt the returned session id
 * as the active session.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.TransferVouchers;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

public class IndexViewModel : NotifyPropertyChanged
{
    #region Properties

    private readonly ERPServices _services;
    /// <summary>
    /// Supplies the view permission and the user id sent with cancellations.
    /// </summary>
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private TransferVoucherGridRow? _selectedTransferVoucher;
    private ObservableCollection<TransferVoucherGridRow> _TransferVoucherRows = [];
    private DateTime _startDate = DateTime.Now;
    private DateTime _endDate = DateTime.Now;
    private VoucherType _selectedType = VoucherType.Exchange;

    /// <summary>
    /// The department filter starts loading without being awaited, so its choices may still be
    /// loading when the view first appears.
    /// </summary>
    public IndexViewModel()
    {
        _services = new ERPServices();
        SearchCommand = new RelayCommand(LoadAsync, CanView);
        CancelTransferVoucherCommand = new RelayCommand(SafeCancelTransferVoucherAsync, CanView);
        DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
        _ = DepartmentFilter.LoadAsync();
    }

    public DepartmentFilterContext DepartmentFilter { get; }

    public RelayCommand SearchCommand { get; }

    public RelayCommand CancelTransferVoucherCommand { get; }

    public ObservableCollection<TransferVoucherGridRow> TransferVoucherRows
    {
        get => _TransferVoucherRows;
        set
        {
            _TransferVoucherRows = value;
            OnPropertyChange();
        }
    }

    public TransferVoucherGridRow? SelectedTransferVoucher
    {
        get => _selectedTransferVoucher;
        set
        {
            _selectedTransferVoucher = value;
            OnPropertyChange();

            // Each non-null selection triggers an unawaited lookup that fills Id; any selection
            // change first clears the previous Id.
            Id = default!;
            if (SelectedTransferVoucher is not null)
            {
                _ = OnSelectedChangeAsync();
            }
        }
    }
    public DateTime StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            OnPropertyChange();
        }
    }
    public DateTime EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            OnPropertyChange();
        }
    }
    /// <summary>
    /// Empty until the lookup for the current selection succeeds, and reset by ClearAsync.
    /// </summary>
    public Guid Id { get; private set; } = default!;

    #endregion

    #region Public Methods

    /// <summary>
    /// Rejects the date range when DateTimeHelper.CompareDate returns true. Otherwise it queries
    /// with VoucherType.Exchange and the effective department, then replaces the grid rows in
    /// place.
    /// </summary>
    public async Task LoadAsync()
    {
        if (DateTimeHelper.CompareDate(StartDate, EndDate))
        {
            _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
            return;
        }
        var model = new FilterModel
        {
            StartDate = StartDate,
            EndDate = EndDate,
            DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
            IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
        };
        try
        {
            Response<IEnumerable<OutputModel>> result;
            // The app scope is disposed before the rows are bound. Only the response is kept.
            using (var app = await _services.InitializeAsync(false))
            {
                result = await app.TransferVoucher.IndexAsync(VoucherType.Exchange, model);
            }

            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                return;
            }
            TransferVoucherRows.Replace(result.Model.ToGrids());
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(IndexViewModel)} / {nameof(LoadAsync)}", null, ex);
        }
    }

    /// <summary>
    /// Captures the selected row before awaiting. If the selection has changed by the time the
    /// response arrives, the result is dropped, so a slow lookup for an older row cannot overwrite
    /// Id.
    /// </summary>
    private async Task OnSelectedChangeAsync()
    {
        try
        {
            var row = SelectedTransferVoucher;
            using var app = await _services.InitializeAsync(false);
            var result = await app.TransferVoucher.FindAsync(row.Id);
            if (!ReferenceEquals(row, SelectedTransferVoucher))
            {
                return;
            }
            if (!result.IsValid)
            {
                _services.DisplayMessage(result);
                // A failed lookup shows the message and leaves Id empty.
                await ClearAsync();
                return;
            }
            Id = result.Model;
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVouchers)} / OnRowChange ", SelectedTransferVoucher, ex);
        }
    }

    private async Task SafeCancelTransferVoucherAsync() => await _services.SafeExcuteAsync(CancelTransferVoucherAsync);

    /// <summary>
    /// Requires a resolved Id and a row not already cancelled, then asks for confirmation before
    /// contacting the server.
    /// </summary>
    public async Task CancelTransferVoucherAsync()
    {
        if (Id == default(Guid))
        {
            _services.DisplayMessage(Messages.SelectTransferVoucher);
            return;
        }

        if (SelectedTransferVoucher.IsCancel)
        {
            _services.DisplayMessage(Messages.CannotCancelTransferVoucher);
            return;
        }

        if (!_services.Confirm(TranslationSource.Instance["ConfirmCancelTransferVoucher"]))
        {
            return;
        }

        try
        {
            Response<Guid> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.TransferVoucher.CancelTransferVoucherAsync(Id, ERPSettingProperty.ActiveSessionId, _currentUser.Id);
            }
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                await ClearAsync();
                return;
            }
            // Marks the row locally without reloading the grid. Id is then cleared, so a second
            // cancel asks for a selection.
            SelectedTransferVoucher.IsCancel = true;
            await ClearAsync();

            // As in the create form, a returned session is adopted only when no session is active
            // yet.
            if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model != Guid.Empty)
            {
                ERPSettingProperty.ActiveSessionId = response.Model;
            }
        }
        catch (Exception ex)
        {
            _services.LogError($"{nameof(TransferVoucher)} / {nameof(IndexViewModel)} / {nameof(CancelTransferVoucherAsync)}", null, ex);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Only resets Id. The row stays selected, so Id stays empty until a selection is set again.
    /// </summary>
    private async Task ClearAsync()
    {
        Id = default!;
        await Task.CompletedTask;
    }

    /// <summary>
    /// Gates both the search and cancel commands.
    /// </summary>
    private bool CanView() => _currentUser.HasPermission(EnumPermission.ViewTransferVoucher);

    #endregion
}
