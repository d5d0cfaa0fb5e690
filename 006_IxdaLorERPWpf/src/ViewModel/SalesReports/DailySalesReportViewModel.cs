/*
 * A view model for a daily sales report screen. It holds a date range, an optional department
 * filter and the grid rows. The search command turns these into a filter, sends it to the sales
 * report service and swaps in the rows it returns. Which department the filter uses depends on the
 * current user. For main-department users the department list is fetched in the background as the
 * view model is built. The clear command resets the start date and searches again, and the same
 * permission check governs both commands.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesReports
{
    public class DailySalesReportViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// A shared current-user instance decides both command permissions and how the report is
        /// scoped by department.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        #region Notify Properties

        /// <summary>
        /// Both dates start at the moment the view model is created, and they include the time of
        /// day.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private ObservableCollection<DailySalesReportModel> _reportGridRows = new ObservableCollection<DailySalesReportModel>();
        private DateTime _endDate = DateTime.Now;
        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _selectedDepartment;
        private bool _includeSubDepartments;

        #endregion
        #region Prop
        #region Visibility Properties

        public DailySalesReportViewModel()
        {
            _services = new ERPServices();
            // Both commands share CanView, so a user without the daily sales permission can
            // neither search nor clear.
            SearchCommand = new RelayCommand(GetDailySalesReportAsync, CanView);
            NewCommand = new RelayCommand(ClearAsync, CanView);

            if (_currentUser.IsMainDepartment)
            {
                // The task is discarded, so the constructor returns before the departments arrive.
                // Errors are caught inside LoadDepartmentsAsync and do not reach this call.
                _ = LoadDepartmentsAsync();
            }
        }

        /// <summary>
        /// قائمة الأقسام المتاحة للتصفية (تُحمّل فقط للمدراء)
        /// </summary>
        public ObservableCollection<KeyValuePair> Departments
        {
            get => _departments;
            set
            {
                _departments = value;
                OnPropertyChange(this, nameof(Departments));
            }
        }

        /// <summary>
        /// القسم المحدد للتصفية
        /// </summary>
        public KeyValuePair SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                _selectedDepartment = value;
                OnPropertyChange(this, nameof(SelectedDepartment));
            }
        }

        /// <summary>
        /// تضمين الأقسام الفرعية أم لا
        /// </summary>
        public bool IncludeSubDepartments
        {
            get => _includeSubDepartments;
            set
            {
                _includeSubDepartments = value;
                OnPropertyChange(this, nameof(IncludeSubDepartments));
            }
        }

        /// <summary>
        /// التحقق من كون المستخدم الحالي هو وكيل الوزارة
        /// </summary>
        public bool IsMainDepartment => _currentUser.IsMainDepartment;

        /// <summary>
        /// تحميل قائمة الأقسام من قاعدة البيانات
        /// </summary>
        private async Task LoadDepartmentsAsync()
        {
            try
            {
                Response<List<KeyValuePair>> response;
                // The service context is disposed as soon as the call returns, before the response
                // is examined.
                using (var erp = await _services.InitializeAsync())
                {
                    response = await erp.Department.IndexAsync();
                }

                // An invalid or empty response leaves the current list as it is and tells the user
                // nothing.
                if (!response.IsValid || response.Model == null) return;

                // Replace works on the existing collection rather than going through the setter,
                // so no Departments change notification is raised here.
                Departments.Replace(response.Model);
            }
            catch (Exception ex)
            {
                // Load failures are only logged; no message is displayed.
                _services.LogErrorWithoutDisplayMessage("DailySalesReport / LoadDepartmentsAsync", null, ex);
            }
        }

        public RelayCommand SearchCommand { get; }
        public RelayCommand NewCommand { get; }
        public ObservableCollection<DailySalesReportModel> ReportGridRows
        {
            get => _reportGridRows;
            set
            {
                _reportGridRows = value;
                OnPropertyChange(this, nameof(ReportGridRows));
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange(this, nameof(StartDate));
            }
        }
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChange(this, nameof(EndDate));
            }
        }
        #endregion
        #region Events

        #endregion
        #region Methods/Functions

        /// <summary>
        /// SearchCommand calls this directly, and ClearAsync calls it after resetting the start
        /// date.
        /// </summary>
        public async Task GetDailySalesReportAsync()
        {
            var model = new FilterModel
            {
                StartDate = StartDate,
                EndDate = EndDate
            };

            // إذا كان المستخدم الحالي هو وكيل الوزارة (IsMainDepartment = true)
            if (_currentUser.IsMainDepartment && SelectedDepartment != null && SelectedDepartment.Key != Guid.Empty)
            {
                // استخدام القسم المحدد من ComboBox
                model.DepartmentId = SelectedDepartment.Key;
                // Only this branch reads the sub-department flag. A main-department user who picks
                // an entry whose key is Guid.Empty skips it, and the report then goes unfiltered.
                model.IncludeSubDepartments = IncludeSubDepartments;
            }
            // إذا كان مدير قسم (IsMainDepartment = false وله DepartmentId)
            else if (!_currentUser.IsMainDepartment && _currentUser.DepartmentId.HasValue)
            {
                // عرض فقط فواتير قسم المدير
                model.DepartmentId = _currentUser.DepartmentId.Value;
            }
            // إذا لم يكن مديراً (IsMainDepartment = false ولا DepartmentId)
            // يعرض جميع الفواتير دون تصفية

            try
            {
                Response<IEnumerable<DailySalesReportModel>> response;
                using (var erp = await _services.InitializeAsync())
                {
                    response = await erp.SalesReport.GetDailySalesReportAsync(model);
                }

                // On an invalid response the service message is shown and the previous grid rows
                // are kept.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Assigning a new collection through the setter raises the ReportGridRows
                // notification, so the grid rebinds to the new rows.
                ReportGridRows = new ObservableCollection<DailySalesReportModel>(response.Model);
            }
            catch (Exception ex)
            {
                // This catch covers both the service initialisation and the report request.
                _services.LogError("DailySalesRepor / GetDailySalesReportAsync", null, ex);
            }
        }
        private async Task ClearAsync()
        {
            // Only the start date is reset to now. The end date, the selected department and the
            // sub-department flag keep their values for the search that follows.
            StartDate = DateTime.Now;
            await GetDailySalesReportAsync();
        }

        private bool CanView()
        {
            // The same check enables both SearchCommand and NewCommand.
            return _currentUser.HasPermission(EnumPermission.ReportsDailySales);
        }
        #endregion
        #endregion
    }
}
