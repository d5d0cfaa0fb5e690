/*
 * Exposes a department filter whose values are read from and written to
 * Service.DepartmentFilterState.Shared rather than kept on the instance, so every instance reports
 * the same state; setting IncludeSubDepartments also raises a change notification.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Shared
{
    public class DepartmentFilterContext : NotifyPropertyChanged
    {
        public DepartmentFilterContext(ICurrentUser currentUser, ERPServices services)
        {
        }

        public bool IsMainDepartment => Service.DepartmentFilterState.Shared.IsMainDepartment;

        public bool IncludeSubDepartments
        {
            get => Service.DepartmentFilterState.Shared.IncludeSubDepartments;
            set { Service.DepartmentFilterState.Shared.IncludeSubDepartments = value; OnPropertyChange(); }
        }

        public Guid? GetEffectiveDepartmentId() => Service.DepartmentFilterState.Shared.GetEffectiveDepartmentId();

        /// <summary>
        /// Loading finishes at once, because every value is read straight from the shared state.
        /// </summary>
        public Task LoadAsync() => Task.CompletedTask;
    }
}
