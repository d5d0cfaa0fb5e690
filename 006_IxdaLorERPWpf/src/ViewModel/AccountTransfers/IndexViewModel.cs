/*
 * Lists account transfers whose dates fall in a search range and lets the user cancel the selected
 * one. Rows are loaded from IndexAsync using the start and end dates, then mapped into grid rows.
 * The Search and Cancel commands, and the load method itself, are gated by the current user's
 * permissions. After a successful cancel the list is reloaded so the grid shows the server's
 * current state.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountTransfers
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        // ------------------------------
        // الخدمات
        // ------------------------------
        private readonly ERPServices _services;

        // ------------------------------
        // الحالة
        // ------------------------------
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private ObservableCollection<AccountTransferGridRow> _transferRows = new();

        public ObservableCollection<AccountTransferGridRow> TransferRows
        {
            get => _transferRows;
            set
            {
                _transferRows = value;
                base.OnPropertyChange(this, nameof(TransferRows));
            }
        }

        private AccountTransferGridRow? _selectedTransfer;
        public AccountTransferGridRow? SelectedTransfer
        {
            get => _selectedTransfer;
            set
            {
                _selectedTransfer = value;
                base.OnPropertyChange(this, nameof(SelectedTransfer));
            }
        }

        /// <summary>
        /// The default range runs from one month before construction up to construction time. Both
        /// ends include the time of day.
        /// </summary>
        private DateTime _searchStartDate = DateTime.Now.AddMonths(-1);
        public DateTime SearchStartDate
        {
            get => _searchStartDate;
            set
            {
                _searchStartDate = value;
                base.OnPropertyChange(this, nameof(SearchStartDate));
            }
        }

        private DateTime _searchEndDate = DateTime.Now;
        public DateTime SearchEndDate
        {
            get => _searchEndDate;
            set
            {
                _searchEndDate = value;
                base.OnPropertyChange(this, nameof(SearchEndDate));
            }
        }

        // ------------------------------
        // Constructor
        // ------------------------------
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            // Cancel is gated by AccountTransfer_Cancel and Search by AccountTransfer_View. Search
            // runs the same loader as LoadAsync and ReloadAsync.
            CancelCommand = new RelayCommand(SafeCancelAsync, CanDelete);
            SearchCommand = new RelayCommand(LoadRowsAsync, CanView);
        }

        public RelayCommand CancelCommand { get; }
        public RelayCommand SearchCommand { get; }

        /// <summary>
        /// Public, unlike the private checks, so the view can read the edit permission directly.
        /// </summary>
        public bool CanEdit => _currentUser.HasPermission(Core.EnumPermission.AccountTransfer_Edit);

        // ------------------------------
        // Load
        // ------------------------------
        public async Task LoadAsync()
        {
            await LoadRowsAsync();
        }

        /// <summary>
        /// Behaves the same as LoadAsync; it is the entry point to call after another form has
        /// changed the data.
        /// </summary>
        public async Task ReloadAsync()
        {
            await LoadRowsAsync();
        }

        private async Task LoadRowsAsync()
        {
            // Also checked here because LoadAsync and ReloadAsync bypass the command. Without
            // permission the rows are left untouched and no message is shown.
            if (!CanView())
                return;

            try
            {
                Core.Shared.Response<System.Collections.Generic.IEnumerable<OutputModel>> result;
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                    result = await erpApp.AccountTransfers.IndexAsync(new FilterModel { StartDate = this.SearchStartDate, EndDate = this.SearchEndDate });

                if (!result.IsValid)
                {
                    this._services.DisplayMessage(result);
                    return;
                }

                // Every returned model becomes a fresh grid row, and the result is handed to
                // Replace for the whole collection.
                TransferRows.Replace(result.Model.Select(ToGrid));
            }
            catch (Exception e)
            {
                _services.LogError("AccountTransfer / LoadRowsAsync", null, e);
            }
        }

        // ------------------------------
        // إلغاء (Cancel)
        // ------------------------------
        private async Task SafeCancelAsync()
        {
            await _services.SafeExcuteAsync(CancelAsync);
        }

        private async Task CancelAsync()
        {
            // Shows a localized prompt when nothing is selected, before any confirmation or server
            // call.
            if (SelectedTransfer == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAccountTransferFromList"]);
                return;
            }

            // Uses the shared ConfirmDelete message; declining stops the cancel with no server
            // call.
            if (!_services.Confirm(ConfirmDelete))
                return;

            Core.Shared.Response result;

            try
            {
                using (ERPApp erpApp = await _services.InitializeAsync(false))
                    result = await erpApp.AccountTransfers
                        .CancelAsync(SelectedTransfer.Id);

                _services.DisplayMessage(result);

                // On failure the message has already been shown and the grid is left as is; on
                // success the rows are reloaded.
                if (!result.IsValid)
                    return;

                await LoadRowsAsync();
            }
            catch (Exception e)
            {
                // The selected row is passed as the log context so the failing transfer can be
                // identified.
                _services.LogError("AccountTransfer / CancelAsync", SelectedTransfer, e);
            }
        }

        // ------------------------------
        // Mapping
        // ------------------------------
        private static AccountTransferGridRow ToGrid(OutputModel m) => new()
        {
            Id = m.Id,
            Number = m.Number,
            Date = m.Date,
            Value = m.Value,
            DebitAccountName = m.DebitAccountName,
            CreditAccountName = m.CreditAccountName,
            IsCancel = m.IsCancel
        };

        // ------------------------------
        // صلاحيات
        // ------------------------------
        private bool CanDelete() => _currentUser.HasPermission(Core.EnumPermission.AccountTransfer_Cancel);
        private bool CanView() => _currentUser.HasPermission(Core.EnumPermission.AccountTransfer_View);
    }
}
