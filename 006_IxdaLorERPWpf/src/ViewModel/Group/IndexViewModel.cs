/*
 * Backs a WPF screen for managing user groups: a grid of group rows, a name box, and one bool
 * property per permission name for the checkboxes. LoadAsync fills GridRows from the group
 * service. Selecting a row fetches that group and copies its Id, Name and permission list into the
 * form, and every bool property then reads from that list. Checkbox edits add or remove their own
 * property name in PermissionsNames. Create or edit sends Name and that list to the service,
 * updates the grid and clears the form, with every service call going through ERPServices, which
 * supplies a disposable app handle per operation and shows messages or logs failures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Group;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Group
{
    /// <summary>
    /// Keeps a single form state (Id, Name, PermissionsNames, SelectedRow) that every command reads
    /// and writes. Id stays Guid.Empty until a row lookup succeeds and goes back to it on
    /// ClearAsync, and CreateAsync uses that to tell a fresh form from a loaded one.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor from the window. Each operation asks it for a new app
        /// handle with InitializeAsync and disposes that handle when the operation ends, so no
        /// handle outlives a single operation.
        /// </summary>
        private ERPServices _services;
        private string _name;
        /// <summary>
        /// Null means no group row is chosen. EditAsync and DeleteAsync refuse to run in that
        /// state, and the SelectedRow setter starts a lookup only for non-null values.
        /// </summary>
        private KeyValuePair _selectedRow;
        /// <summary>
        /// Holds the permission names of the group shown in the form and is the single source for
        /// every checkbox: bool getters read it and bool setters edit it in place. Row loads and
        /// ClearAsync replace it wholesale through the PermissionsNames setter.
        /// </summary>
        private List<string> _permissionsNames = new List<string>();
        /// <summary>
        /// Initialised here so LoadAsync and the add and remove calls in create, edit and delete
        /// always have an instance to work on; those paths change this instance rather than
        /// assigning a new one.
        /// </summary>
        private ObservableCollection<KeyValuePair> _gridRows = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// The signed-in user, used only by the command availability checks at the bottom. Ticking
        /// a flag on the group being edited does not feed into CanCreate or CanEdit, which ask this
        /// object instead.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        #endregion

        #region Commands

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand EditCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Id of the group loaded by the last successful row lookup, or Guid.Empty for a new form.
        /// Only OnRowChange and ClearAsync set it, and DeleteAsync sends it to the service.
        /// </summary>
        public Guid Id { get; private set; }
        public string Name
        {
            get => _name;
            // No equality check is made, so a change notification is raised even when the same
            // text is assigned again. The value is copied into InputModel on create and edit.
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }
        public ObservableCollection<KeyValuePair> GridRows
        {
            get => _gridRows;
            // Assigning a new collection here notifies the view. LoadAsync calls Replace on the
            // existing instance, and create, edit and delete add and remove items in it, so none
            // of those paths go through this setter.
            set
            {
                _gridRows = value;
                OnPropertyChange(this, nameof(GridRows));
            }
        }

        public KeyValuePair SelectedRow
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                OnPropertyChange(this, nameof(SelectedRow));

                // The lookup is started but not awaited: the setter returns at once while
                // OnRowChange finishes later, so Id, Name and the flags still show the previous
                // group for a moment. A null value, as assigned by ClearAsync, skips the lookup,
                // so clearing never triggers a fetch.
                if (SelectedRow != null)
                {
                    OnRowChange();
                }
            }
        }
        
        #endregion

        #region properties PermissionNames
        
        public List<string> PermissionsNames
        {
            get => _permissionsNames;
            // A wholesale swap has to refresh every checkbox, because each bool getter reads this
            // list and none of them raises its own change when the list object is replaced.
            // OnPermissionsChange does that after the list's own notification. Edits made in place
            // through ModifyPermissions do not pass through this setter.
            set
            {
                _permissionsNames = value;
                OnPropertyChange(this, nameof(PermissionsNames));
                OnPermissionsChange();
            }
        }

        #region Public access

        /// <summary>
        /// Every flag property below has this shape. The getter asks HasPermission for the
        /// property's own identifier taken from nameof. The setter passes the same string to
        /// ModifyPermissions and then notifies only this property. The identifier is therefore the
        /// permission string that is stored and sent to the service, so renaming a property changes
        /// what is saved and what is matched on read.
        /// </summary>
        public bool AddUser
        {
            get => HasPermission(nameof(AddUser));
            set
            {
                ModifyPermissions(value, nameof(AddUser));
                OnPropertyChange(this, nameof(AddUser));
            }
        }
        /// <summary>
        /// Example: with PermissionsNames ["AddUser"] this getter returns false. Setting it to true
        /// appends, giving ["AddUser", "EditUser"]. List order follows the order in which boxes
        /// were ticked, not the order of the properties.
        /// </summary>
        public bool EditUser
        {
            get => HasPermission(nameof(EditUser));
            set
            {
                ModifyPermissions(value, nameof(EditUser));
                OnPropertyChange(this, nameof(EditUser));
            }
        }
        /// <summary>
        /// Setting this to true when "DeleteUser" is already in the list still leaves a single
        /// entry, but the change notification is raised anyway, because the setter does not compare
        /// the old and new values.
        /// </summary>
        public bool DeleteUser
        {
            get => HasPermission(nameof(DeleteUser));
            set
            {
                ModifyPermissions(value, nameof(DeleteUser));
                OnPropertyChange(this, nameof(DeleteUser));
            }
        }
        public bool ViewUser
        {
            get => HasPermission(nameof(ViewUser));
            set
            {
                ModifyPermissions(value, nameof(ViewUser));
                OnPropertyChange(this, nameof(ViewUser));
            }
        }
        public bool ViewUserLog
        {
            get => HasPermission(nameof(ViewUserLog));
            set
            {
                ModifyPermissions(value, nameof(ViewUserLog));
                OnPropertyChange(this, nameof(ViewUserLog));
            }
        }
        /// <summary>
        /// These group flags describe the group being edited, not the signed-in user. Whether
        /// CreateCommand may run is decided by CanCreate through _currentUser and
        /// EnumPermission.AddGroup, not by this property.
        /// </summary>
        public bool AddGroup
        {
            get => HasPermission(nameof(AddGroup));
            set
            {
                ModifyPermissions(value, nameof(AddGroup));
                OnPropertyChange(this, nameof(AddGroup));
            }
        }
        public bool EditGroup
        {
            get => HasPermission(nameof(EditGroup));
            set
            {
                ModifyPermissions(value, nameof(EditGroup));
                OnPropertyChange(this, nameof(EditGroup));
            }
        }
        public bool DeleteGroup
        {
            get => HasPermission(nameof(DeleteGroup));
            set
            {
                ModifyPermissions(value, nameof(DeleteGroup));
                OnPropertyChange(this, nameof(DeleteGroup));
            }
        }
        public bool ViewGroup
        {
            get => HasPermission(nameof(ViewGroup));
            set
            {
                ModifyPermissions(value, nameof(ViewGroup));
                OnPropertyChange(this, nameof(ViewGroup));
            }
        }
        public bool AddItem
        {
            get => HasPermission(nameof(AddItem));
            set
            {
                ModifyPermissions(value, nameof(AddItem));
                OnPropertyChange(this, nameof(AddItem));
            }
        }
        public bool EditItem
        {
            get => HasPermission(nameof(EditItem));
            set
            {
                ModifyPermissions(value, nameof(EditItem));
                OnPropertyChange(this, nameof(EditItem));
            }
        }
        public bool DeleteItem
        {
            get => HasPermission(nameof(DeleteItem));
            set
            {
                ModifyPermissions(value, nameof(DeleteItem));
                OnPropertyChange(this, nameof(DeleteItem));
            }
        }
        public bool ViewItem
        {
            get => HasPermission(nameof(ViewItem));
            set
            {
                ModifyPermissions(value, nameof(ViewItem));
                OnPropertyChange(this, nameof(ViewItem));
            }
        }
        public bool ViewItemMovement
        {
            get => HasPermission(nameof(ViewItemMovement));
            set
            {
                ModifyPermissions(value, nameof(ViewItemMovement));
                OnPropertyChange(this, nameof(ViewItemMovement));
            }
        }
        public bool ViewItemNearFinish
        {
            get => HasPermission(nameof(ViewItemNearFinish));
            set
            {
                ModifyPermissions(value, nameof(ViewItemNearFinish));
                OnPropertyChange(this, nameof(ViewItemNearFinish));
            }
        }
        public bool AddItemDamage
        {
            get => HasPermission(nameof(AddItemDamage));
            set
            {
                ModifyPermissions(value, nameof(AddItemDamage));
                OnPropertyChange(this, nameof(AddItemDamage));
            }
        }
        public bool ViewItemDamage
        {
            get => HasPermission(nameof(ViewItemDamage));
            set
            {
                ModifyPermissions(value, nameof(ViewItemDamage));
                OnPropertyChange(this, nameof(ViewItemDamage));
            }
        }
        public bool AddCategory
        {
            get => HasPermission(nameof(AddCategory));
            set
            {
                ModifyPermissions(value, nameof(AddCategory));
                OnPropertyChange(this, nameof(AddCategory));
            }
        }
        public bool EditCategory
        {
            get => HasPermission(nameof(EditCategory));
            set
            {
                ModifyPermissions(value, nameof(EditCategory));
                OnPropertyChange(this, nameof(EditCategory));
            }
        }
        public bool DeleteCategory
        {
            get => HasPermission(nameof(DeleteCategory));
            set
            {
                ModifyPermissions(value, nameof(DeleteCategory));
                OnPropertyChange(this, nameof(DeleteCategory));
            }
        }
        public bool ViewCategory
        {
            get => HasPermission(nameof(ViewCategory));
            set
            {
                ModifyPermissions(value, nameof(ViewCategory));
                OnPropertyChange(this, nameof(ViewCategory));
            }
        }
        public bool AddMeasureUnit
        {
            get => HasPermission(nameof(AddMeasureUnit));
            set
            {
                ModifyPermissions(value, nameof(AddMeasureUnit));
                OnPropertyChange(this, nameof(AddMeasureUnit));
            }
        }
        public bool EditMeasureUnit
        {
            get => HasPermission(nameof(EditMeasureUnit));
            set
            {
                ModifyPermissions(value, nameof(EditMeasureUnit));
                OnPropertyChange(this, nameof(EditMeasureUnit));
            }
        }
        public bool DeleteMeasureUnit
        {
            get => HasPermission(nameof(DeleteMeasureUnit));
            set
            {
                ModifyPermissions(value, nameof(DeleteMeasureUnit));
                OnPropertyChange(this, nameof(DeleteMeasureUnit));
            }
        }
        public bool ViewMeasureUnit
        {
            get => HasPermission(nameof(ViewMeasureUnit));
            set
            {
                ModifyPermissions(value, nameof(ViewMeasureUnit));
                OnPropertyChange(this, nameof(ViewMeasureUnit));
            }
        }
        public bool AddTreasury
        {
            get => HasPermission(nameof(AddTreasury));
            set
            {
                ModifyPermissions(value, nameof(AddTreasury));
                OnPropertyChange(this, nameof(AddTreasury));
            }
        }
        public bool EditTreasury
        {
            get => HasPermission(nameof(EditTreasury));
            set
            {
                ModifyPermissions(value, nameof(EditTreasury));
                OnPropertyChange(this, nameof(EditTreasury));
            }
        }
        public bool DeleteTreasury
        {
            get => HasPermission(nameof(DeleteTreasury));
            set
            {
                ModifyPermissions(value, nameof(DeleteTreasury));
                OnPropertyChange(this, nameof(DeleteTreasury));
            }
        }
        public bool ViewTreasury
        {
            get => HasPermission(nameof(ViewTreasury));
            set
            {
                ModifyPermissions(value, nameof(ViewTreasury));
                OnPropertyChange(this, nameof(ViewTreasury));
            }
        }
        public bool AddInventory
        {
            get => HasPermission(nameof(AddInventory));
            set
            {
                ModifyPermissions(value, nameof(AddInventory));
                OnPropertyChange(this, nameof(AddInventory));
            }
        }
        public bool EditInventory
        {
            get => HasPermission(nameof(EditInventory));
            set
            {
                ModifyPermissions(value, nameof(EditInventory));
                OnPropertyChange(this, nameof(EditInventory));
            }
        }
        public bool DeleteInventory
        {
            get => HasPermission(nameof(DeleteInventory));
            set
            {
                ModifyPermissions(value, nameof(DeleteInventory));
                OnPropertyChange(this, nameof(DeleteInventory));
            }
        }
        public bool ViewInventory
        {
            get => HasPermission(nameof(ViewInventory));
            set
            {
                ModifyPermissions(value, nameof(ViewInventory));
                OnPropertyChange(this, nameof(ViewInventory));
            }
        }
        public bool AddInventoryMovement
        {
            get => HasPermission(nameof(AddInventoryMovement));
            set
            {
                ModifyPermissions(value, nameof(AddInventoryMovement));
                OnPropertyChange(this, nameof(AddInventoryMovement));
            }
        }
        public bool ViewInventoryMovement
        {
            get => HasPermission(nameof(ViewInventoryMovement));
            set
            {
                ModifyPermissions(value, nameof(ViewInventoryMovement));
                OnPropertyChange(this, nameof(ViewInventoryMovement));
            }
        }
        public bool AddInventoryAdjustment
        {
            get => HasPermission(nameof(AddInventoryAdjustment));
            set
            {
                ModifyPermissions(value, nameof(AddInventoryAdjustment));
                OnPropertyChange(this, nameof(AddInventoryAdjustment));
            }
        }
        public bool ViewInventoryAdjustment
        {
            get => HasPermission(nameof(ViewInventoryAdjustment));
            set
            {
                ModifyPermissions(value, nameof(ViewInventoryAdjustment));
                OnPropertyChange(this, nameof(ViewInventoryAdjustment));
            }
        }
        public bool AddSupplier
        {
            get => HasPermission(nameof(AddSupplier));
            set
            {
                ModifyPermissions(value, nameof(AddSupplier));
                OnPropertyChange(this, nameof(AddSupplier));
            }
        }
        public bool EditSupplier
        {
            get => HasPermission(nameof(EditSupplier));
            set
            {
                ModifyPermissions(value, nameof(EditSupplier));
                OnPropertyChange(this, nameof(EditSupplier));
            }
        }
        public bool DeleteSupplier
        {
            get => HasPermission(nameof(DeleteSupplier));
            set
            {
                ModifyPermissions(value, nameof(DeleteSupplier));
                OnPropertyChange(this, nameof(DeleteSupplier));
            }
        }
        public bool ViewSupplier
        {
            get => HasPermission(nameof(ViewSupplier));
            set
            {
                ModifyPermissions(value, nameof(ViewSupplier));
                OnPropertyChange(this, nameof(ViewSupplier));
            }
        }
        /// <summary>
        /// The string stored and matched is exactly the identifier as spelled here, "AddCurrecy"; a
        /// list entry spelled any other way does not turn this flag on.
        /// </summary>
        public bool AddCurrecy
        {
            get => HasPermission(nameof(AddCurrecy));
            set
            {
                ModifyPermissions(value, nameof(AddCurrecy));
                OnPropertyChange(this, nameof(AddCurrecy));
            }
        }
        public bool EditCurrecy
        {
            get => HasPermission(nameof(EditCurrecy));
            set
            {
                ModifyPermissions(value, nameof(EditCurrecy));
                OnPropertyChange(this, nameof(EditCurrecy));
            }
        }
        public bool ViewCurrecy
        {
            get => HasPermission(nameof(ViewCurrecy));
            set
            {
                ModifyPermissions(value, nameof(ViewCurrecy));
                OnPropertyChange(this, nameof(ViewCurrecy));
            }
        }
        public bool AddAccountTree
        {
            get => HasPermission(nameof(AddAccountTree));
            set
            {
                ModifyPermissions(value, nameof(AddAccountTree));
                OnPropertyChange(this, nameof(AddAccountTree));
            }
        }
        public bool EditAccountTree
        {
            get => HasPermission(nameof(EditAccountTree));
            set
            {
                ModifyPermissions(value, nameof(EditAccountTree));
                OnPropertyChange(this, nameof(EditAccountTree));
            }
        }
        public bool DeleteAccountTree
        {
            get => HasPermission(nameof(DeleteAccountTree));
            set
            {
                ModifyPermissions(value, nameof(DeleteAccountTree));
                OnPropertyChange(this, nameof(DeleteAccountTree));
            }
        }
        public bool ViewAccountTree
        {
            get => HasPermission(nameof(ViewAccountTree));
            set
            {
                ModifyPermissions(value, nameof(ViewAccountTree));
                OnPropertyChange(this, nameof(ViewAccountTree));
            }
        }
        public bool AddAccount
        {
            get => HasPermission(nameof(AddAccount));
            set
            {
                ModifyPermissions(value, nameof(AddAccount));
                OnPropertyChange(this, nameof(AddAccount));
            }
        }
        public bool EditAccount
        {
            get => HasPermission(nameof(EditAccount));
            set
            {
                ModifyPermissions(value, nameof(EditAccount));
                OnPropertyChange(this, nameof(EditAccount));
            }
        }
        public bool ViewAccount
        {
            get => HasPermission(nameof(ViewAccount));
            set
            {
                ModifyPermissions(value, nameof(ViewAccount));
                OnPropertyChange(this, nameof(ViewAccount));
            }
        }
        /// <summary>
        /// An unticked flag leaves no entry at all in the list, so a group saved with nothing
        /// ticked sends an empty PermissionNames list.
        /// </summary>
        public bool ViewAccountingReport
        {
            get => HasPermission(nameof(ViewAccountingReport));
            set
            {
                ModifyPermissions(value, nameof(ViewAccountingReport));
                OnPropertyChange(this, nameof(ViewAccountingReport));
            }
        }
        public bool ViewTrialBalance
        {
            get => HasPermission(nameof(ViewTrialBalance));
            set
            {
                ModifyPermissions(value, nameof(ViewTrialBalance));
                OnPropertyChange(this, nameof(ViewTrialBalance));
            }
        }
        public bool AddBank
        {
            get => HasPermission(nameof(AddBank));
            set
            {
                ModifyPermissions(value, nameof(AddBank));
                OnPropertyChange(this, nameof(AddBank));
            }
        }
        public bool EditBank
        {
            get => HasPermission(nameof(EditBank));
            set
            {
                ModifyPermissions(value, nameof(EditBank));
                OnPropertyChange(this, nameof(EditBank));
            }
        }
        public bool DeleteBank
        {
            get => HasPermission(nameof(DeleteBank));
            set
            {
                ModifyPermissions(value, nameof(DeleteBank));
                OnPropertyChange(this, nameof(DeleteBank));
            }
        }
        public bool ViewBank
        {
            get => HasPermission(nameof(ViewBank));
            set
            {
                ModifyPermissions(value, nameof(ViewBank));
                OnPropertyChange(this, nameof(ViewBank));
            }
        }
        public bool AddLocker
        {
            get => HasPermission(nameof(AddLocker));
            set
            {
                ModifyPermissions(value, nameof(AddLocker));
                OnPropertyChange(this, nameof(AddLocker));
            }
        }
        public bool EditLocker
        {
            get => HasPermission(nameof(EditLocker));
            set
            {
                ModifyPermissions(value, nameof(EditLocker));
                OnPropertyChange(this, nameof(EditLocker));
            }
        }
        public bool DeleteLocker
        {
            get => HasPermission(nameof(DeleteLocker));
            set
            {
                ModifyPermissions(value, nameof(DeleteLocker));
                OnPropertyChange(this, nameof(DeleteLocker));
            }
        }
        public bool ViewLocker
        {
            get => HasPermission(nameof(ViewLocker));
            set
            {
                ModifyPermissions(value, nameof(ViewLocker));
                OnPropertyChange(this, nameof(ViewLocker));
            }
        }
        public bool AddOrigenNumber
        {
            get => HasPermission(nameof(AddOrigenNumber));
            set
            {
                ModifyPermissions(value, nameof(AddOrigenNumber));
                OnPropertyChange(this, nameof(AddOrigenNumber));
            }
        }
        public bool EditOrigenNumber
        {
            get => HasPermission(nameof(EditOrigenNumber));
            set
            {
                ModifyPermissions(value, nameof(EditOrigenNumber));
                OnPropertyChange(this, nameof(EditOrigenNumber));
            }
        }
        public bool DeleteOrigenNumber
        {
            get => HasPermission(nameof(DeleteOrigenNumber));
            set
            {
                ModifyPermissions(value, nameof(DeleteOrigenNumber));
                OnPropertyChange(this, nameof(DeleteOrigenNumber));
            }
        }
        public bool ViewOrigenNumber
        {
            get => HasPermission(nameof(ViewOrigenNumber));
            set
            {
                ModifyPermissions(value, nameof(ViewOrigenNumber));
                OnPropertyChange(this, nameof(ViewOrigenNumber));
            }
        }
        public bool AddPaymentMethod
        {
            get => HasPermission(nameof(AddPaymentMethod));
            set
            {
                ModifyPermissions(value, nameof(AddPaymentMethod));
                OnPropertyChange(this, nameof(AddPaymentMethod));
            }
        }
        public bool EditPaymentMethod
        {
            get => HasPermission(nameof(EditPaymentMethod));
            set
            {
                ModifyPermissions(value, nameof(EditPaymentMethod));
                OnPropertyChange(this, nameof(EditPaymentMethod));
            }
        }
        public bool DeletePaymentMethod
        {
            get => HasPermission(nameof(DeletePaymentMethod));
            set
            {
                ModifyPermissions(value, nameof(DeletePaymentMethod));
                OnPropertyChange(this, nameof(DeletePaymentMethod));
            }
        }
        public bool ViewPaymentMethod
        {
            get => HasPermission(nameof(ViewPaymentMethod));
            set
            {
                ModifyPermissions(value, nameof(ViewPaymentMethod));
                OnPropertyChange(this, nameof(ViewPaymentMethod));
            }
        }
        public bool AddPlace
        {
            get => HasPermission(nameof(AddPlace));
            set
            {
                ModifyPermissions(value, nameof(AddPlace));
                OnPropertyChange(this, nameof(AddPlace));
            }
        }
        public bool EditPlace
        {
            get => HasPermission(nameof(EditPlace));
            set
            {
                ModifyPermissions(value, nameof(EditPlace));
                OnPropertyChange(this, nameof(EditPlace));
            }
        }
        public bool DeletePlace
        {
            get => HasPermission(nameof(DeletePlace));
            set
            {
                ModifyPermissions(value, nameof(DeletePlace));
                OnPropertyChange(this, nameof(DeletePlace));
            }
        }
        public bool ViewPlace
        {
            get => HasPermission(nameof(ViewPlace));
            set
            {
                ModifyPermissions(value, nameof(ViewPlace));
                OnPropertyChange(this, nameof(ViewPlace));
            }
        }
        public bool AddCustomer
        {
            get => HasPermission(nameof(AddCustomer));
            set
            {
                ModifyPermissions(value, nameof(AddCustomer));
                OnPropertyChange(this, nameof(AddCustomer));
            }
        }
        public bool EditCustomer
        {
            get => HasPermission(nameof(EditCustomer));
            set
            {
                ModifyPermissions(value, nameof(EditCustomer));
                OnPropertyChange(this, nameof(EditCustomer));
            }
        }
        public bool DeleteCustomer
        {
            get => HasPermission(nameof(DeleteCustomer));
            set
            {
                ModifyPermissions(value, nameof(DeleteCustomer));
                OnPropertyChange(this, nameof(DeleteCustomer));
            }
        }
        public bool ViewCustomer
        {
            get => HasPermission(nameof(ViewCustomer));
            set
            {
                ModifyPermissions(value, nameof(ViewCustomer));
                OnPropertyChange(this, nameof(ViewCustomer));
            }
        }
        public bool AddMarketer
        {
            get => HasPermission(nameof(AddMarketer));
            set
            {
                ModifyPermissions(value, nameof(AddMarketer));
                OnPropertyChange(this, nameof(AddMarketer));
            }
        }
        public bool EditMarketer
        {
            get => HasPermission(nameof(EditMarketer));
            set
            {
                ModifyPermissions(value, nameof(EditMarketer));
                OnPropertyChange(this, nameof(EditMarketer));
            }
        }
        public bool DeleteMarketer
        {
            get => HasPermission(nameof(DeleteMarketer));
            set
            {
                ModifyPermissions(value, nameof(DeleteMarketer));
                OnPropertyChange(this, nameof(DeleteMarketer));
            }
        }
        public bool ViewMarketer
        {
            get => HasPermission(nameof(ViewMarketer));
            set
            {
                ModifyPermissions(value, nameof(ViewMarketer));
                OnPropertyChange(this, nameof(ViewMarketer));
            }
        }
        public bool AddMarket
        {
            get => HasPermission(nameof(AddMarket));
            set
            {
                ModifyPermissions(value, nameof(AddMarket));
                OnPropertyChange(this, nameof(AddMarket));
            }
        }
        public bool EditMarket
        {
            get => HasPermission(nameof(EditMarket));
            set
            {
                ModifyPermissions(value, nameof(EditMarket));
                OnPropertyChange(this, nameof(EditMarket));
            }
        }
        public bool DeleteMarket
        {
            get => HasPermission(nameof(DeleteMarket));
            set
            {
                ModifyPermissions(value, nameof(DeleteMarket));
                OnPropertyChange(this, nameof(DeleteMarket));
            }
        }
        public bool ViewMarket
        {
            get => HasPermission(nameof(ViewMarket));
            set
            {
                ModifyPermissions(value, nameof(ViewMarket));
                OnPropertyChange(this, nameof(ViewMarket));
            }
        }
        public bool ViewCustomerCommission
        {
            get => HasPermission(nameof(ViewCustomerCommission));
            set
            {
                ModifyPermissions(value, nameof(ViewCustomerCommission));
                OnPropertyChange(this, nameof(ViewCustomerCommission));
            }
        }
        public bool ExchangeCustomerCommission
        {
            get => HasPermission(nameof(ExchangeCustomerCommission));
            set
            {
                ModifyPermissions(value, nameof(ExchangeCustomerCommission));
                OnPropertyChange(this, nameof(ExchangeCustomerCommission));
            }
        }
        public bool AddPurchaseInvoice
        {
            get => HasPermission(nameof(AddPurchaseInvoice));
            set
            {
                ModifyPermissions(value, nameof(AddPurchaseInvoice));
                OnPropertyChange(this, nameof(AddPurchaseInvoice));
            }
        }
        public bool ViewPurchaseInvoice
        {
            get => HasPermission(nameof(ViewPurchaseInvoice));
            set
            {
                ModifyPermissions(value, nameof(ViewPurchaseInvoice));
                OnPropertyChange(this, nameof(ViewPurchaseInvoice));
            }
        }
        /// <summary>
        /// No flag in this class implies another. Ticking AddPurchaseFirstProductos leaves this one
        /// unchanged, because each setter touches only its own name.
        /// </summary>
        public bool ViewPurchaseFirstProductos
        {
            get => HasPermission(nameof(ViewPurchaseFirstProductos));
            set
            {
                ModifyPermissions(value, nameof(ViewPurchaseFirstProductos));
                OnPropertyChange(this, nameof(ViewPurchaseFirstProductos));
            }
        }
        public bool AddPurchaseFirstProductos
        {
            get => HasPermission(nameof(AddPurchaseFirstProductos));
            set
            {
                ModifyPermissions(value, nameof(AddPurchaseFirstProductos));
                OnPropertyChange(this, nameof(AddPurchaseFirstProductos));
            }
        }
        public bool DeletePurchaseInvoice
        {
            get => HasPermission(nameof(DeletePurchaseInvoice));
            set
            {
                ModifyPermissions(value, nameof(DeletePurchaseInvoice));
                OnPropertyChange(this, nameof(DeletePurchaseInvoice));
            }
        }
        public bool AddRecoveredPurchase
        {
            get => HasPermission(nameof(AddRecoveredPurchase));
            set
            {
                ModifyPermissions(value, nameof(AddRecoveredPurchase));
                OnPropertyChange(this, nameof(AddRecoveredPurchase));
            }
        }
        public bool ViewRecoveredPurchase
        {
            get => HasPermission(nameof(ViewRecoveredPurchase));
            set
            {
                ModifyPermissions(value, nameof(ViewRecoveredPurchase));
                OnPropertyChange(this, nameof(ViewRecoveredPurchase));
            }
        }
        public bool AddSalesInvoice
        {
            get => HasPermission(nameof(AddSalesInvoice));
            set
            {
                ModifyPermissions(value, nameof(AddSalesInvoice));
                OnPropertyChange(this, nameof(AddSalesInvoice));
            }
        }
        public bool ViewSalesInvoice
        {
            get => HasPermission(nameof(ViewSalesInvoice));
            set
            {
                ModifyPermissions(value, nameof(ViewSalesInvoice));
                OnPropertyChange(this, nameof(ViewSalesInvoice));
            }
        }
        public bool CancelSalesInvoice
        {
            get => HasPermission(nameof(CancelSalesInvoice));
            set
            {
                ModifyPermissions(value, nameof(CancelSalesInvoice));
                OnPropertyChange(this, nameof(CancelSalesInvoice));
            }
        }
        public bool EditSalesInvoice
        {
            get => HasPermission(nameof(EditSalesInvoice));
            set
            {
                ModifyPermissions(value, nameof(EditSalesInvoice));
                OnPropertyChange(this, nameof(EditSalesInvoice));
            }
        }
        public bool ReissueSalesInvoice
        {
            get => HasPermission(nameof(ReissueSalesInvoice));
            set
            {
                ModifyPermissions(value, nameof(ReissueSalesInvoice));
                OnPropertyChange(this, nameof(ReissueSalesInvoice));
            }
        }
        public bool EditSalesPrice
        {
            get => HasPermission(nameof(EditSalesPrice));
            set
            {
                ModifyPermissions(value, nameof(EditSalesPrice));
                OnPropertyChange(this, nameof(EditSalesPrice));
            }
        }
        public bool OverrideMandatorySalesPrice
        {
            get => HasPermission(nameof(OverrideMandatorySalesPrice));
            set
            {
                ModifyPermissions(value, nameof(OverrideMandatorySalesPrice));
                OnPropertyChange(this, nameof(OverrideMandatorySalesPrice));
            }
        }
        /// <summary>
        /// While a row lookup is still pending, this and every other flag reads the previous
        /// group's list, because the list is replaced only when the lookup returns.
        /// </summary>
        public bool ViewItemCostColumns
        {
            get => HasPermission(nameof(ViewItemCostColumns));
            set
            {
                ModifyPermissions(value, nameof(ViewItemCostColumns));
                OnPropertyChange(this, nameof(ViewItemCostColumns));
            }
        }
        public bool AddRecoveredSales
        {
            get => HasPermission(nameof(AddRecoveredSales));
            set
            {
                ModifyPermissions(value, nameof(AddRecoveredSales));
                OnPropertyChange(this, nameof(AddRecoveredSales));
            }
        }
        public bool ViewRecoveredSales
        {
            get => HasPermission(nameof(ViewRecoveredSales));
            set
            {
                ModifyPermissions(value, nameof(ViewRecoveredSales));
                OnPropertyChange(this, nameof(ViewRecoveredSales));
            }
        }
        public bool AddVoucher
        {
            get => HasPermission(nameof(AddVoucher));
            set
            {
                ModifyPermissions(value, nameof(AddVoucher));
                OnPropertyChange(this, nameof(AddVoucher));
            }
        }
        public bool ViewVoucher
        {
            get => HasPermission(nameof(ViewVoucher));
            set
            {
                ModifyPermissions(value, nameof(ViewVoucher));
                OnPropertyChange(this, nameof(ViewVoucher));
            }
        }
        public bool DeleteVoucher
        {
            get => HasPermission(nameof(DeleteVoucher));
            set
            {
                ModifyPermissions(value, nameof(DeleteVoucher));
                OnPropertyChange(this, nameof(DeleteVoucher));
            }
        }
        public bool AddExpense
        {
            get => HasPermission(nameof(AddExpense));
            set
            {
                ModifyPermissions(value, nameof(AddExpense));
                OnPropertyChange(this, nameof(AddExpense));
            }
        }
        public bool EditExpense
        {
            get => HasPermission(nameof(EditExpense));
            set
            {
                ModifyPermissions(value, nameof(EditExpense));
                OnPropertyChange(this, nameof(EditExpense));
            }
        }
        public bool DeleteExpense
        {
            get => HasPermission(nameof(DeleteExpense));
            set
            {
                ModifyPermissions(value, nameof(DeleteExpense));
                OnPropertyChange(this, nameof(DeleteExpense));
            }
        }
        public bool ViewExpense
        {
            get => HasPermission(nameof(ViewExpense));
            set
            {
                ModifyPermissions(value, nameof(ViewExpense));
                OnPropertyChange(this, nameof(ViewExpense));
            }
        }
        public bool ViewExpirationItem
        {
            get => HasPermission(nameof(ViewExpirationItem));
            set
            {
                ModifyPermissions(value, nameof(ViewExpirationItem));
                OnPropertyChange(this, nameof(ViewExpirationItem));
            }
        }
        public bool ViewPrepareOrder
        {
            get => HasPermission(nameof(ViewPrepareOrder));
            set
            {
                ModifyPermissions(value, nameof(ViewPrepareOrder));
                OnPropertyChange(this, nameof(ViewPrepareOrder));
            }
        }
        public bool EditSetting
        {
            get => HasPermission(nameof(EditSetting));
            set
            {
                ModifyPermissions(value, nameof(EditSetting));
                OnPropertyChange(this, nameof(EditSetting));
            }
        }
        public bool ViewSetting
        {
            get => HasPermission(nameof(ViewSetting));
            set
            {
                ModifyPermissions(value, nameof(ViewSetting));
                OnPropertyChange(this, nameof(ViewSetting));
            }
        }
        public bool AddClosethefincialyear
        {
            get => HasPermission(nameof(AddClosethefincialyear));
            set
            {
                ModifyPermissions(value, nameof(AddClosethefincialyear));
                OnPropertyChange(this, nameof(AddClosethefincialyear));
            }
        }
        public bool ViewClosethefincialyear
        {
            get => HasPermission(nameof(ViewClosethefincialyear));
            set
            {
                ModifyPermissions(value, nameof(ViewClosethefincialyear));
                OnPropertyChange(this, nameof(ViewClosethefincialyear));
            }
        }
        public bool AddCalculateInventoriesPrice
        {
            get => HasPermission(nameof(AddCalculateInventoriesPrice));
            set
            {
                ModifyPermissions(value, nameof(AddCalculateInventoriesPrice));
                OnPropertyChange(this, nameof(AddCalculateInventoriesPrice));
            }
        }
        public bool ViewCalculateInventoriesPrice
        {
            get => HasPermission(nameof(ViewCalculateInventoriesPrice));
            set
            {
                ModifyPermissions(value, nameof(ViewCalculateInventoriesPrice));
                OnPropertyChange(this, nameof(ViewCalculateInventoriesPrice));
            }
        }
        public bool AddBackup
        {
            get => HasPermission(nameof(AddBackup));
            set
            {
                ModifyPermissions(value, nameof(AddBackup));
                OnPropertyChange(this, nameof(AddBackup));
            }
        }
        public bool AddRestore
        {
            get => HasPermission(nameof(AddRestore));
            set
            {
                ModifyPermissions(value, nameof(AddRestore));
                OnPropertyChange(this, nameof(AddRestore));
            }
        }
        public bool ViewBackupAndRestore
        {
            get => HasPermission(nameof(ViewBackupAndRestore));
            set
            {
                ModifyPermissions(value, nameof(ViewBackupAndRestore));
                OnPropertyChange(this, nameof(ViewBackupAndRestore));
            }
        }
        public bool AddIncomeStatment
        {
            get => HasPermission(nameof(AddIncomeStatment));
            set
            {
                ModifyPermissions(value, nameof(AddIncomeStatment));
                OnPropertyChange(this, nameof(AddIncomeStatment));
            }
        }
        public bool ViewIncomeStatment
        {
            get => HasPermission(nameof(ViewIncomeStatment));
            set
            {
                ModifyPermissions(value, nameof(ViewIncomeStatment));
                OnPropertyChange(this, nameof(ViewIncomeStatment));
            }
        }
        public bool AddStartedBalance
        {
            get => HasPermission(nameof(AddStartedBalance));
            set
            {
                ModifyPermissions(value, nameof(AddStartedBalance));
                OnPropertyChange(this, nameof(AddStartedBalance));
            }
        }
        /// <summary>
        /// Not every flag starts with Add, Edit, Delete or View. The stored string is the full
        /// identifier whatever its prefix, here "StartOrCloseSession".
        /// </summary>
        public bool StartOrCloseSession
        {
            get => HasPermission(nameof(StartOrCloseSession));
            set
            {
                ModifyPermissions(value, nameof(StartOrCloseSession));
                OnPropertyChange(this, nameof(StartOrCloseSession));
            }
        }
        public bool ViewSession
        {
            get => HasPermission(nameof(ViewSession));
            set
            {
                ModifyPermissions(value, nameof(ViewSession));
                OnPropertyChange(this, nameof(ViewSession));
            }
        }
        public bool AddItemGroup
        {
            get => HasPermission(nameof(AddItemGroup));
            set
            {
                ModifyPermissions(value, nameof(AddItemGroup));
                OnPropertyChange(this, nameof(AddItemGroup));
            }
        }
        public bool EditItemGroup
        {
            get => HasPermission(nameof(EditItemGroup));
            set
            {
                ModifyPermissions(value, nameof(EditItemGroup));
                OnPropertyChange(this, nameof(EditItemGroup));
            }
        }
        public bool DeleteItemGroup
        {
            get => HasPermission(nameof(DeleteItemGroup));
            set
            {
                ModifyPermissions(value, nameof(DeleteItemGroup));
                OnPropertyChange(this, nameof(DeleteItemGroup));
            }
        }
        public bool ViewItemGroup
        {
            get => HasPermission(nameof(ViewItemGroup));
            set
            {
                ModifyPermissions(value, nameof(ViewItemGroup));
                OnPropertyChange(this, nameof(ViewItemGroup));
            }
        }
        public bool AddFastMenu
        {
            get => HasPermission(nameof(AddFastMenu));
            set
            {
                ModifyPermissions(value, nameof(AddFastMenu));
                OnPropertyChange(this, nameof(AddFastMenu));
            }
        }
        public bool EditFastMenu
        {
            get => HasPermission(nameof(EditFastMenu));
            set
            {
                ModifyPermissions(value, nameof(EditFastMenu));
                OnPropertyChange(this, nameof(EditFastMenu));
            }
        }
        public bool DeleteFastMenu
        {
            get => HasPermission(nameof(DeleteFastMenu));
            set
            {
                ModifyPermissions(value, nameof(DeleteFastMenu));
                OnPropertyChange(this, nameof(DeleteFastMenu));
            }
        }
        public bool ViewFastMenu
        {
            get => HasPermission(nameof(ViewFastMenu));
            set
            {
                ModifyPermissions(value, nameof(ViewFastMenu));
                OnPropertyChange(this, nameof(ViewFastMenu));
            }
        }
        public bool ViewProfitReport
        {
            get => HasPermission(nameof(ViewProfitReport));
            set
            {
                ModifyPermissions(value, nameof(ViewProfitReport));
                OnPropertyChange(this, nameof(ViewProfitReport));
            }
        }
        public bool ViewDailySalesReport
        {
            get => HasPermission(nameof(ViewDailySalesReport));
            set
            {
                ModifyPermissions(value, nameof(ViewDailySalesReport));
                OnPropertyChange(this, nameof(ViewDailySalesReport));
            }
        }
        public bool AddClaimsMenu
        {
            get => HasPermission(nameof(AddClaimsMenu));
            set
            {
                ModifyPermissions(value, nameof(AddClaimsMenu));
                OnPropertyChange(this, nameof(AddClaimsMenu));
            }
        }
        public bool EditClaimsMenu
        {
            get => HasPermission(nameof(EditClaimsMenu));
            set
            {
                ModifyPermissions(value, nameof(EditClaimsMenu));
                OnPropertyChange(this, nameof(EditClaimsMenu));
            }
        }
        public bool DeleteClaimsMenu
        {
            get => HasPermission(nameof(DeleteClaimsMenu));
            set
            {
                ModifyPermissions(value, nameof(DeleteClaimsMenu));
                OnPropertyChange(this, nameof(DeleteClaimsMenu));
            }
        }
        public bool ViewClaimsMenu
        {
            get => HasPermission(nameof(ViewClaimsMenu));
            set
            {
                ModifyPermissions(value, nameof(ViewClaimsMenu));
                OnPropertyChange(this, nameof(ViewClaimsMenu));
            }
        }
        public bool ChangeStatusClaim
        {
            get => HasPermission(nameof(ChangeStatusClaim));
            set
            {
                ModifyPermissions(value, nameof(ChangeStatusClaim));
                OnPropertyChange(this, nameof(ChangeStatusClaim));
            }
        }
        public bool ChangeValueClaim
        {
            get => HasPermission(nameof(ChangeValueClaim));
            set
            {
                ModifyPermissions(value, nameof(ChangeValueClaim));
                OnPropertyChange(this, nameof(ChangeValueClaim));
            }
        }
        public bool DeleteClaim
        {
            get => HasPermission(nameof(DeleteClaim));
            set
            {
                ModifyPermissions(value, nameof(DeleteClaim));
                OnPropertyChange(this, nameof(DeleteClaim));
            }
        }
        public bool ViewValueClaim
        {
            get => HasPermission(nameof(ViewValueClaim));
            set
            {
                ModifyPermissions(value, nameof(ViewValueClaim));
                OnPropertyChange(this, nameof(ViewValueClaim));
            }
        }
        public bool MigrationClaim
        {
            get => HasPermission(nameof(MigrationClaim));
            set
            {
                ModifyPermissions(value, nameof(MigrationClaim));
                OnPropertyChange(this, nameof(MigrationClaim));
            }
        }
        public bool ViewAccountTreeReport
        {
            get => HasPermission(nameof(ViewAccountTreeReport));
            set
            {
                ModifyPermissions(value, nameof(ViewAccountTreeReport));
                OnPropertyChange(this, nameof(ViewAccountTreeReport));
            }
        }
        public bool AddShortcoming
        {
            get => HasPermission(nameof(AddShortcoming));
            set
            {
                ModifyPermissions(value, nameof(AddShortcoming));
                OnPropertyChange(this, nameof(AddShortcoming));
            }
        }
        public bool ViewShortcoming
        {
            get => HasPermission(nameof(ViewShortcoming));
            set
            {
                ModifyPermissions(value, nameof(ViewShortcoming));
                OnPropertyChange(this, nameof(ViewShortcoming));
            }
        }
        public bool AddManufacturing
        {
            get => HasPermission(nameof(AddManufacturing));
            set
            {
                ModifyPermissions(value, nameof(AddManufacturing));
                OnPropertyChange(this, nameof(AddManufacturing));
            }
        }
        public bool EditManufacturing
        {
            get => HasPermission(nameof(EditManufacturing));
            set
            {
                ModifyPermissions(value, nameof(EditManufacturing));
                OnPropertyChange(this, nameof(EditManufacturing));
            }
        }
        public bool DeleteManufacturing
        {
            get => HasPermission(nameof(DeleteManufacturing));
            set
            {
                ModifyPermissions(value, nameof(DeleteManufacturing));
                OnPropertyChange(this, nameof(DeleteManufacturing));
            }
        }
        public bool ViewManufacturing
        {
            get => HasPermission(nameof(ViewManufacturing));
            set
            {
                ModifyPermissions(value, nameof(ViewManufacturing));
                OnPropertyChange(this, nameof(ViewManufacturing));
            }
        }
        /// <summary>
        /// As a public bool property, this is picked up by the reflection scan in
        /// OnPermissionsChange without any registration, so a new flag only needs a property of
        /// this same shape.
        /// </summary>
        public bool ViewInventoryDetailAccountingHistoriesIndex
        {
            get => HasPermission(nameof(ViewInventoryDetailAccountingHistoriesIndex));
            set
            {
                ModifyPermissions(value, nameof(ViewInventoryDetailAccountingHistoriesIndex));
                OnPropertyChange(this, nameof(ViewInventoryDetailAccountingHistoriesIndex));
            }
        }


        #endregion

        
        #endregion
        /// <summary>
        /// The window is handed to ERPServices, which the other methods use for messages,
        /// confirmation, error clearing and logging. NewCommand is always available, while
        /// CreateCommand and EditCommand get the signed-in user's AddGroup and EditGroup checks as
        /// their predicates. LoadAsync is not called here, so the grid stays empty until the owner
        /// calls it.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            // SafeCreateAsync is bound instead of CreateAsync so that the create path runs inside
            // _services.SafeExcuteAsync.
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            EditCommand = new RelayCommand(EditAsync, CanEdit);
        }

        /// <summary>
        /// Fetches the group list and passes it to Replace on the existing GridRows instance. On an
        /// invalid response the message is shown and the grid keeps its current rows. Exceptions
        /// are logged with the response, which is still its default value if the failure happened
        /// before IndexAsync returned. Nothing is rethrown, so callers see a completed task either
        /// way.
        /// </summary>
        public async Task LoadAsync()
        {
            Response<List<KeyValuePair>> response = default;
            try
            {
                // The using declaration disposes the app handle when the try block ends, which
                // covers the grid update, the early return and any exception.
                using var app = await _services.InitializeAsync();
                response = await app.Group.IndexAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                GridRows.Replace(response.Model);
            }
            catch (Exception e)
            {
                _services.LogError("Group / LoadAsync ", response, e);
            }
        }
        /// <summary>
        /// Entry point for CreateCommand. It adds no logic of its own and passes CreateAsync as a
        /// delegate to _services.SafeExcuteAsync, so whatever that wrapper does around a call
        /// applies to every create.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            await _services.SafeExcuteAsync(CreateAsync);
        }
        private async Task CreateAsync()
        {
            // A loaded group has a non-empty Id, so create runs only from a cleared form. Example:
            // after a row is selected and its lookup succeeds, Id holds that group's Guid and this
            // branch returns with the ClearForm message; after NewCommand runs ClearAsync, Id is
            // Guid.Empty and the create goes ahead.
            if (Id != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            // The model carries the same List instance as PermissionsNames, not a copy. ClearAsync
            // later assigns a new list, so the list inside the sent model is left as it was.
            var model = new InputModel
            {
                Name = Name,
                PermissionNames = PermissionsNames,
            };
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Group.CreateAsync(model);
                // The response message is shown before the validity check, so the user sees both
                // success and validation messages. Only a valid response changes the grid.
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // The created group is turned into a grid row by ToComboRow and appended, so no
                // full reload is needed. Clearing afterwards resets Id, so the next create is
                // allowed.
                GridRows.Add(response.Model.ToComboRow());
                await ClearAsync();

            }
            catch (Exception e)
            {
                // The input model is logged so the failing name and permission list are recorded.
                // The form is not cleared on an exception, so the user's input stays for another
                // attempt.
                _services.LogError("Group / CreatAsync ", model, e);
            }

        }
        private async Task EditAsync()
        {
            // The edit is addressed by SelectedRow.Key, so it follows the grid selection. Id,
            // which the row lookup fills later, is not consulted here.
            if (SelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectGroup);
                return;
            }
            var model = new InputModel
            {
                Name = Name,
                PermissionNames = PermissionsNames,
            };
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Group.EditAsync(SelectedRow.Key, model);
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                // The removal must come before ClearAsync, because clearing sets SelectedRow to
                // null and the old row could no longer be named. The updated row is appended, so
                // an edited group moves to the end of the grid.
                GridRows.Remove(SelectedRow);
                GridRows.Add(response.Model);

                await ClearAsync();

            }
            catch (Exception e)
            {
                _services.LogError("Group / EditAsync ", model, e);
            }
        }
        /// <summary>
        /// Needs a selected row and a confirmed prompt before it calls the service. The delete is
        /// addressed by Id, which OnRowChange sets when the row's lookup succeeds, not by
        /// SelectedRow.Key. After a valid response the row is removed from the grid and the form is
        /// cleared.
        /// </summary>
        private async Task DeleteAsync()
        {
            try
            {
                if (SelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectGroup);
                    return;
                }

                if (!_services.Confirm(Messages.ConfirmDelete))
                {
                    return;
                }
                
                // The app handle is opened only after both checks pass, so a declined confirmation
                // returns without opening one or calling the service.
                using var app = await _services.InitializeAsync();
                var response = await app.Group.DeleteAsync(Id);
                
                _services.DisplayMessage(response);

                if (!response.IsValid)
                {
                    return;
                }

                GridRows.Remove(SelectedRow);
                await ClearAsync();
            }
            catch (Exception e)
            {
                _services.LogError("Group / DeleteAsync ", SelectedRow, e);
            }
        }

        /// <summary>
        /// Loads the selected group into the form. It is async void because a property setter
        /// starts it and cannot await. The setter does not wait for it, so its own try/catch is the
        /// place where its failures are handled and logged.
        /// </summary>
        private async void OnRowChange()
        {
            try
            {
                // The row is captured before the first await so the result can be matched to the
                // selection that started it. Example: selecting A and then B quickly starts two
                // lookups; if A's finishes last, SelectedRow is B, the references differ and A's
                // data is dropped.
                var row = SelectedRow;
                Response<OutputModel> response;
                // The handle is disposed in a block that closes before the stale-result check, so
                // it is released even when the result is thrown away.
                using (var app = await _services.InitializeAsync())
                {
                    // The null-forgiving operator holds because the setter calls this method only
                    // for non-null values, and row is a local copy that later selection changes
                    // cannot affect.
                    response = await app.Group.FindAsync(row!.Key);
                }
                // A newer selection has started its own lookup; this result belongs to an older row.
                if (!ReferenceEquals(row, SelectedRow))
                {
                    return;
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    // An invalid lookup clears the form so it does not keep showing the previous
                    // group under a new selection. ClearAsync sets SelectedRow to null, which the
                    // setter treats as no selection, so no further lookup starts.
                    await ClearAsync();
                    return;
                }

                // PermissionsNames is assigned last because its setter refreshes every bool
                // property, so all checkboxes update in one pass once Id and Name are already in
                // place. The list assigned is the response's own list, so later checkbox edits
                // change that object in place.
                Id = response.Model.Id;
                Name = response.Model.Name;
                PermissionsNames = response.Model.PermissionNames;
            }
            catch (Exception e)
            {
                // If the lookup throws, the form keeps what it showed before, and the error is
                // logged against the current SelectedRow, which may already be a newer row than
                // the one that failed.
                _services.LogError("Group / OnRowChange ", SelectedRow, e);
            }

        }
        
        private void OnPermissionsChange()
        {
            // Finds properties by reflection instead of naming each flag, so a flag property added
            // later is refreshed without changes here. The scan runs on every PermissionsNames
            // assignment, which means each row load and each clear.
            var properties = typeof(IndexViewModel).GetProperties();

            foreach (var property in properties)
            {
                // Only the type is checked, so every public bool property is notified, permission
                // flag or not, while Id, Name and the collection properties are skipped.
                if (property.PropertyType == typeof(bool))
                {
                    OnPropertyChange(this, property.Name);
                }
            }
        }
        /// <summary>
        /// Edits the current list in place without going through the PermissionsNames setter, so
        /// only the caller's single notification is raised and the other checkboxes are not
        /// refreshed. Adding is guarded against duplicates. Removal uses List.Remove, which drops
        /// the first matching entry and does nothing when the name is absent. Example: with
        /// ["ViewBank"], ModifyPermissions(true, "ViewBank") leaves the list unchanged and
        /// ModifyPermissions(false, "ViewBank") empties it.
        /// </summary>
        private void ModifyPermissions(bool value, string permissionName)
        {
            if (value)
            {
                if (!PermissionsNames.Any(p => p == permissionName))
                {
                    PermissionsNames.Add(permissionName);
                }
            }
            else
            {
                PermissionsNames.Remove(permissionName);
            }
        }
        /// <summary>
        /// Resets the form to a new, unsaved group. A new list is assigned instead of clearing the
        /// old one, so the setter refreshes every checkbox, and a list already handed to an
        /// InputModel or taken from a response is not touched. SelectedRow is set to null last, and
        /// because it is null no lookup starts. The body has no real awaits, so it finishes
        /// synchronously and returns a completed task for the command and async call sites.
        /// </summary>
        private async Task ClearAsync()
        {
            Id = default;
            Name = string.Empty;
            PermissionsNames = new List<string>();
            SelectedRow = null;
            _services.ClearErrors();
            await Task.CompletedTask;
        }
        /// <summary>
        /// A linear scan using string ==, which is ordinal and case-sensitive: with ["addbank"] in
        /// the list, AddBank reads false. Every bool getter calls this, so a full refresh costs one
        /// scan of the list per flag.
        /// </summary>
        private bool HasPermission(string permissionName) => PermissionsNames.Any(p => p == permissionName);
        /// <summary>
        /// CanCreate, CanEdit and CanDelete ask the signed-in user through EnumPermission values.
        /// They never look at PermissionsNames, which belongs to the group being edited.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.AddGroup);
        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.EditGroup);
        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.DeleteGroup);



    }
}
