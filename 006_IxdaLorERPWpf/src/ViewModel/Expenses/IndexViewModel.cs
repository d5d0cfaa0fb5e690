/*
 * Manages expense records on one form: a grid of all expenses plus Name and Classification fields
 * used to create or edit one. LoadAsync fills the grid from the preload call. Selecting a grid row
 * fetches that expense and copies its Id, Name and Classification into the fields, and ClearAsync
 * empties them again. Create, edit and delete each call the expense service, show its reply,
 * change the grid on success and then clear the form. Each of these three commands is enabled only
 * when the user has the matching permission.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Expenses;
using ExpenseClassifications = IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.Expenses;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Expenses
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private ERPServices _services;
        private ExpenseGridRow _expenseSelectRow;
        private string name;
        /// <summary>
        /// New forms start with Selling. ClearAsync does not reset it, so after a clear the last
        /// classification stays selected.
        /// </summary>
        private ExpenseClassifications.Classification classification = ExpenseClassifications.Classification.Selling;
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<ExpenseGridRow> _expenseGridRows = new ObservableCollection<ExpenseGridRow>();
        private bool _isClassificationEnable = true;
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            EditCommand = new RelayCommand(EditAsync, CanEdit);
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
        }

        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand NewCommand { get; }

        /// <summary>
        /// Id is set only when a selected expense has been loaded and returns to default on clear;
        /// CreateAsync uses it to tell a fresh form from a loaded one.
        /// </summary>
        public Guid Id { get; set; } = default;

        public ObservableCollection<ExpenseGridRow> ExpenseGridRows
        {
            get { return _expenseGridRows; }
            set
            {
                _expenseGridRows = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Selecting a row locks Classification and starts loading that expense. Setting null, as
        /// ClearAsync does, unlocks it and loads nothing.
        /// </summary>
        public ExpenseGridRow ExpenseSelectRow
        {
            get { return _expenseSelectRow; }
            set
            {
                _expenseSelectRow = value;
                OnPropertyChange();
                if (ExpenseSelectRow != null)
                {
                    IsClassificationEnable = false;
                    // OnSelectedExpenseChange is async void, so the setter returns before Id, Name
                    // and Classification are filled.
                    OnSelectedExpenseChange();
                    return;
                }
                IsClassificationEnable = true;
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChange();
            }
        }

        public ExpenseClassifications.Classification Classification
        {
            get { return classification; }
            set
            {
                classification = value;
                OnPropertyChange();
            }
        }

        public bool IsClassificationEnable
        {
            get { return _isClassificationEnable; }
            set
            {
                _isClassificationEnable = value;
                OnPropertyChange();
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var preload = await app.Expense.PreloadAsync();
                    if (!preload.IsValid)
                    {
                        _services.DisplayMessage(preload);
                        return;
                    }
                    ExpenseGridRows.Replace<ExpenseGridRow>(preload.Model.ToGridRows());
                    // The form is cleared after the grid fills, so no row is selected and the
                    // fields start empty.
                    await ClearAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Expense / LoadAsync ", null, ex);
            }
        }

        private async Task SafeCreateAsync() => await _services.SafeExcuteAsync(CreateAsync);
        private async Task CreateAsync()
        {
            // A loaded expense sets Id, so a create is never sent while the fields hold a loaded
            // record; the user must clear the form first.
            if (Id != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            var input = new InputModel
            {
                Name = Name,
                Classification = Classification,
            };

            try
            {
                Core.Shared.Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Expense.CreateAsync(input);
                }
                // The reply is shown whether it succeeded or failed; only a valid reply adds the
                // new row and clears the form.
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                ExpenseGridRows.Add(response.Model.ToGrid());
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Expense / CreateAsync ", input, ex);
            }
        }
        private async Task EditAsync()
        {
            if (ExpenseSelectRow == null)
            {
                _services.DisplayMessage(Messages.SelectExpense);
                return;
            }
            var input = new InputModel
            {
                Name = Name,
                Classification = Classification,
            };
            try
            {
                Core.Shared.Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    // The id comes from the selected row, not from Id, so the edit targets
                    // whatever row is selected when the command runs.
                    response = await app.Expense.EditAsync(ExpenseSelectRow.Id, input);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                var edit = response.Model;

                // The existing row object is updated in place from the reply, so it keeps its
                // position in the grid.
                ExpenseSelectRow.Name = edit.Name;
                ExpenseSelectRow.Classification = edit.Classification;

                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Expense / EditAsync ", input, ex);
            }
        }
        private async Task DeleteAsync()
        {
            if (ExpenseSelectRow == null)
            {
                _services.DisplayMessage(Messages.SelectExpense);
                return;
            }
            // Nothing is sent unless the user confirms.
            if (!_services.Confirm(Messages.ConfirmDelete)) return;

            try
            {
                Core.Shared.Response response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Expense.DeleteAsync(ExpenseSelectRow.Id);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                // The row is removed before ClearAsync sets ExpenseSelectRow to null, because
                // Remove needs that reference.
                ExpenseGridRows.Remove(ExpenseSelectRow);
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Expense / DeleteAsync ", ExpenseSelectRow, ex);
            }
        }
        /// <summary>
        /// Loads the selected expense into the form fields. If the lookup fails, its message is
        /// shown and the form is cleared, which also drops the selection.
        /// </summary>
        private async void OnSelectedExpenseChange()
        {
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var expense = await app.Expense.FindAsync(ExpenseSelectRow.Id);
                    if (!expense.IsValid)
                    {
                        _services.DisplayMessage(expense);
                        await ClearAsync();
                        return;
                    }
                    var details = expense.Model;
                    Id = details.Id;
                    Name = details.Name;
                    Classification = details.Classification;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Expense/ OnSelectedExpenseChange ", ExpenseSelectRow, ex);
            }
        }
        /// <summary>
        /// Resets Id to default, Name to null and the selection to null, and leaves Classification
        /// as it is. Setting ExpenseSelectRow to null already re-enables Classification, and
        /// ClearErrors on the services runs last.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = default;
            Name = null;
            ExpenseSelectRow = null;
            IsClassificationEnable = true;
            _services.ClearErrors();

            await Task.CompletedTask;
        }
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.CreateExpense);
        }
        private bool CanEdit()
        {
            return _currentUser.HasPermission(EnumPermission.EditExpense);
        }
        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.DeleteExpense);
        }
    }
}
