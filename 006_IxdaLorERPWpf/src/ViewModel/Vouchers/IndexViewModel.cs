using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Vouchers;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Vouchers
{
    /// <summary>
    /// {en} ViewModel of voucher view
    /// {ar} واجهة عرض سندات العهدة
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Private Property
        /// <summary>
        /// Created here rather than injected; every command opens its own app session from it and
        /// disposes it after one call.
        /// </summary>
        private readonly ERPServices _services;
        private VoucherGridRow _selectedVoucher;
        private VoucherReservationFilter _selectedReservationFilter;
        #endregion Private Property
        /// <summary>
        /// {en} _currentUser instance of current user.
        /// {ar} _currentUser نسخة من بيانات المستخدم.
        /// </summary>
        public readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<VoucherGridRow> _voucherRows = [];
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private VoucherType _selectedType = VoucherType.Bord;

        /// <summary>
        /// Commands are wired before the department filter loads, so a search can run before the
        /// department list arrives.
        /// </summary>
        public IndexViewModel()
        {
            _services = new();
            // Search and cancel share the view permission; release and hold changes each have
            // their own permission check.
            SearchCommand = new RelayCommand(LoadAsync, CanView);
            CancelVoucherCommand = new RelayCommand(SafeCancelVoucherAsync, CanView);
            ReleaseVoucherCommand = new RelayCommand(SafeReleaseVoucherAsync, CanRelease);
            ChangeReservationCommand = new RelayCommand(SafeChangeReservationAsync, CanChangeReservation);
            // Department filter context, loaded asynchronously
            DepartmentFilter = new ViewModel.Shared.DepartmentFilterContext(_currentUser, _services);
            // Started without awaiting, so the constructor returns at once and department loading
            // finishes later; its errors do not surface here.
            DepartmentFilter.LoadAsync();
        }

        public ViewModel.Shared.DepartmentFilterContext DepartmentFilter { get; }

        /// <summary>
        /// {en} Command of Search button.
        /// {ar} Command الخاص بزر البحث.
        /// </summary>
        public RelayCommand SearchCommand { get; }
        /// <summary>
        /// {en} CancelVoucherCommand command of Cancel voucher.
        /// {ar} CancelVoucherCommand الخاص بإلغاء السند.
        /// </summary>
        public RelayCommand CancelVoucherCommand { get; }
        /// <summary>
        /// Command of Release voucher (release reserved cheque).
        /// أمر إفراج السند (إطلاق محجوز الشيك).
        /// </summary>
        public RelayCommand ReleaseVoucherCommand { get; }
        /// <summary>
        /// Command of Change reservation (hold or release).
        /// أمر تغيير الحجز (حجز أو إفراج).
        /// </summary>
        public RelayCommand ChangeReservationCommand { get; }
        /// <summary>
        /// {en} List data of voucher
        /// {ar} قائمة بيانات السند
        /// </summary>
        public ObservableCollection<VoucherGridRow> VoucherRows { get => _voucherRows; set { _voucherRows = value; OnPropertyChange(nameof(VoucherRows)); } }
        /// <summary>
        /// {en} This property hold information of selected row from grid.
        /// {ar} هذه الخاصية تحتفظ بمعلومات السطر المحدد من الجدول.
        /// </summary>
        public VoucherGridRow SelectedVoucher
        {
            // Selecting a row starts a lookup of the voucher id; any selection change first clears
            // the previous Id, so Id stays Guid.Empty until that lookup completes.
            get => _selectedVoucher; set
            {
                _selectedVoucher = value; OnPropertyChange(nameof(SelectedVoucher));
                Id = Guid.Empty;
                if (SelectedVoucher is not null)
                {
                    // Fire and forget: the task is not awaited, so a quick action after selecting
                    // may still see Guid.Empty.
                    OnSelectedChangeAsync().GetAwaiter();
                }
            }
        }
        public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChange(nameof(StartDate)); } }
        public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChange(nameof(EndDate)); } }
        /// <summary>
        /// Visibility of the reservation filter depends on the type, so both notifications must go
        /// out together.
        /// </summary>
        public VoucherType SelectedType { get => _selectedType; set { _selectedType = value; OnPropertyChange(nameof(SelectedType)); OnPropertyChange(nameof(IsReservationFilterVisible)); } }
        public VoucherReservationFilter SelectedReservationFilter { get => _selectedReservationFilter; set { _selectedReservationFilter = value; OnPropertyChange(nameof(SelectedReservationFilter)); } }
        /// <summary>
        /// Reservation filter is only meaningful for Receipts.
        /// فلتر الحجز معني بالقبض فقط.
        /// </summary>
        public bool IsReservationFilterVisible => SelectedType == VoucherType.Receive;
        /// <summary>
        /// {en} Id of selected voucher
        /// {ar} Id السند المحدد
        /// </summary>
        public Guid Id { get; private set; }
        /// <summary>
        /// Method of load voucher.
        /// طريقة تحميل السندات.
        /// </summary>
        public async Task LoadAsync()
        {
            // The search stops here with a message when CompareDate reports the two dates in the
            // wrong order, so no request is sent.
            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }
            FilterModel model = new()
            {
                StartDate = this.StartDate,
                EndDate = this.EndDate,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments,
                IsReserved = SelectedType == VoucherType.Receive ? ToReservedFilter(SelectedReservationFilter) : null
            };
            try
            {
                Response<IEnumerable<OutputModel>> response;
                // The app session is disposed right after the request; the response is read
                // outside the using block.
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Vouchers.IndexAsync(SelectedType, model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Replaces the contents of the existing collection rather than assigning
                // VoucherRows, so the bound grid keeps the same instance.
                VoucherRows.Replace(response.Model.ToGrids());
            }
            catch (Exception ex)
            {
                // Failures are only logged; the grid keeps its previous rows and no message is
                // shown.
                _services.LogError("Voucher / IndexViewModel / LoadAsync", null, ex);
            }
        }

        /// <summary>
        /// Method of change selected row to another row.
        /// طريقة تغيير السطر المحدد إلى سطر آخر.
        /// </summary>
        private async Task OnSelectedChangeAsync()
        {
            try
            {
                VoucherGridRow row = SelectedVoucher!;
                using ERPApp app = await _services.InitializeAsync(false);
                // The id used by later actions comes from the server lookup, not straight from the
                // grid row.
                Response<Guid> response = await app.Vouchers.FindAsync(row.Id);
                // A newer selection has started its own lookup; this result belongs to an older row.
                if (!ReferenceEquals(row, SelectedVoucher))
                {
                    return;
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    // A failed lookup clears Id, so cancel, release and hold refuse to act until
                    // another row is chosen.
                    await ClearAsync();
                    return;
                }
                Id = response.Model;
            }
            catch (Exception ex)
            {
                _services.LogError("Vouchers / OnRowChange ", SelectedVoucher, ex);
            }
        }
        /// <summary>
        /// Method to cancel voucher.
        /// طريقة إلغاء السند.
        /// </summary>
        private async Task SafeCancelVoucherAsync() => await _services.SafeExcuteAsync(CancelVoucherAsync);
        public async Task CancelVoucherAsync()
        {
            // Both checks are needed: a row can be selected while its Id lookup has failed or not
            // yet finished.
            if (Id == Guid.Empty || SelectedVoucher is null)
            {
                _services.DisplayMessage(Messages.SelectVoucher);
                return;
            }
            if (SelectedVoucher.IsCancel)
            {
                _services.DisplayMessage(Messages.CannotCancelvoucher);
                return;
            }
            if (!_services.Confirm(TranslationSource.Instance["VoucherCancelConfirm"]))
            {
                return;
            }
            try
            {
                Response<Guid> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    // Sends the active session id, which may be Guid.Empty when no session is
                    // open; the result may carry a session id back.
                    response = await app.Vouchers.CancelVoucherAsync(Id, ERPSettingProperty.ActiveSessionId, _currentUser.Id);
                }

                // Shown on both success and failure, so the user always sees the server's answer.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    await ClearAsync();
                    return;
                }

                // Updating the row in place refreshes the grid and its Can* flags without
                // reloading.
                SelectedVoucher.IsCancel = true;
                // Clearing Id after every attempt means each action needs a fresh selection before
                // it can run again.
                await ClearAsync();

                // When no session is active and the cancel returned a session, make it the active session.
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && response.Model != Guid.Empty)
                {
                    // Adopted only when no session was active, so an existing active session is
                    // never replaced.
                    ERPSettingProperty.ActiveSessionId = response.Model;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / IndexViewModel / CancelVoucherAsync", null, ex);
            }
        }

        /// <summary>
        /// Method to release a cheque receipt's reservation (release held cheque).
        /// طريقة إفراج محجوز شيك الإفادة (إطلاق الشيك المحجوز).
        /// </summary>
        private async Task SafeReleaseVoucherAsync() => await _services.SafeExcuteAsync(ReleaseVoucherAsync);
        public async Task ReleaseVoucherAsync()
        {
            if (Id == Guid.Empty || SelectedVoucher is null)
            {
                _services.DisplayMessage(Messages.SelectVoucher);
                return;
            }
            // Guards mirror VoucherGridRow.CanRelease apart from the cancelled check, which is
            // left to the server.
            if (!SelectedVoucher.IsReserved)
            {
                _services.DisplayMessage(Messages.VoucherNotReserved);
                return;
            }
            if (SelectedVoucher.IsReleased)
            {
                _services.DisplayMessage(Messages.VoucherAlreadyReleased);
                return;
            }
            if (!_services.Confirm(TranslationSource.Instance["ChequeReleaseAndCollectConfirm"]))
            {
                return;
            }
            try
            {
                Response<decimal> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    // Release passes Guid.Empty as the session and the local clock as the time,
                    // unlike hold changes, which pass the active session.
                    response = await app.Vouchers.ReleaseReservedReceiptAsync(Id, Guid.Empty, _currentUser.Id, DateTime.Now);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    await ClearAsync();
                    return;
                }
                // Release does not reset IsReserved; the row keeps showing as reserved and
                // released.
                SelectedVoucher.IsReleased = true;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / IndexViewModel / ReleaseVoucherAsync", null, ex);
            }
        }

        /// <summary>
        /// Toggle the reservation of a cheque receipt (hold ↔ release).
        /// تبديل حجز شيك الإفادة (حجز ↔ إفراج).
        /// </summary>
        private async Task SafeChangeReservationAsync() => await _services.SafeExcuteAsync(ChangeReservationAsync);
        public async Task ChangeReservationAsync()
        {
            if (Id == Guid.Empty || SelectedVoucher is null)
            {
                _services.DisplayMessage(Messages.SelectVoucher);
                return;
            }
            // CanChangeReservation is false for non-receipts, released or cancelled rows, yet the
            // same message covers all three cases.
            if (!SelectedVoucher.CanChangeReservation)
            {
                _services.DisplayMessage(Messages.CannotChangeReleasedReservation);
                return;
            }

            // The confirmation text follows the current state: a held cheque asks to release the
            // hold, a free one asks to place it.
            string noticeKey = SelectedVoucher.IsReserved ? "ChequeReleaseHoldNotice" : "ChequePlaceHoldNotice";
            if (!_services.Confirm(TranslationSource.Instance[noticeKey]))
            {
                return;
            }
            try
            {
                Response<bool> response;
                using (ERPApp app = await _services.InitializeAsync(false))
                {
                    response = await app.Vouchers.ChangeReservationAsync(Id, ERPSettingProperty.ActiveSessionId, _currentUser.Id, DateTime.Now);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    await ClearAsync();
                    return;
                }
                // The server returns the new hold state; it is used as is instead of flipping the
                // local flag.
                SelectedVoucher.IsReserved = response.Model;
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Voucher / IndexViewModel / ChangeReservationAsync", null, ex);
            }
        }

        /// <summary>
        /// AnyValue or an unlisted value maps to null, meaning no filter; Reserved is true and
        /// NotReserved is false.
        /// </summary>
        private static bool? ToReservedFilter(VoucherReservationFilter filter) => filter switch
        {
            VoucherReservationFilter.Reserved => true,
            VoucherReservationFilter.NotReserved => false,
            _ => null
        };

        /// <summary>
        /// Method to clear model.
        /// طريقة مسح النموذج.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = Guid.Empty;
            // Completes synchronously; the async signature only lets callers await it.
            await Task.CompletedTask;
        }
        /// <summary>
        /// Method to check if current user has permission to view this view 
        /// طريقة للتحقق إذا كان المستخدم الحالي لديه الصلاحية بعرض هذه الواجهة
        /// </summary>
        /// <returns></returns>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.ViewVoucher);
        }
        /// <summary>
        /// Permission to release a reserved receipt.
        /// صلاحية إفراج شيك محجوز.
        /// </summary>
        private bool CanRelease()
        {
            return _currentUser.HasPermission(EnumPermission.ReleaseVoucher);
        }
        /// <summary>
        /// Permission to toggle a receipt's reservation.
        /// صلاحية تبديل حجز الشيك.
        /// </summary>
        private bool CanChangeReservation()
        {
            return _currentUser.HasPermission(EnumPermission.ChangeVoucherReservation);
        }
    }
}
