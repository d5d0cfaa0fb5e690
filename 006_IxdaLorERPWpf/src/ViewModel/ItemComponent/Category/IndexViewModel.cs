/*
 * A view model for a three-level category tree, where level-two categories hang under level-one
 * ones and level-three under level-two. LoadAsync fills one grid per level and a key/value list of
 * level-one categories from a single IndexAsync call. Picking a grid row loads that category by id
 * into CategoryId and the level's name field. From there the level's Edit or Delete commands act
 * on it, while Save only works once a New command has reset CategoryId to default. Every server
 * call opens a scope with _services.InitializeAsync, calls app.Category, shows the response
 * message and then patches the bound collections in place instead of reloading them. Choosing a
 * level-one entry refills ThirdCategoryRow with its children, and that list supplies the parents
 * offered for level three.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.ItemComponent.Category;
using System.Data.Common;
using IxdaLor.ERP.Core.Models;
using System.IO.Packaging;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Category
{
    /// <summary>
    /// Bound as a data context. Property changes are raised through OnPropertyChange, which is
    /// inherited from NotifyPropertyChanged.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {

        #region Prived
        /// <summary>
        /// Built once per window in the constructor. It provides the service scopes, messages,
        /// delete confirmation, error logging and the SafeExcuteAsync wrapper that every operation
        /// below relies on.
        /// </summary>
        private ERPServices _services;
        /// <summary>
        /// Taken from the shared WpfCurrentUser when the view model is created. CanCreate, CanEdit
        /// and CanDelete consult it for the command permissions.
        /// </summary>
        private readonly Application.Contracts.ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;

        /// <summary>
        /// OnThirdGridRowChange sets this to true while it assigns FirstCategorySelected and loads
        /// the child list itself. That keeps the FirstCategorySelected setter from starting a
        /// second, unawaited reload at the same time.
        /// </summary>
        private bool IsBusy;

        /// <summary>
        /// Text fields for the name being created or edited at each level. The Clear methods reset
        /// them to null.
        /// </summary>
        private string _firstName;
        private string _SecondName;
        private string _ThirdName;

        /// <summary>
        /// The current grid selection per level. Setting one to a non-null row starts loading that
        /// category into the form.
        /// </summary>
        private CategoryGridRow? _firstCategorySelectedRow;
        private CategoryGridRow? _secondCategorySelectedRow;
        private CategoryGridRow? _thirdCategorySelectedRow;

        private CategoryLevel _type;
        private CategoryLevel _selectedCategoryLevel;


        /// <summary>
        /// Grid contents per level. LoadAsync fills them with Replace, so the instances bound to
        /// the view stay the same.
        /// </summary>
        private ObservableCollection<CategoryGridRow> _firstcategoryGridRows = [];
        private ObservableCollection<CategoryGridRow> _secondCategoryGridRows = [];
        private ObservableCollection<CategoryGridRow> _thirdCategoryGridRows = [];

        /// <summary>
        /// Key/value entries for the level-one categories. They are offered as the parent when
        /// creating or editing level two, and as the grandparent when editing level three.
        /// </summary>
        private ObservableCollection<KeyValuePair> _farstCategoryRow = [];
        /// <summary>
        /// Key/value entries for the level-two categories under the chosen level-one key. They are
        /// offered as the parent for level three.
        /// </summary>
        private ObservableCollection<KeyValuePair> _thirdCategoryRow = [];

        /// <summary>
        /// Both selections start as empty instances rather than null, so reading .Key before the
        /// user picks anything does not throw.
        /// </summary>
        private KeyValuePair _farstCategorySelected = new();
        private KeyValuePair _thirdCategorySelected = new();



        #endregion

        #region Construcor


        /// <summary>
        /// Each level gets Save, Edit, Delete and New commands. Save, Edit and Delete are enabled
        /// by the user's permissions. New is always enabled because it only resets local form
        /// state. Save goes through the SafeCreate wrappers, while the edit and delete methods are
        /// bound directly.
        /// </summary>
        public IndexViewModel(IWindow form)
        {
            _services = new ERPServices(form);

            FirstSaveCommand = new RelayCommand(
                  new Func<Task>(SafeCreateFirstCategoryAsync), new Func<bool>(CanCreate));

            SecondSaveCommand = new RelayCommand(
                  new Func<Task>(SafeCreateSecondCategoryAsync), new Func<bool>(CanCreate));

            ThirdSaveCommand = new RelayCommand(
                new Func<Task>(SafeCreateThirdCategoryAsync), new Func<bool>(CanCreate));

            FirstEditCommand = new RelayCommand(
                    new Func<Task>(EditFirstCategoryAsync), new Func<bool>(CanEdit));
            SecondEditCommand = new RelayCommand(
                  new Func<Task>(EditSecondCategoryAsync), new Func<bool>(CanEdit));
            ThirdEditCommand = new RelayCommand(
                new Func<Task>(EditThirdCategoryAsync), new Func<bool>(CanEdit));

            FirstDeleteCommand = new RelayCommand(
                  new Func<Task>(DeleteFirstCategryAsync), new Func<bool>(CanDelete));

            // The New commands only clear the form. No server call and no permission check are
            // involved.
            FirstNewCommand = new RelayCommand(
                new Func<Task>(ClearFirstAsync), new Func<bool>(() => { return true; }));
            SecondNewCommand = new RelayCommand(
                new Func<Task>(ClearSecondAsync), new Func<bool>(() => { return true; }));

            SecondDeleteCommand = new RelayCommand(
                  new Func<Task>(DeleteSecondCategryAsync), new Func<bool>(CanDelete));
            ThirdDeleteCommand = new RelayCommand(
                  new Func<Task>(DeleteThirdCategryAsync), new Func<bool>(CanDelete));
            ThirdNewCommand = new RelayCommand(
                new Func<Task>(ClearThirdAsync), new Func<bool>(() => { return true; }));

        }

        #endregion

        #region Commend
        public RelayCommand FirstSaveCommand { get; }
        public RelayCommand FirstEditCommand { get; }
        public RelayCommand FirstDeleteCommand { get; }
        public RelayCommand FirstNewCommand { get; }

        public RelayCommand SecondSaveCommand { get; }
        public RelayCommand SecondEditCommand { get; }
        public RelayCommand SecondNewCommand { get; }
        public RelayCommand SecondDeleteCommand { get; }

        public RelayCommand ThirdSaveCommand { get; }
        public RelayCommand ThirdEditCommand { get; }
        public RelayCommand ThirdDeleteCommand { get; }
        public RelayCommand ThirdNewCommand { get; }
        #endregion

        #region Public
        /// <summary>
        /// The id of the category currently loaded into the form, which acts as the mode switch for
        /// every command. Default means nothing is loaded, so create is allowed and edit or delete
        /// refuse. Any other value means a row was loaded, so create refuses with the ClearForm
        /// message. The row-change handlers set it and the Clear methods reset it.
        /// </summary>
        public Guid CategoryId { get; set; }
        /// <summary>
        /// Only read here, as the parent sent by EditFirstCategoryAsync. Nothing in this class
        /// assigns it.
        /// </summary>
        public Guid ParentId { get; set; }

        public CategoryLevel SelectedCategoryLevel
        {
            get { return _selectedCategoryLevel; }
            set
            {
                _selectedCategoryLevel = value;
                OnPropertyChange(this, nameof(SelectedCategoryLevel));
            }
        }

        public ObservableCollection<KeyValuePair> FirstCategoryRow
        {
            get { return _farstCategoryRow; }
            set
            {
                _farstCategoryRow = value;
                OnPropertyChange(this, nameof(FirstCategoryRow));
            }
        }

        /// <summary>
        /// Assigning a non-null value while IsBusy is false reloads ThirdCategoryRow with that
        /// category's children. This applies to assignments made from code too:
        /// OnSecondGridRowChange triggers the reload each time it picks the parent.
        /// </summary>
        public KeyValuePair FirstCategorySelected
        {
            get { return _farstCategorySelected; }
            set
            {
                _farstCategorySelected = value;
                OnPropertyChange(this, nameof(FirstCategorySelected));

                if (FirstCategorySelected != null && !IsBusy)
                {
                    // The task is deliberately not awaited inside the setter.
                    // GetChildCategoryAsync catches and logs its own exceptions.
                    _ = GetChildCategoryAsync(FirstCategorySelected.Key);
                    IsBusy = false;
                }




            }
        }
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                OnPropertyChange(this, nameof(FirstName));
            }
        }



        public ObservableCollection<CategoryGridRow> FirstcategoryGridRows
        {
            get { return _firstcategoryGridRows; }
            set
            {
                _firstcategoryGridRows = value;
                OnPropertyChange(this, nameof(FirstcategoryGridRows));
            }
        }
        public ObservableCollection<CategoryGridRow> SecondCategoryGridRows
        {
            get { return _secondCategoryGridRows; }
            set
            {
                _secondCategoryGridRows = value;
                OnPropertyChange(this, nameof(SecondCategoryGridRows));
            }
        }
        public ObservableCollection<CategoryGridRow> ThirdCategoryGridRows
        {
            get { return _thirdCategoryGridRows; }
            set
            {
                _thirdCategoryGridRows = value;
                OnPropertyChange(this, nameof(ThirdCategoryGridRows));
            }
        }
        /// <summary>
        /// A non-null row starts OnFistGridRowChange. Null, as assigned by ClearFirstAsync, only
        /// raises the change notification.
        /// </summary>
        public CategoryGridRow? FirstCategorySelectedRow
        {
            get { return _firstCategorySelectedRow; }
            set
            {
                _firstCategorySelectedRow = value;
                OnPropertyChange(this, nameof(FirstCategorySelectedRow));
                if (FirstCategorySelectedRow != null)
                {
                    OnFistGridRowChange();
                }
            }
        }
        /// <summary>
        /// A non-null row starts OnSecondGridRowChange, which also moves FirstCategorySelected to
        /// the row's parent.
        /// </summary>
        public CategoryGridRow? SecondCategorySelectedRow
        {
            get { return _secondCategorySelectedRow; }
            set
            {
                _secondCategorySelectedRow = value;
                OnPropertyChange(this, nameof(SecondCategorySelectedRow));
                if (SecondCategorySelectedRow != null)
                {
                    OnSecondGridRowChange();
                }
            }
        }

        /// <summary>
        /// A non-null row starts OnThirdGridRowChange, which also selects the row's parent and
        /// grandparent in the two lookup lists.
        /// </summary>
        public CategoryGridRow? ThirdCategorySelectedRow
        {
            get { return _thirdCategorySelectedRow; }
            set
            {
                _thirdCategorySelectedRow = value;
                OnPropertyChange(this, nameof(SecondCategorySelectedRow));
                if (ThirdCategorySelectedRow != null)
                {
                    OnThirdGridRowChange();
                }
            }
        }

        public CategoryLevel Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChange(this, nameof(SecondCategorySelectedRow));
            }

        }
        public ObservableCollection<KeyValuePair> ThirdCategoryRow
        {
            get { return _thirdCategoryRow; }
            set
            {
                _thirdCategoryRow = value;
                OnPropertyChange(this, nameof(ThirdCategoryRow));
            }
        }
        public KeyValuePair ThirdCategorySelected
        {
            get { return _thirdCategorySelected; }
            set
            {
                _thirdCategorySelected = value;
                OnPropertyChange(this, nameof(ThirdCategorySelected));
            }
        }
        public string SecondName
        {
            get { return _SecondName; }
            set
            {
                _SecondName = value;
                OnPropertyChange(this, nameof(SecondName));
            }
        }
        public string ThirdName
        {
            get { return _ThirdName; }
            set
            {
                _ThirdName = value;
                OnPropertyChange(this, nameof(ThirdName));
            }
        }
        #endregion

        #region Task

        /// <summary>
        /// All three grids and the level-one list come from one IndexAsync round trip. The service
        /// scope is disposed before the collections are touched. An invalid response shows its
        /// message and leaves every collection unchanged. ThirdCategoryRow is not filled here; it
        /// fills once a level-one entry is selected.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<PreloadModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.IndexAsync();
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }


                // Each level uses its own row conversion. The level-one categories feed both the
                // grid and the parent lookup list.
                FirstcategoryGridRows.Replace(response.Model.FirstCategores.ToGridRow());
                SecondCategoryGridRows.Replace(response.Model.ScondCategores.ToGridSecondCategoryRow());
                ThirdCategoryGridRows.Replace(response.Model.ThirdCategores.ToGridThirdCategoryRow());
                FirstCategoryRow.Replace(response.Model.FirstCategores.ToKeyValuePaire());


            }
            catch (Exception ex)
            {
                // Exceptions are logged with an empty payload and the collections keep whatever
                // they held before.
                _services.LogError(nameof(Category) + " / " + nameof(LoadAsync) + " ", "", ex);
            }



        }

        /// <summary>
        /// Runs the create logic through _services.SafeExcuteAsync. The second and third levels use
        /// the same pattern.
        /// </summary>
        private async Task SafeCreateFirstCategoryAsync()
        {
            await _services.SafeExcuteAsync(
               () => CreateFirstCategoryAsync()
            );
        }



        /// <summary>
        /// Refuses while a category is loaded, so a selected row cannot be saved again as a new
        /// record. The parent key comes from FirstCategorySelected. On success the new category is
        /// appended to the grid and to the level-one lookup, so it can be offered as a parent for
        /// level two without reloading, and then the form is cleared.
        /// </summary>
        private async Task CreateFirstCategoryAsync()
        {
            if (CategoryId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            var model = new InputModel
            {
                Name = FirstName,
                ParentId = FirstCategorySelected.Key,
                CategoryLevel = CategoryLevel.levelOne,
            };

            try
            {



                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.CreateAsync(model);
                    // The response message is shown before the validity check, so both success and
                    // failure messages reach the user.
                    _services.DisplayMessage(response.Message);
                    if (!response.IsValid)
                    {
                        return;
                    }
                    FirstcategoryGridRows.Add(response.Model.GridRow());
                    FirstCategoryRow.Add(response.Model.KeyValuePaire());
                    await ClearFirstAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(CreateFirstCategoryAsync) + " ", model, ex);
            }
        }

        private async Task SafeCreateSecondCategoryAsync()
        {
            await _services.SafeExcuteAsync(
               () => CreateSecondCategoryAsync()
            );
        }
        /// <summary>
        /// Uses the level-one entry in FirstCategorySelected as the parent. On success the new row
        /// is added to the level-two grid and to ThirdCategoryRow, where it becomes available as a
        /// parent for level three.
        /// </summary>
        private async Task CreateSecondCategoryAsync()
        {
            if (CategoryId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            var model = new InputModel
            {
                Name = SecondName,
                ParentId = FirstCategorySelected.Key,
                CategoryLevel = CategoryLevel.SecondLevel,
            };
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.CreateAsync(model);
                    _services.DisplayMessage(response.Message);
                    if (!response.IsValid)
                    {
                        return;
                    }
                    SecondCategoryGridRows.Add(response.Model.GridSecondCategoryRow());

                    ThirdCategoryRow.Add(response.Model.KeyValuePaire());

                    await ClearSecondAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(CreateSecondCategoryAsync) + " ", model, ex);
            }
        }

        private async Task SafeCreateThirdCategoryAsync()
        {
            await _services.SafeExcuteAsync(
               () => CreateThirdCategoryAsync()
            );
        }
        /// <summary>
        /// Takes the parent from ThirdCategorySelected and falls back to an empty Guid when it is
        /// null. Level three is the deepest level, so on success only the grid gains a row and no
        /// lookup list changes.
        /// </summary>
        private async Task CreateThirdCategoryAsync()
        {
            if (CategoryId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            var model = new InputModel
            {
                Name = ThirdName,
                ParentId = ThirdCategorySelected?.Key ?? default,
                CategoryLevel = CategoryLevel.Thirdlevel,
            };

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.CreateAsync(model);
                    _services.DisplayMessage(response.Message);
                    if (!response.IsValid)
                    {
                        return;
                    }

                    ThirdCategoryGridRows.Add(response.Model.GridThirdCategoryRow());
                    await ClearThirdAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(CreateThirdCategoryAsync) + " ", model, ex);
            }
        }


        /// <summary>
        /// Requires a loaded category. Unlike the other levels, the id passed to EditAsync comes
        /// from the selected grid row rather than from CategoryId. On success the row is updated in
        /// place and its lookup entry is swapped out, so pickers show the new name, and then the
        /// form is cleared.
        /// </summary>
        private async Task EditFirstCategoryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            var model = new EditModel
            {
                Id = this.CategoryId,
                Name = FirstName,
                ParentId = ParentId,
                CategoryLevel = CategoryLevel.levelOne,

            };

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.EditAsync(FirstCategorySelectedRow!.CategorId, model);
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                    {
                        return;
                    }

                    // The grid row object is mutated in place rather than replaced. This keeps the
                    // row's position in the grid.
                    FirstCategorySelectedRow.Name = response.Model.Name;
                    FirstCategorySelectedRow.CategorId = response.Model.Id;

                    // The lookup entry is found using the id just written into the row. If no
                    // entry matches, SingleOrDefault yields null and Remove changes nothing. If
                    // two entries match, it throws and the catch block logs the error. The
                    // replacement is appended, so the renamed entry moves to the end of the picker
                    // list.
                    FirstCategoryRow.Remove(FirstCategoryRow.Where(i => i.Key == FirstCategorySelectedRow.CategorId).SingleOrDefault());
                    FirstCategoryRow.Add(response.Model.KeyValuePaire());

                    await ClearFirstAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(EditFirstCategoryAsync) + " ", model, ex);
            }
        }
        /// <summary>
        /// The parent sent to the server is the current FirstCategorySelected, so editing can also
        /// move a level-two category under a different level-one one. On success the row takes its
        /// name, id and parent name from the response. The level-two lookup entry is replaced, and
        /// the level-three rows under this category are updated as described below.
        /// </summary>
        private async Task EditSecondCategoryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            var model = new EditModel
            {
                Id = this.CategoryId,
                Name = SecondName,
                ParentId = FirstCategorySelected?.Key ?? default,
                CategoryLevel = CategoryLevel.SecondLevel,
            };

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.EditAsync(CategoryId, model);
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                    {
                        return;
                    }

                    SecondCategorySelectedRow.Name = response.Model.Name;
                    SecondCategorySelectedRow.CategorId = response.Model.Id;
                    // Requires the response model to carry its Parent, whose name becomes the
                    // row's parent label.
                    SecondCategorySelectedRow.ParntName = response.Model.Parent.Name;

                    ThirdCategoryRow.Remove(ThirdCategoryRow.Where(i => i.Key == SecondCategorySelectedRow.CategorId).SingleOrDefault());
                    ThirdCategoryRow.Add(response.Model.KeyValuePaire());

                    // Keeps the grandparent label of level-three rows in step with the edit. For
                    // example, if level-two B is moved from parent A to C, every level-three row
                    // whose ParntId equals B's id now shows C as its grandparent.
                    foreach (var item in ThirdCategoryGridRows.Where(i => i.ParntId == SecondCategorySelectedRow.CategorId))
                    {
                        item.GrindParntName = SecondCategorySelectedRow.ParntName;
                    }

                    await ClearSecondAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(EditSecondCategoryAsync) + " ", model, ex);
            }
        }
        /// <summary>
        /// Sends both the chosen level-two parent and the chosen level-one grandparent. The
        /// response model must include Parent and Parent.Parent, because their names are written
        /// into the row's parent and grandparent labels.
        /// </summary>
        private async Task EditThirdCategoryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            var model = new EditModel
            {
                Id = this.CategoryId,
                Name = ThirdName,
                ParentId = ThirdCategorySelected?.Key ?? default,
                GrindParentId = FirstCategorySelected?.Key ?? default,
                CategoryLevel = CategoryLevel.Thirdlevel,
            };

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.Category.EditAsync(CategoryId, model);
                    _services.DisplayMessage(response);
                    if (!response.IsValid)
                    {
                        return;
                    }
                    ThirdCategorySelectedRow.Name = response.Model.Name;
                    ThirdCategorySelectedRow.CategorId = response.Model.Id;
                    ThirdCategorySelectedRow.ParntName = response.Model.Parent.Name;
                    ThirdCategorySelectedRow.GrindParntName = response.Model.Parent.Parent.Name;

                    await ClearThirdAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(EditThirdCategoryAsync) + " ", model, ex);
            }
        }




        /// <summary>
        /// Requires a loaded category and a confirmed prompt; cancelling returns without any server
        /// call. The scope is closed before the UI changes. On success the category is removed from
        /// the level-one lookup and the grid, and the form is cleared.
        /// </summary>
        private async Task DeleteFirstCategryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            if (!_services.Confirm(Messages.ConfirmDelete)) { return; }

            try
            {
                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.DeleteAsync(CategoryId);
                }
                _services.DisplayMessage(response.Message);
                if (!response.IsValid)
                {
                    return;
                }
                // The lookup entry is matched by the selected row's id before that row is removed
                // from the grid and cleared.
                FirstCategoryRow.Remove(FirstCategoryRow.Where(i => i.Key == FirstCategorySelectedRow.CategorId).SingleOrDefault());
                FirstcategoryGridRows.Remove(FirstCategorySelectedRow);
                await ClearFirstAsync();
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(DeleteFirstCategryAsync) + " ", CategoryId, ex);
            }

        }

        /// <summary>
        /// Follows the same confirm, delete and message steps as the level-one delete. On success
        /// it removes the selected level-two grid row and clears the form.
        /// </summary>
        private async Task DeleteSecondCategryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            if (!_services.Confirm(Messages.ConfirmDelete)) { return; }

            try
            {
                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.DeleteAsync(CategoryId);
                }
                _services.DisplayMessage(response.Message);
                if (!response.IsValid)
                {
                    return;
                }
                SecondCategoryGridRows.Remove(SecondCategorySelectedRow);
                await ClearSecondAsync();

            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(DeleteSecondCategryAsync) + " ", CategoryId, ex);
            }


        }
        /// <summary>
        /// Follows the same flow for level three. On success it removes the selected grid row and
        /// resets the form fields.
        /// </summary>
        private async Task DeleteThirdCategryAsync()
        {
            if (CategoryId == default)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            if (!_services.Confirm(Messages.ConfirmDelete)) { return; }
            try
            {

                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.DeleteAsync(CategoryId);
                }
                _services.DisplayMessage(response.Message);
                if (!response.IsValid)
                {
                    return;
                }

                ThirdCategoryGridRows.Remove(ThirdCategorySelectedRow);

                await ClearThirdAsync();
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(DeleteThirdCategryAsync) + " ", CategoryId, ex);
            }
        }


        /// <summary>
        /// Fetches the key/value children of the given id and swaps them into ThirdCategoryRow in
        /// place. An invalid response returns silently and leaves the list as it was. It is called
        /// unawaited from the FirstCategorySelected setter and awaited from OnThirdGridRowChange.
        /// </summary>
        private async Task GetChildCategoryAsync(Guid? id)
        {
            try
            {

                Response<List<KeyValuePair>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.GetChildCategoryAsync(id);
                }
                if (!response.IsValid) { return; }
                ThirdCategoryRow.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(GetChildCategoryAsync) + " ", ThirdCategoryRow, ex);
            }

        }

        /// <summary>
        /// Declared async void because it is started from a property setter. The whole body sits in
        /// try/catch so that exceptions are logged rather than escaping where the setter cannot
        /// observe them. It loads the row's category by id and sets CategoryId and FirstName, which
        /// puts the form into edit mode. If the category is not found, the user is told and the
        /// form is cleared.
        /// </summary>
        private async void OnFistGridRowChange()
        {
            try
            {
                Response<PreloadModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.FindAsync(FirstCategorySelectedRow.CategorId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(Messages.CategoryNotFound);
                    await ClearFirstAsync();
                    return;
                }
                this.CategoryId = response.Model.Id;
                this.FirstName = response.Model.Name;
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(OnFistGridRowChange) + " ", FirstCategoryRow, ex);
            }
        }

        /// <summary>
        /// Selects the parent in the level-one list twice. The first time uses the grid row's
        /// ParntId, before the server call. The second time uses the parent id returned by
        /// FindAsync. Each assignment goes through the FirstCategorySelected setter and, when not
        /// busy, starts a child-list reload.
        /// </summary>
        private async void OnSecondGridRowChange()
        {
            try
            {
                Response<PreloadModel> response;
                FirstCategorySelected = FirstCategoryRow.Where(g => g.Key == SecondCategorySelectedRow.ParntId).FirstOrDefault();
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.FindAsync(SecondCategorySelectedRow.CategorId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(Messages.CategoryNotFound);
                    await ClearSecondAsync();
                    return;
                }
                this.CategoryId = response.Model.Id;
                this.SecondName = response.Model.Name;
                FirstCategorySelected = FirstCategoryRow.Where(i => i.Key == response.Model.Categores.ParentId).SingleOrDefault();
            }
            catch (Exception ex)
            {
                _services.LogError(nameof(Category) + " / " + nameof(OnSecondGridRowChange) + " ", FirstCategoryRow, ex);
            }
        }

        /// <summary>
        /// Loads a level-three category and then restores both pickers. The grandparent goes into
        /// FirstCategorySelected, its children are loaded, and then the parent is picked from that
        /// fresh list.
        /// </summary>
        private async void OnThirdGridRowChange()
        {

            try
            {

                // Rows without a parent name are ignored, so the form and pickers keep their
                // previous contents.
                if (ThirdCategorySelectedRow.ParntName == null)
                {
                    return;
                }
                Response<PreloadModel> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.Category.FindAsync(ThirdCategorySelectedRow.CategorId);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(Messages.CategoryNotFound);
                    await ClearThirdAsync();
                    return;
                }
                this.CategoryId = response.Model.Id;
                this.ThirdName = response.Model.Name;
                // The order matters here. IsBusy blocks the setter's own reload, and the awaited
                // GetChildCategoryAsync guarantees that ThirdCategoryRow holds the grandparent's
                // children before the parent is looked up. Selecting first would search the old
                // list.
                IsBusy = true;
                // The grandparent id comes from Categores.Parent.ParentId in the response. If no
                // level-one entry matches, FirstOrDefault yields null and the next line's .Key
                // throws into the catch block.
                FirstCategorySelected = FirstCategoryRow.Where(g => g.Key == response.Model.Categores.Parent.ParentId).FirstOrDefault();
                await GetChildCategoryAsync(FirstCategorySelected.Key);
                ThirdCategorySelected = ThirdCategoryRow.Where(g => g.Key == response.Model.Categores.ParentId).FirstOrDefault();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Resets the flag on failure. Otherwise a failed load would keep later
                // FirstCategorySelected changes from refreshing the child list.
                IsBusy = false;
                _services.LogError(nameof(Category) + " / " + nameof(OnThirdGridRowChange) + " ", ThirdCategorySelected, ex);
            }
        }

        /// <summary>
        /// Returns level one to create mode by resetting CategoryId, the name and the grid
        /// selection. Setting the row to null does not trigger a reload. The work is synchronous;
        /// awaiting the completed task only satisfies the async signature the commands expect.
        /// </summary>
        private async Task ClearFirstAsync()
        {
            this.CategoryId = default;
            this.FirstName = null;
            this.FirstCategorySelectedRow = null;
            await Task.CompletedTask;

        }

        /// <summary>
        /// Does the same for level two. The level-one picker is left as chosen, so consecutive
        /// level-two creates keep the same parent.
        /// </summary>
        private async Task ClearSecondAsync()
        {
            this.CategoryId = default;
            this.SecondName = null;
            this.SecondCategorySelectedRow = null;
            await Task.CompletedTask;

        }

        /// <summary>
        /// Resets only the id and name. ThirdCategorySelectedRow and both pickers keep their
        /// current values.
        /// </summary>
        private async Task ClearThirdAsync()
        {

            this.CategoryId = default;
            this.ThirdName = null;
            await Task.CompletedTask;

        }

        /// <summary>
        /// These permission checks are the can-execute predicates of the Save commands. CanEdit and
        /// CanDelete play the same role for the Edit and Delete commands.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ItemComponentCategoryCreate);
        }

        private bool CanEdit()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ItemComponentCategoryEdit);
        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ItemComponentCategoryDelete);
        }


        #endregion



    }
}
