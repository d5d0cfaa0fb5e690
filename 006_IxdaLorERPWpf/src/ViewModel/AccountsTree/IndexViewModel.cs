/*
 * View model for an accounts tree screen. It keeps a tree of nodes for display and a set of detail
 * fields for whichever node is selected. Choosing a node starts a fetch of that account's details
 * into the fields. Create, edit and delete each open a fresh app from _services.InitializeAsync,
 * call the service, and then patch the local node tree in place instead of reloading it. After a
 * successful change, ClearAsync resets the selection and the form, and the current user's
 * permissions decide which commands are enabled.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.AccountsTree;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountsTree;

public class IndexViewModel : NotifyPropertyChanged
{
    private ERPServices _services;
    public IndexViewModel(IWindow window)
    {
        // The services object is built from the hosting window and is used for app sessions,
        // messages, confirmations, error logging and clearing errors.
        _services = new ERPServices(window);
        // New is always enabled and only resets the form through ClearAsync.
        NewCommand = new RelayCommand(ClearAsync, () => true);
        // Create runs through the SafeCreateAsync wrapper, so CreateAsync is called by way of
        // _services.SafeExcuteAsync.
        CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
        EditCommand = new RelayCommand(EditAsync, CanEdit);
        DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
    }
    public RelayCommand NewCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public Guid Id { get; set; }
    private string _name;
    /// <summary>
    /// Name of the account to create under the selected node; CreateAsync sends it and ClearAsync
    /// sets it to null.
    /// </summary>
    public string Name
    {
        get => _name;
        set { _name = value; OnPropertyChange(this, nameof(Name)); }
    }
    private string _editedName;

    /// <summary>
    /// Filled from the fetched account in OnSelectedChange and sent as the new name by EditAsync,
    /// so the user edits a copy of the server value.
    /// </summary>
    public string EditedName
    {
        get => _editedName;
        set { _editedName = value; OnPropertyChange(this, nameof(EditedName)); }
    }
    private ObservableCollection<AccountsTreeNode> _accountsTreeNodes = new();
    private AccountsTreeNode _selectedAccountTree;
    private string _number;
    private AccountNature _nature;
    private AccountsTreeLevel _level;
    private string _parentName;
    private string _parentNumber;
    private bool _isEditable;

    /// <summary>
    /// Shared user instance whose permissions CanCreate, CanEdit and CanDelete check.
    /// </summary>
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    public string Number
    {
        get => _number;
        set { _number = value; OnPropertyChange(this, nameof(Number)); }
    }
    public AccountNature Nature
    {
        get => _nature;
        // StrNature is derived from Nature, so its change is raised too, letting bound text
        // refresh.
        set { _nature = value; OnPropertyChange(this, nameof(Nature)); OnPropertyChange(this, nameof(StrNature)); }
    }
    /// <summary>
    /// Maps Debtor and Creditor to localized titles; any other value yields null.
    /// </summary>
    public string StrNature
    {
        get => Nature switch
        {
            AccountNature.Debtor => Titles.Debtor,
            AccountNature.Creditor => Titles.Creditor,
            _ => null,
        };
    }

    public AccountsTreeLevel Level
    {
        get => _level;
        set { _level = value; OnPropertyChange(this, nameof(Level)); OnPropertyChange(this, nameof(StrLevel)); }
    }
    /// <summary>
    /// Covers only the first three levels. A FourthLevel account or None therefore yields null.
    /// </summary>
    public string StrLevel
    {
        get => Level switch
        {
            AccountsTreeLevel.FirstLevel => Titles.FirstLevel,
            AccountsTreeLevel.SecondLevel => Titles.SecondLevel,
            AccountsTreeLevel.ThirdLevel => Titles.ThirdLevel,
            _ => null,
        };
    }
    public string ParentName
    {
        get => _parentName;
        set { _parentName = value; OnPropertyChange(this, nameof(ParentName)); }
    }
    public string ParentNumber
    {
        get => _parentNumber;
        set { _parentNumber = value; OnPropertyChange(this, nameof(ParentNumber)); }
    }

    public ObservableCollection<AccountsTreeNode> AccountsTreeNodes
    {
        get => _accountsTreeNodes;
        set { _accountsTreeNodes = value; OnPropertyChange(this, nameof(AccountsTreeNodes)); }
    }

    public AccountsTreeNode SelectedAccountTree
    {
        get => _selectedAccountTree;
        // The selected node comes from the bound tree view; the setter both stores it and starts
        // the detail fetch.
        set
        {
            _selectedAccountTree = value;
            OnPropertyChange(this, nameof(SelectedAccountTree));
            // OnSelectedChange is started but not awaited, since GetAwaiter does not wait, so the
            // setter returns before the fetch ends. Setting null, as ClearAsync does, starts no
            // fetch.
            if (SelectedAccountTree != null)
                OnSelectedChange().GetAwaiter();
        }

    }
    public bool IsEditable
    {
        get => _isEditable;
        set { _isEditable = value; OnPropertyChange(this, nameof(IsEditable)); }
    }
    #region Functions


    /// <summary>
    /// Loads the whole tree. An invalid response shows its message and leaves the current nodes as
    /// they are, and exceptions are logged, not rethrown.
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            using var app = await _services.InitializeAsync();

            var response = await app.AccountsTree.IndexAsync();

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            ICollection<Core.Models.AccountingModels.AccountsTreeModels.OutputModel> root = response.Model;

            //Extension method
            var newNodes = await root.ToTreeViewAsync();
            // The new nodes go to Replace on the existing collection instead of being assigned to
            // AccountsTreeNodes, so the collection instance bound to the view stays the same.
            AccountsTreeNodes.Replace(newNodes);
        }
        catch (Exception ex)
        {

            _services.LogError("AccountsTree / LoadAsync ", null, ex);
        }
    }
    private bool _canExcute = true;

    /// <summary>
    /// Set false while CreateAsync runs and restored in its finally block.
    /// </summary>
    public bool CanExcute
    {
        get => _canExcute;
        set { _canExcute = value; OnPropertyChange(this, nameof(CanExcute)); }
    }
    private async Task SafeCreateAsync() => await _services.SafeExcuteAsync(CreateAsync);
    /// <summary>
    /// Creates a child account under the selected node. CanCreate allows an empty selection, so
    /// that case is met here with a message.
    /// </summary>
    private async Task CreateAsync()
    {
        var model = new InputModel();
        try
        {
            CanExcute = false;

            if (SelectedAccountTree == null)
            {
                _services.DisplayMessage(Messages.SelectAccountsTree);
                return;
            }

            // Only the name goes in the model; the parent is passed separately as
            // SelectedAccountTree.Id.
            model.Name = Name;


            Core.Shared.Response<Core.Models.AccountingModels.AccountsTreeModels.OutputModel> response;
            // The app is disposed as soon as the call returns, before the local tree is patched.
            using (var app = await _services.InitializeAsync())
            {
                response = await app.AccountsTree.CreateAsync(SelectedAccountTree.Id, model);
            }

            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            var newAccount = response.Model;

            //Find parentNode
            AccountsTreeNode node = new();
            // The parent's level gives the number of steps down from a root node. A FirstLevel
            // parent is itself a root. For a ThirdLevel parent, the root is
            // ParentAccount.ParentAccount.ParentAccount, then its child
            // ParentAccount.ParentAccount, then ParentAccount: three lookups. This needs the
            // response's ParentAccount chain filled up to the root. Levels are exclusive, so at
            // most one of these ifs runs.
            if (newAccount.ParentAccount!.Level == AccountsTreeLevel.FirstLevel)
                node = AccountsTreeNodes.Where(a => a.Id == newAccount.ParentAccount.Id).FirstOrDefault();

            if (newAccount.ParentAccount!.Level == AccountsTreeLevel.SecondLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.Id).FirstOrDefault();
            }

            if (newAccount.ParentAccount.Level == AccountsTreeLevel.ThirdLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.Id).FirstOrDefault();
            }
            if (newAccount.ParentAccount.Level == AccountsTreeLevel.FourthLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.Id).FirstOrDefault();
            }
            if (newAccount.ParentAccount.Level == AccountsTreeLevel.FifthLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == newAccount.ParentAccount.Id).FirstOrDefault();
            }

            //Add new node
            node.Childreens.Add(newAccount.ToTreeRow());
            // Children are re-sorted by Number as strings, so "10" sorts before "9". The list is
            // wrapped in a new collection and assigned back to the parent.
            var orderedNodes = node.Childreens.OrderBy(c => c.Number).ToList();

            node.Childreens = new ObservableCollection<AccountsTreeNode>(orderedNodes);
            // The parent is expanded so the new child shows, and deselected so no node stays
            // marked as selected.
            node.IsExpanded = true;
            node.IsSelected = false;

            // Resets selection and fields only after the tree has been patched.
            await ClearAsync();
        }
        catch (Exception ex)
        {
            // The log gets the input model, which holds the name set so far.
            _services.LogError("AccountsTree / CreateAsync ", model, ex);
        }
        finally { CanExcute = true; }
    }

    /// <summary>
    /// Renames the selected account. Permission is checked by CanEdit, but the selection is checked
    /// here.
    /// </summary>
    private async Task EditAsync()
    {
        if (SelectedAccountTree == null)
        {
            _services.DisplayMessage(Messages.SelectAccountsTree);
            return;
        }

        var model = new InputModel
        {
            Name = EditedName,
            ParentId =SelectedAccountTree.Id
        };

        try
        {
            using var app = await _services.InitializeAsync();

            // The account Id goes both as the first argument and in the model's ParentId.
            var response = await app.AccountsTree.EditAsync(SelectedAccountTree.Id, model);

            // The response message is shown whether or not the edit succeeded.
            _services.DisplayMessage(response);
            // On success only the local node's Name is updated from the response, and siblings are
            // not re-sorted.
            if (!response.IsValid) return;

            //Apply new changes
            SelectedAccountTree.Name = response.Model.Name;
            await ClearAsync();
        }
        catch (Exception ex)
        {

            _services.LogError("AccountsTree / EditAsync ", model, ex);
        }
    }
    /// <summary>
    /// Deletes the selected account after the user confirms, then removes its node from the tree
    /// using the same walk from the root as CreateAsync.
    /// </summary>
    private async Task DeleteAsync()
    {
        if (SelectedAccountTree == null)
        {
            _services.DisplayMessage(Messages.SelectAccountsTree);
            return;
        }

        if (!_services.Confirm(Messages.ConfirmDelete))
            return;
        // Kept in a local because the walk below reassigns it to the instance held in the tree.
        var deletedAccount = SelectedAccountTree;
        try
        {
            using var app = await _services.InitializeAsync();

            // The server deletion comes first, and the tree is changed only after a valid
            // response.
            var response = await app.AccountsTree.DeleteAsync(deletedAccount.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                deletedAccount = null;
                return;
            }

            //Remove delete node
            AccountsTreeNode node = new();
            // The branches here follow CreateAsync's walk down to the parent, then a last step finds
            // the deleted node itself among the parent's children so that Remove gets the instance
            // held in the tree, not the selected reference.
            if (deletedAccount.ParentAccount!.Level == AccountsTreeLevel.FirstLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                // Each branch searches the children of the parent node reached by the walk.
                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }

            else if (deletedAccount.ParentAccount!.Level == AccountsTreeLevel.SecondLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }

            else if (deletedAccount.ParentAccount.Level == AccountsTreeLevel.ThirdLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }
            else if (deletedAccount.ParentAccount.Level == AccountsTreeLevel.FourthLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }
            else if (deletedAccount.ParentAccount.Level == AccountsTreeLevel.FifthLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }
            else if (deletedAccount.ParentAccount.Level == AccountsTreeLevel.SixthLevel)
            {
                node = AccountsTreeNodes.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();

                node = node.Childreens.Where(a => a.Id == deletedAccount.ParentAccount.Id).FirstOrDefault();

                deletedAccount = node.Childreens.Where(p => p.Id == deletedAccount.Id).FirstOrDefault();
            }
            // Removes the matching node from the parent's children; the parent is the last node
            // reached by the walk.
            node.Childreens.Remove(deletedAccount);


            await ClearAsync();
        }
        catch (Exception ex)
        {
            // The log gets the currently selected node, not the local copy used for the walk.
            _services.LogError("AccountsTree / DeleteAsync ", SelectedAccountTree, ex);
            
        }
    }
    /// <summary>
    /// Fetches the details of the selected node and fills the form fields. An invalid response
    /// shows its message and clears the form. ClearAsync sets the selection to null, so no second
    /// fetch starts.
    /// </summary>
    private async Task OnSelectedChange()
    {
        try
        {
            using var app = await _services.InitializeAsync();

            // SelectedAccountTree is read once here. The setter only starts this method when the
            // value is not null.
            var response = await app.AccountsTree.FinAsync(SelectedAccountTree.Id);
            
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                await ClearAsync();
                return;
            }

            var account = response.Model;

            // The form is filled only from the server model, not from the tree node.
            EditedName = account.Name;
            Number = account.Number;
            Level = account.Level;
            Nature = account.Nature;

            // A root account has no parent, so both parent fields show Titles.ThereIsNo instead of
            // staying empty.
            ParentName = account.ParentAccount != null ? account.ParentAccount.Name : Titles.ThereIsNo;
            ParentNumber = account.ParentAccount != null ? account.ParentAccount.Number : Titles.ThereIsNo;

            // Whether the account may be edited comes from the server, not from the local node.
            IsEditable = account.IsEditable;
        }

        catch (Exception ex)
        {

            // The log gets the selected node's Id for context.
            _services.LogError("AccountsTree / OnSelectedChange ", SelectedAccountTree.Id, ex);
        }
    }
    /// <summary>
    /// Resets the form and the selection and clears service errors. It does all this synchronously
    /// and returns a completed task, which fits the async command signature.
    /// </summary>
    private async Task ClearAsync()
    {
        Id = default;
        Name = null;
        // The tree node is deselected before the reference is dropped, so the view does not keep
        // it highlighted.
        if (SelectedAccountTree != null)
            SelectedAccountTree.IsSelected = false;

        // Going through the property raises the change for the view, and a null value starts no
        // detail fetch.
        SelectedAccountTree = null;

        EditedName = string.Empty;
        Number = string.Empty;
        Level = AccountsTreeLevel.None;
        // Zero is the enum's default value, and StrNature is recomputed from it.
        Nature = 0;

        ParentName = string.Empty;
        ParentNumber = string.Empty;

        IsEditable = false;
        // Errors are cleared after the fields are reset.
        _services.ClearErrors();
        await Task.CompletedTask;
    }
    /// <summary>
    /// Resets the same detail fields as ClearAsync but keeps the selection, Name and Id, and leaves
    /// service errors in place.
    /// </summary>
    private async Task EditClearAsync()
    {
        EditedName = string.Empty;
        Number = string.Empty;
        Level = AccountsTreeLevel.None;
        Nature = 0;

        ParentName = string.Empty;
        ParentNumber = string.Empty;

        IsEditable = false;

        await Task.CompletedTask;
    }
    /// <summary>
    /// Creation needs the create permission. An empty selection is allowed, and otherwise the
    /// selected number must not start with "5". For example, "5101" gives false and "4102" gives
    /// true.
    /// </summary>
    private bool CanCreate()
    {
        if (!_currentUser.HasPermission(EnumPermission.CreateOrUpdateAccountsTree))
            return false;

        if (SelectedAccountTree == null)
            return true;

        // StartsWith compares only the start of the string, so any number whose first character is
        // "5" is excluded, whatever its length.
        return !SelectedAccountTree.Number.StartsWith("5");
    }
    /// <summary>
    /// Editing depends only on the permission; EditAsync checks that something is selected.
    /// </summary>
    private bool CanEdit()
    {
        return _currentUser.HasPermission(EnumPermission.EditAccountsTree);
    }
    /// <summary>
    /// Deleting depends only on the permission; DeleteAsync checks the selection and asks for
    /// confirmation.
    /// </summary>
    private bool CanDelete()
    {
        return _currentUser.HasPermission(EnumPermission.DeleteAccountsTree);
    }
    #endregion Functions

}
