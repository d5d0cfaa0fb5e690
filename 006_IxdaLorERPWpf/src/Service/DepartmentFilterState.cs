/*
 * A single shared instance holds the department (branch) filter used by the WPF views. For
 * main-department users, LoadAsync fetches the departments and puts an "All Branches" entry keyed
 * by Guid.Empty at the top. It then restores or sets the selection. Setting SelectedDepartment
 * also writes the choice into the logged-in session's SelectedBranchId. GetEffectiveDepartmentId
 * turns the current state into the department id used for filtering. Other users never load a list
 * and stay scoped to their own department.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.Service
{
    public sealed class DepartmentFilterState : NotifyPropertyChanged
    {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static readonly DepartmentFilterState Shared = new();

        private KeyValuePair _selectedDepartment;
        private bool _includeSubDepartments;
        /// <summary>
        /// Separates the first load, which picks the user's own department, from later reloads,
        /// which keep the current choice.
        /// </summary>
        private bool _isLoaded;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private DepartmentFilterState() { }

        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();

        public ObservableCollection<KeyValuePair> Departments
        {
            get => _departments;
            private set { _departments = value; OnPropertyChange(this, nameof(Departments)); }
        }

        public KeyValuePair SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                _selectedDepartment = value;
                PersistSelectionToSession(value);
                OnPropertyChange(this, nameof(SelectedDepartment));
            }
        }

        private void PersistSelectionToSession(KeyValuePair selection)
        {
            // Only main-department users can pick a branch, so for others the session is never
            // touched.
            if (!_currentUser.IsMainDepartment)
                return;

            // Empty Guid == "All Branches".
            var session = IxdaLorApp.ERPSettingProperty.UserLogin;
            if (session == null)
                return;

            // A null selection or the Guid.Empty entry clears SelectedBranchId.
            session.SelectedBranchId = (selection?.Key is { } key && key != Guid.Empty) ? key : null;
            IxdaLorApp.ERPSettingProperty.UserLogin = session;
        }

        public bool IncludeSubDepartments
        {
            get => _includeSubDepartments;
            set { _includeSubDepartments = value; OnPropertyChange(this, nameof(IncludeSubDepartments)); }
        }

        public bool IsMainDepartment => _currentUser.IsMainDepartment;

        public Guid? GetEffectiveDepartmentId()
        {
            // Example: a main-department user on "All Branches" gets null, meaning no department
            // filter. Any other user always gets their own DepartmentId, whatever is selected.
            if (_currentUser.IsMainDepartment)
            {
                var id = SelectedDepartment?.Key;
                return (id == null || id == Guid.Empty) ? null : id;
            }
            return _currentUser.DepartmentId;
        }

        public async Task LoadAsync(IxdaLorApp.ERPServices services)
        {
            // Non-main users keep an empty Departments list.
            if (!_currentUser.IsMainDepartment)
                return;

            try
            {
                Response<System.Collections.Generic.List<KeyValuePair>> result;
                // The app is disposed as soon as the request returns, before the result is used.
                using (IxdaLorApp.ERPApp app = await services.InitializeAsync(false))
                {
                    result = await app.Department.IndexAsync();
                }

                if (!result.IsValid || result.Model == null)
                    return;

                // The key is captured before the list is rebuilt, so the selection can be matched
                // by key against the new items.
                var prevSelection = _selectedDepartment?.Key;
                var items = new System.Collections.Generic.List<KeyValuePair>
                {
                    new KeyValuePair { Key = Guid.Empty, Value = Core.Resources.Titles.AllBranches }
                };
                items.AddRange(result.Model);

                Departments.Replace(items);

                if (!_isLoaded)
                {
                    // The assignment goes through the property, so the first selection is also
                    // persisted to the session. If no item matches, it becomes null.
                    if (_currentUser.DepartmentId != null)
                        SelectedDepartment = Departments.FirstOrDefault(d => d.Key == _currentUser.DepartmentId.Value);
                    _isLoaded = true;
                }
                else if (prevSelection != null)
                {
                    // The backing field is set directly, so a reload does not write
                    // SelectedBranchId again. A key that is no longer listed leaves the selection
                    // null.
                    _selectedDepartment = Departments.FirstOrDefault(d => d.Key == prevSelection.Value);
                    OnPropertyChange(this, nameof(SelectedDepartment));
                }
            }
            catch (Exception ex)
            {
                // Errors from initialization or the request are logged without showing the user a
                // message.
                services.LogErrorWithoutDisplayMessage("DepartmentFilterState / LoadAsync", null, ex);
            }
        }
    }
}
