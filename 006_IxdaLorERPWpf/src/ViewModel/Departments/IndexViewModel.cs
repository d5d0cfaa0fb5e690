/*
 * Runs a department management screen. It loads every department into _allDepartments, builds a
 * tree (TreeRoots) and an indented parent picker (ParentOptions) from that list, and drives one
 * edit form used to create, edit and delete departments. Department numbers are hierarchical: each
 * level appends a two-character block to its parent's number. Breadcrumbs, previews and the
 * suggested suffix therefore come from trimming or extending numbers two characters at a time.
 * Selecting a tree node copies it into the form, and choosing a parent option sets ParentNumber,
 * which refreshes the previews and suggests the next free suffix. After a successful create, edit
 * or delete the screen reloads and then clears the form, and exceptions are logged rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Departments
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built from the window; each operation opens its own application scope through
        /// InitializeAsync and disposes it with using.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// The Create, Edit and Delete commands check permissions against this shared current-user
        /// instance.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Holds top-level departments; child nodes hang off each node's Children collection. Both
        /// collections are cleared and refilled on every rebuild, never replaced, so bindings keep
        /// the same instances.
        /// </summary>
        public ObservableCollection<DepartmentNode> TreeRoots { get; } = new();
        /// <summary>
        /// After a rebuild, the first entry is the root option with a null Number, and the
        /// departments follow in ordinal number order.
        /// </summary>
        public ObservableCollection<ParentOption> ParentOptions { get; } = new();

        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);

            // New is always enabled, Create, Edit and Delete depend on the user's permissions, and
            // adding a child needs a selected node.
            NewCommand = new RelayCommand(async () => await ClearAsync(), () => true);
            CreateCommand = new RelayCommand(async () => await SafeCreateAsync(), CanCreate);
            EditCommand = new RelayCommand(async () => await EditAsync(), CanEdit);
            DeleteCommand = new RelayCommand(async () => await DeleteAsync(), CanDelete);
            AddChildOfSelectedCommand = new RelayCommand(async () => await AddChildOfSelectedAsync(), () => SelectedNode != null);
        }

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand AddChildOfSelectedCommand { get; }

        /// <summary>
        /// Non-default only while a tree node is loaded into the form: CreateAsync refuses to run
        /// then, and CanEditIsMain compares it with the current main department. Setting it raises
        /// no notification, so callers refresh CanEditIsMain themselves.
        /// </summary>
        public Guid Id { get; private set; }

        private string _name;
        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChange(this, nameof(Name)); }
        }

        private bool _isMain;
        public bool IsMain
        {
            get => _isMain;
            set { _isMain = value; OnPropertyChange(this, nameof(IsMain)); }
        }

        private string _parentNumber;
        public string ParentNumber
        {
            get => _parentNumber;
            set
            {
                _parentNumber = value;
                OnPropertyChange(this, nameof(ParentNumber));
                OnPropertyChange(this, nameof(GeneratedNumberPreview));
                OnPropertyChange(this, nameof(LevelPreview));
                OnPropertyChange(this, nameof(ParentBreadcrumb));
                // Runs after the notifications, so choosing any parent, including the root option
                // in ClearAsync, replaces NumberSuffix with a fresh suggestion.
                AutoSuggestNumberSuffix();
            }
        }

        private string _numberSuffix;
        public string NumberSuffix
        {
            get => _numberSuffix;
            set { _numberSuffix = value; OnPropertyChange(this, nameof(NumberSuffix)); OnPropertyChange(this, nameof(GeneratedNumberPreview)); }
        }

        /// <summary>
        /// Suggests the 2-digit suffix after the highest existing one among the chosen
        /// parent's children, or "01" when the parent has none yet.
        /// </summary>
        private void AutoSuggestNumberSuffix()
        {
            // A null parent means top level, where candidates are the two-character numbers.
            // Otherwise only direct children qualify: numbers exactly two characters longer that
            // start with the parent's number.
            var parent = ParentNumber ?? string.Empty;
            var last = _allDepartments
                .Where(d => d.Number != null
                            && (parent.Length == 0
                                ? d.Number.Length == 2
                                : d.Number.Length == parent.Length + 2 && d.Number.StartsWith(parent)))
                .Select(d => d.Number)
                .OrderBy(n => n, StringComparer.Ordinal)
                .LastOrDefault();

            // Example: parent "01" with children "0101" and "0103" sorts to "0103", and 3 + 1
            // gives "04"; with no children the suggestion is "01". Ordinal order matches numeric
            // order here because all candidates have the same length. int.Parse throws if the last
            // two characters are not digits.
            int candidate = last == null ? 1 : int.Parse(last[^2..]) + 1;
            NumberSuffix = candidate.ToString("D2");
        }

        private ParentOption _selectedParentOption;
        public ParentOption SelectedParentOption
        {
            get => _selectedParentOption;
            // Setting the option drives ParentNumber, which refreshes the previews and re-suggests
            // the suffix; a null option clears the parent.
            set { _selectedParentOption = value; OnPropertyChange(this, nameof(SelectedParentOption)); ParentNumber = value?.Number; }
        }

        private bool _createInventory;
        public bool CreateInventory
        {
            get => _createInventory;
            set { _createInventory = value; OnPropertyChange(this, nameof(CreateInventory)); }
        }

        private bool _createTreasury;
        public bool CreateTreasury
        {
            get => _createTreasury;
            set { _createTreasury = value; OnPropertyChange(this, nameof(CreateTreasury)); }
        }

        private bool _createCashCustomer;
        public bool CreateCashCustomer
        {
            get => _createCashCustomer;
            set { _createCashCustomer = value; OnPropertyChange(this, nameof(CreateCashCustomer)); }
        }

        private DepartmentNode _selectedNode;
        public DepartmentNode SelectedNode
        {
            get => _selectedNode;
            set
            {
                _selectedNode = value;
                OnPropertyChange(this, nameof(SelectedNode));
                OnPropertyChange(this, nameof(SelectedBreadcrumb));
                // A null value only clears the selection; the form is repopulated only for a real
                // node.
                if (value != null) OnNodeSelected(value);
            }
        }

        public string SelectedBreadcrumb => SelectedNode?.BreadcrumbPath ?? "—";
        public string LevelPreview
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ParentNumber))
                    return TranslationSource.Instance["DepartmentLevelOneRoot"];
                // If the parent number is not in the loaded list, for example before LoadAsync,
                // the preview shows "—". Otherwise the new level is one below the parent: a parent
                // on level 2 gives 3.
                var p = _allDepartments.FirstOrDefault(d => d.Number == ParentNumber);
                return p == null
                    ? "—"
                    : string.Format(TranslationSource.Instance["DepartmentLevelUnderParentFormat"], p.Level + 1, p.Name);
            }
        }
        public string GeneratedNumberPreview
        {
            get
            {
                var prefix = ParentNumber ?? string.Empty;
                // A blank suffix shows as "??" so the preview still marks where it goes; the
                // format string takes the parent prefix and the suffix.
                var suffix = string.IsNullOrWhiteSpace(NumberSuffix) ? "??" : NumberSuffix.Trim();
                return string.Format(TranslationSource.Instance["DepartmentFullNumberFormat"], prefix, suffix);
            }
        }

        /// <summary>
        /// Ancestor chain for the chosen parent. Shows "—" when there is no parent
        /// or none of its ancestors is known.
        /// </summary>
        public string ParentBreadcrumb
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ParentNumber)) return "—";
                var parts = new List<string>();
                var current = ParentNumber;
                // Walks up by cutting two characters per step and inserts each name at the front,
                // so the chain reads root first. Example: "0102" yields the name of "0102", then
                // that of "01", giving "Root › Child". The walk stops at the first number not
                // found, so only the unbroken chain nearest the parent is shown.
                while (current.Length >= 2)
                {
                    var node = _allDepartments.FirstOrDefault(d => d.Number == current);
                    if (node == null) break;
                    parts.Insert(0, node.Name ?? "");
                    // A two-character number is top level; trimming further would leave an empty
                    // string.
                    if (current.Length <= 2) break;
                    current = current[..^2];
                }
                return parts.Count == 0 ? "—" : string.Join(" › ", parts);
            }
        }

        /// <summary>
        /// True when the IsMain checkbox should be interactive. False when another
        /// department is already the main one.
        /// </summary>
        public bool CanEditIsMain
        {
            get
            {
                // Only the first department flagged as main is considered.
                var current = _allDepartments.FirstOrDefault(d => d.IsMain);
                // Editable when no main department exists or when the form holds that same
                // department, so its flag can be unset.
                return current == null || current.Id == Id;
            }
        }

        public string IsMainHint => CanEditIsMain
            ? TranslationSource.Instance["IsMainDepartmentHint"]
            : TranslationSource.Instance["MainDepartmentAlreadyExistsHint"];

        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var result = await app.Department.IndexFullAsync();
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    // A failed load shows the result's message and resets the form, leaving
                    // _allDepartments and the tree as they were.
                    await ClearAsync();
                    return;
                }
                // A null model becomes an empty list, so the rebuild and the previews never see
                // null.
                _allDepartments = result.Model ?? new List<OutputModel>();
                RebuildTreeAndLookups();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers such as CreateAsync go on to
                // ClearAsync.
                _services.LogError("Department / LoadAsync ", null, ex);
            }
        }

        private void RebuildTreeAndLookups()
        {
            TreeRoots.Clear();
            ParentOptions.Clear();
            ParentOptions.Add(new ParentOption { Number = null, Display = TranslationSource.Instance["DepartmentRootParentOption"], Level = 0 });

            // Both dictionaries are keyed by Number; ToDictionary throws if two departments share
            // a number or a number is null.
            var byNumber = _allDepartments.ToDictionary(d => d.Number);
            var nodesByNumber = _allDepartments.ToDictionary(
                d => d.Number,
                d => new DepartmentNode
                {
                    Id = d.Id,
                    Name = d.Name ?? string.Empty,
                    Number = d.Number ?? string.Empty,
                    Level = d.Level,
                    IsMain = d.IsMain,
                    ParentNumber = d.ParentNumber
                });

            // Ordinal order puts each parent before its children ("01" < "0101" < "02"), so
            // Children lists and ParentOptions come out depth-first, with each child block right
            // after its parent.
            foreach (var d in _allDepartments.OrderBy(x => x.Number, StringComparer.Ordinal))
            {
                var node = nodesByNumber[d.Number];

                // Breadcrumb: walk parents.
                var parts = new List<string>();
                var current = d.Number;
                // Unlike ParentBreadcrumb, this walk skips unknown ancestors instead of stopping,
                // and the path includes the node's own name.
                while (current.Length >= 2)
                {
                    if (byNumber.TryGetValue(current, out var parentEntry))
                        parts.Insert(0, parentEntry.Name ?? "");
                    if (current.Length <= 2) break;
                    current = current[..^2];
                }
                node.BreadcrumbPath = string.Join(" › ", parts);

                // Attach to parent OR root.
                if (string.IsNullOrEmpty(d.ParentNumber))
                {
                    // Tree placement uses the stored ParentNumber, not the number prefix. A
                    // department whose parent number is not found goes into no tree node but is
                    // still offered as a parent option.
                    TreeRoots.Add(node);
                }
                else if (nodesByNumber.TryGetValue(d.ParentNumber, out var parentNode))
                {
                    parentNode.Children.Add(node);
                }

                // The label is indented four spaces per level below one: a level-3 department
                // "010203" named X shows as eight spaces followed by "010203 — X".
                ParentOptions.Add(new ParentOption
                {
                    Number = d.Number,
                    Display = new string(' ', Math.Max(0, d.Level - 1) * 4) + d.Number + " — " + d.Name,
                    Level = d.Level
                });
            }

            // Edit-row hint depends on _allDepartments; refresh after every rebuild.
            OnPropertyChange(this, nameof(GeneratedNumberPreview));
            OnPropertyChange(this, nameof(LevelPreview));
            OnPropertyChange(this, nameof(ParentBreadcrumb));
            OnPropertyChange(this, nameof(CanEditIsMain));
            OnPropertyChange(this, nameof(IsMainHint));
        }

        /// <summary>
        /// Create runs through the services' SafeExcuteAsync wrapper; the other commands call their
        /// methods directly.
        /// </summary>
        private async Task SafeCreateAsync() => await _services.SafeExcuteAsync(CreateAsync);

        private async Task CreateAsync()
        {
            // A non-default Id means an existing department is loaded, so the user must clear the
            // form before creating.
            if (Id != default) { _services.DisplayMessage(Messages.ClearForm); return; }

            var model = new IxdaLor.ERP.Core.Models.Departments.InputModel
            {
                Name = Name,
                IsMain = IsMain,
                ParentNumber = ParentNumber,
                NumberSuffix = NumberSuffix,
                CreateInventory = CreateInventory,
                CreateTreasury = CreateTreasury,
                CreateCashCustomer = CreateCashCustomer
            };

            try
            {
                using var app = await _services.InitializeAsync();
                var result = await app.Department.CreateAsync(model);
                _services.DisplayMessage(result);
                if (!result.IsValid) return;

                // Reload before clearing: ClearAsync picks the root option from the freshly
                // rebuilt ParentOptions, and that triggers a suffix suggestion against the updated
                // list.
                await LoadAsync();
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Department / CreateAsync ", model, ex);
            }
        }

        private async Task EditAsync()
        {
            if (SelectedNode == null) { _services.DisplayMessage(Messages.SelectMeasurUnit); return; }

            // Only the name, the main flag and the parent are sent; the Create* flags are not sent
            // either.
            var model = new IxdaLor.ERP.Core.Models.Departments.InputModel
            {
                Name = Name,
                IsMain = IsMain,
                ParentNumber = ParentNumber
                // The number suffix is not sent on edit.
            };

            try
            {
                using var app = await _services.InitializeAsync();
                // The target is the selected node's Id, not the form's Id property.
                var result = await app.Department.EditAsync(SelectedNode.Id, model);
                _services.DisplayMessage(result);
                if (!result.IsValid) return;

                await LoadAsync();
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Department / EditAsync ", model, ex);
            }
        }

        private async Task DeleteAsync()
        {
            try
            {
                if (SelectedNode == null) { _services.DisplayMessage(Messages.SelectMeasurUnit); return; }
                // Nothing is sent unless the user confirms.
                if (!_services.Confirm(Messages.ConfirmDelete)) return;

                using var app = await _services.InitializeAsync();
                var result = await app.Department.DeleteAsync(SelectedNode.Id);
                _services.DisplayMessage(result);
                if (!result.IsValid) return;

                await LoadAsync();
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("Department / DeleteAsync ", SelectedNode, ex);
            }
        }

        private async Task AddChildOfSelectedAsync()
        {
            if (SelectedNode == null) return;
            // Captured before ClearAsync, which nulls SelectedNode.
            var parentNumber = SelectedNode.Number;
            await ClearAsync();
            // Choosing the option sets ParentNumber, which previews the child's level and suggests
            // the next free suffix under the parent.
            SelectedParentOption = ParentOptions.FirstOrDefault(p => p.Number == parentNumber);
        }

        private void OnNodeSelected(DepartmentNode node)
        {
            Id = node.Id;
            Name = node.Name;
            IsMain = node.IsMain;
            // This must come before the NumberSuffix assignment, because setting the option runs
            // AutoSuggestNumberSuffix and the node's own suffix then overwrites that suggestion.
            // Falls back to the root option when the parent number is null or not listed.
            SelectedParentOption = ParentOptions.FirstOrDefault(p => p.Number == node.ParentNumber)
                                   ?? ParentOptions.FirstOrDefault(p => p.Number == null);
            // Edit mode: suffix is the trailing 2-digit block of the node's existing number.
            NumberSuffix = node.Number.Length >= 2
                ? node.Number[^2..]
                : node.Number;
            // Id was assigned above without a notification, so the main-flag state is refreshed
            // here.
            OnPropertyChange(this, nameof(CanEditIsMain));
            OnPropertyChange(this, nameof(IsMainHint));
        }

        private async Task ClearAsync()
        {
            Id = default;
            Name = string.Empty;
            IsMain = false;
            CreateInventory = false;
            CreateTreasury = false;
            CreateCashCustomer = false;
            // The root option sets ParentNumber to null, so the suffix resets to the next free
            // top-level block.
            SelectedParentOption = ParentOptions.FirstOrDefault(p => p.Number == null);
            // Clear selection state: reset underlying field directly to avoid re-firing
            // OnNodeSelected (which would repopulate the form from the just-cleared SelectedNode).
            if (SelectedNode != null) SelectedNode.IsSelected = false;
            _selectedNode = null;
            // Raised by hand because the setter was bypassed.
            OnPropertyChange(this, nameof(SelectedNode));
            OnPropertyChange(this, nameof(SelectedBreadcrumb));
            OnPropertyChange(this, nameof(CanEditIsMain));
            OnPropertyChange(this, nameof(IsMainHint));
            _services.ClearErrors();
            // The work is synchronous; the method returns a Task only to fit the command lambdas
            // and the awaiting callers.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Result of the last successful load and the source for the suffix suggestion, previews
        /// and tree; empty until LoadAsync succeeds.
        /// </summary>
        private List<OutputModel> _allDepartments = new();

        /// <summary>
        /// Used as the can-execute checks of the Create, Edit and Delete commands.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.CreateDepartment);
        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditDepartment);
        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.DeleteDepartment);
    }

    /// <summary>
    /// One entry in the parent picker: Number is null for the root option, and Display is the
    /// indented label built in RebuildTreeAndLookups.
    /// </summary>
    public class ParentOption
    {
        public string Number { get; init; }
        public int Level { get; init; }
        public string Display { get; init; } = string.Empty;
    }
}
