/*
 * Backs the settings screen. LoadAsync copies the stored ERPSettingProperty values and the company
 * record into bindable properties. EditAsync validates those properties, saves the company record
 * through an application scope and, only when that save succeeds, writes every setting back to
 * ERPSettingProperty. Several choices appear as two complementary booleans for radio buttons, but
 * only one side of each pair is stored, and the other side is rebuilt as its negation on load. The
 * same view model also generates test data and copies rows from other SQL Server databases on the
 * same server into the current one inside a single transaction, with each data-changing command
 * checking permissions through the shared current user.
 */
using IxdaLor.ERP.Application.Requests.Settings;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.CompanyInfos;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Settings.AutoReorder;
using TalroNex.MVVM.ViewModel;
using static IxdaLor.ERP.Infrastructure.ERPDbContext;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Data.SqlClient;
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Helpers;
using IxdaLor.ERP.Infrastructure;
using System.Windows.Input;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Wpf.Service;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.Printing
{
    /// <summary>
    /// Built without arguments, so every collaborator comes from
    /// ServiceProviderHelper.ServiceProvider. That provider must already exist when the constructor
    /// runs, because it resolves services with GetRequiredService without a null check and then
    /// starts a database query.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Application facade used here for dialogs, messages, progress display, logging, image
        /// conversion, connection details and opening application scopes through InitializeAsync.
        /// </summary>
        private readonly IxdaLorApp.ERPServices _services;
        /// <summary>
        /// Only UpdateCompanySettingOnLogin uses this, sending a MediatR request instead of opening
        /// an application scope.
        /// </summary>
        private readonly IMediator _mediator;
        /// <summary>
        /// CanView, CanEdite and CanGetBackupPath all ask this shared user, so a permission
        /// reflects whoever is logged in when a command is evaluated, not when this view model was
        /// created.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        public string MachineName { get; }
        public IndexViewModel()
        {
            _services = ServiceProviderHelper.ServiceProvider.GetRequiredService<IxdaLorApp.ERPServices>();
            _mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            // EditCommand, ShowDialogCommand and GenerateTestDataCommand share the settingsEdit
            // predicate CanEdite, and EditAsync and GenerateTestDataAsync check it again
            // themselves before doing any work.
            EditCommand = new RelayCommand(SafeEditAsync, CanEdite);
            ShowDialogCommand = new RelayCommand(ShowDialogAsync, CanEdite);
            // Choosing the backup folder has its own predicate, which asks for the same
            // settingsEdit permission as saving.
            GetBackupPathCommand = new RelayCommand(GetBackupPath, CanGetBackupPath);
            GenerateTestDataCommand = new RelayCommand(SafeGenerateTestDataAsync, CanEdite);
            // Gated by CanImport, which reads the selected database, the eight import flags and
            // IsImporting. The setters of those values call UpdateCanImport so the button's
            // enabled state is re-evaluated.
            ImportFromOldDatabaseCommand = new RelayCommand(SafeImportFromOldDatabaseAsync, CanImport);

            // Falls back to Environment.MachineName when the provider is null, no
            // IMachineIdProvider is registered, or the provider returns null. The value is read
            // once here and never changes afterwards.
            MachineName = ServiceProviderHelper.ServiceProvider?.GetService<IMachineIdProvider>()?.GetMachineName()
                          ?? System.Environment.MachineName;

            // A treasury counts as bound when its id is any non-empty Guid. Both this flag and the
            // translated status text are computed once here, so a treasury bound while the screen
            // is open is not shown until a new view model is created.
            IsTreasuryBound = ERPSettingProperty.TreasuryId != Guid.Empty;
            TreasuryStatus = IsTreasuryBound
                ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TreasuryBoundStatus"]
                : IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TreasuryNotBoundStatus"];

            // Started without awaiting, so construction does not wait for SQL Server. The method
            // catches and logs its own exceptions, and OldDatabases fills in whenever the query
            // finishes.
            _ = LoadOldDatabasesAsync();
        }
        public string TreasuryStatus { get; }
        public bool IsTreasuryBound { get; }

        public RelayCommand EditCommand { get; }
        public RelayCommand ShowDialogCommand { get; }
        public RelayCommand GetBackupPathCommand { get; }
        public RelayCommand GenerateTestDataCommand { get; }
        public RelayCommand ImportFromOldDatabaseCommand { get; }
        private string _backupPath;
        private bool _printPurchaseInvoices;
        private bool _autoBackup;
        private bool _printSalesInvoices;
        private bool _mandatorySalesPrice;
        private bool _printRecoveredSales;
        private bool _printVoucherExchange;
        private bool _printVoucherReceive;
        private bool _printRecoveredPurchases;
        private bool _showRecoveredSalesItem;
        private bool _printSessionReport;
        /// <summary>
        /// Starts at one copy, the lowest value EditAsync accepts in its 1 to 10 range. LoadAsync
        /// then overwrites it with the stored value.
        /// </summary>
        private int _salesInvoicePrintCopies = 1;
        private bool _printWarehouseCopyWithSalesInvoice;
        private string _companyName;
        private BitmapImage _companyImage;
        private string _companyNote;
        private SalesInvoiceViewType _selectedSalesInvoiceViewType;
        private SalesBatchAllocationMode _selectedSalesBatchAllocationMode;
        private ItemViewType _selectedItemViewType;
        private PurchaseInvoiceViewType _selectedPurchaseInvoiceViewType;
        /// <summary>
        /// Starts at 4. This is the lowest barcode length EditAsync accepts (4 to 13) and also the
        /// value UpdateCompanySettingOnLogin writes when the stored length is zero.
        /// </summary>
        private byte _numberOfBarcode = 4;
        private bool _prudactPrice;
        private bool _marketName;
        private bool _prudactName;
        private int _profitRatioFromExcel;
        private FastMenuDisplayType _selectedFastMenuType;
        private int _minimumItemQuantity;
        private int _numberOfAlertDays;
        private ClaimsMenuViewType _claimsMenuViewType;
        /// <summary>
        /// The paper, voucher orientation, label and strip fields form complementary pairs. Only
        /// PaperA4, PaperSalesXP, VoucherPrintLandscape, IsLableBarcode and IsStrip are persisted,
        /// and each partner is set to the negation of its stored value on load.
        /// </summary>
        private bool _paperA4;
        private bool _PaperSalesXP;
        private bool _PaperSalesA5;
        private bool _paperA5;
        private bool _voucherPrintLandscape;
        private bool _voucherPrintPortrait;
        /// <summary>
        /// The recovered-sale pair works the same way: EditAsync stores only the HasValue side, and
        /// LoadAsync rebuilds the NotHasValue side as its negation.
        /// </summary>
        private bool _isRecoveredSaleHasValue;
        private bool _isRecoveredSaleNotHasValue;
        private CommissionCalculationType _commissionCalculationType;
        private CommissionDecimal _commissionDecimal;
        private decimal _commissionMarketerPercentage;
        private bool isLableBarcode = false;
        private bool isLableBarcodeA4 = false;
        private bool _isStrip = false;
        private bool _isPice = false;
        private decimal _commissionMarketPercentage;
        private decimal _commissionCustomerPercentage;
        private IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType _salesPaymentType;
        private int _beginningNumberOfBarcode;
        private int _itemNumberLength;
        private int _lengthOfDecimalPoint;
        private bool _defaultPayMethod;
        private bool showQuantityOfBoxInItem;
        private bool showBarcodeInItem;
        private bool showExpiryDateInItem;
        private bool showSecondItemPrice;
        private bool printShowHeader;
        private bool printShowNotes;
        private bool printShowBalances;
        private bool printShowBarcode;
        private bool _useLegacyProfitReportPurchaseInvoice;
        /// <summary>
        /// The automatic pricing values are saved as a group. On save the margin is checked against
        /// 0 to 1000, while the rounding value is stored without a range check.
        /// </summary>
        private bool _autoSalePricingEnabled;
        private decimal _autoSalePricingMarginPercent;
        private int _autoSalePricingRounding;

        /// <summary>
        /// Domain chooser options for the settings combo.
        /// </summary>
        public IReadOnlyList<EnumOption<ActivityDomain>> ActivityDomains { get; } =
            Enum.GetValues<ActivityDomain>()
                .Select(d => new EnumOption<ActivityDomain>(d, d.DisplayName()))
                .ToList();

        /// <summary>
        /// Switching automatic backup off also clears the folder through BackupPath, so no old path
        /// is kept while backups are disabled. Switching it back on leaves the path empty until one
        /// is picked, and EditAsync refuses to save in that state.
        /// </summary>
        public bool AutoBackup
        {
            get => _autoBackup;
            set
            {
                _autoBackup = value;
                if (!_autoBackup)
                {
                    BackupPath = string.Empty;
                }
                OnPropertyChange(this);
            }
        }

        /// <summary>
        /// Normalizes every assigned value, so a non-empty stored path always ends with a
        /// backslash, and EditAsync's length test only has to detect the empty case.
        /// </summary>
        public string BackupPath
        {
            get => _backupPath;
            set
            {
                // Traced cases: null or "" become "". "D:\Backups\" is kept as is. "D:\Backups"
                // becomes "D:\Backups\". A single character such as "D" becomes "", because only
                // values longer than one character get the separator appended.
                _backupPath = string.IsNullOrEmpty(value) ? string.Empty : value.EndsWith("\\") ? value : value.Length > 1 ? value + "\\" : string.Empty;
                OnPropertyChange(this);
            }
        }

        public bool PrintSalesInvoices
        {
            get => _printSalesInvoices;
            set { _printSalesInvoices = value; OnPropertyChange(this); }
        }

        public bool MandatorySalesPrice
        {
            get => _mandatorySalesPrice;
            set { _mandatorySalesPrice = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Saved together with the margin and rounding values, and only when the company record
        /// save in EditAsync returns a valid response.
        /// </summary>
        public bool AutoSalePricingEnabled
        {
            get => _autoSalePricingEnabled;
            set { _autoSalePricingEnabled = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// EditAsync accepts 0 to 1000 inclusive. For example, 1000.5 or -1 stops the whole save
        /// with the AutoPricingMarginRangeMessage text, and no setting is written.
        /// </summary>
        public decimal AutoSalePricingMarginPercent
        {
            get => _autoSalePricingMarginPercent;
            set { _autoSalePricingMarginPercent = value; OnPropertyChange(this); }
        }

        public int AutoSalePricingRounding
        {
            get => _autoSalePricingRounding;
            set { _autoSalePricingRounding = value; OnPropertyChange(this); }
        }

        public bool PrintPurchaseInvoices
        {
            get => _printPurchaseInvoices;
            set { _printPurchaseInvoices = value; OnPropertyChange(this); }
        }
        public bool PrintRecoveredSales
        {
            get => _printRecoveredSales;
            set { _printRecoveredSales = value; OnPropertyChange(this); }
        }
        public bool PrintRecoveredPurchases
        {
            get => _printRecoveredPurchases;
            set { _printRecoveredPurchases = value; OnPropertyChange(this); }
        }
        public bool ShowRecoveredSalesItem
        {
            get => _showRecoveredSalesItem;
            set { _showRecoveredSalesItem = value; OnPropertyChange(this); }
        }

        public bool PrintVoucherExchange
        {
            get => _printVoucherExchange;
            set { _printVoucherExchange = value; OnPropertyChange(this); }
        }

        public bool PrintVoucherReceive
        {
            get => _printVoucherReceive;
            set { _printVoucherReceive = value; OnPropertyChange(this); }
        }

        public bool PrintSessionReport
        {
            get => _printSessionReport;
            set { _printSessionReport = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// EditAsync accepts 1 to 10. For example, 0 or 11 stops the whole save with the
        /// SalesInvoicePrintCopiesRangeMessage text.
        /// </summary>
        public int SalesInvoicePrintCopies
        {
            get => _salesInvoicePrintCopies;
            set { _salesInvoicePrintCopies = value; OnPropertyChange(this); }
        }
        public bool PrintWarehouseCopyWithSalesInvoice
        {
            get => _printWarehouseCopyWithSalesInvoice;
            set { _printWarehouseCopyWithSalesInvoice = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Filled either from the stored image string through LoadBitmapImage or from the picture
        /// dialog in ShowDialogAsync. When saving, GetstringFromImage turns it back into a string
        /// for the company model.
        /// </summary>
        public BitmapImage CompanyImage
        {
            get => _companyImage;
            set { _companyImage = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Sent as the company Name in EditAsync. ERPSettingProperty.CompanyName is then taken from
        /// the saved response's model, not from this property.
        /// </summary>
        public string CompanyName
        {
            get => _companyName;
            set { _companyName = value; OnPropertyChange(this); }
        }

        private ActivityDomain _activityDomain;
        /// <summary>
        /// EditAsync stores the chosen domain before any other setting and follows it with
        /// Activity.Reload, because the four visibility properties below read the reloaded
        /// activity.
        /// </summary>
        public ActivityDomain ActivityDomain
        {
            get => _activityDomain;
            set { _activityDomain = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// These visibilities have no backing fields: each read asks the current activity whether
        /// it shows the named setting. The screen only notices a change when
        /// RaiseActivityVisibilityChanged announces them.
        /// </summary>
        public Visibility CommissionSettingsVisibility => Show("IsCommissionCalculater");
        public Visibility ExpirySettingsVisibility => Show("ShowExpiryDateInItem");
        public Visibility BarcodeSettingsVisibility => Show("BeginningNumberOfBarcode");
        public Visibility ItemSettingsVisibility => Show("itemdgrdItemName");

        /// <summary>
        /// Maps the activity's yes or no answer for a setting key to Visible or Collapsed, so
        /// hidden setting groups take up no layout space.
        /// </summary>
        private static Visibility Show(string settingKey) =>
            IxdaLorApp.Activity.ShowsSetting(settingKey)
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// Called after Activity.Reload in EditAsync. Nothing else raises change notices for the
        /// four computed properties, so without this call the screen would keep the groups of the
        /// previous domain.
        /// </summary>
        private void RaiseActivityVisibilityChanged()
        {
            OnPropertyChange(this, nameof(CommissionSettingsVisibility));
            OnPropertyChange(this, nameof(ExpirySettingsVisibility));
            OnPropertyChange(this, nameof(BarcodeSettingsVisibility));
            OnPropertyChange(this, nameof(ItemSettingsVisibility));
        }

        public string CompanyNote
        {
            get => _companyNote;
            set { _companyNote = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Stored in ERPSettingProperty as a byte and cast back on load, like the other view-type
        /// enums in this class. LoadAsync casts without checking that the byte is a defined member.
        /// </summary>
        public SalesInvoiceViewType SelectedSalesInvoiceViewType
        {
            get => _selectedSalesInvoiceViewType;
            set { _selectedSalesInvoiceViewType = value; OnPropertyChange(this); }
        }

        public SalesBatchAllocationMode SelectedSalesBatchAllocationMode
        {
            get => _selectedSalesBatchAllocationMode;
            set { _selectedSalesBatchAllocationMode = value; OnPropertyChange(this); }
        }

        public ItemViewType SelectedItemViewType
        {
            get => _selectedItemViewType;
            set { _selectedItemViewType = value; OnPropertyChange(this); }
        }

        public PurchaseInvoiceViewType SelectedPurchaseInvoiceViewType
        {
            get => _selectedPurchaseInvoiceViewType;
            set { _selectedPurchaseInvoiceViewType = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Typed as a byte, so the binding cannot hold values outside 0 to 255. EditAsync further
        /// limits it to 4 through 13.
        /// </summary>
        public byte NumberOfBarcode
        {
            get => _numberOfBarcode;
            set { _numberOfBarcode = value; OnPropertyChange(this); }
        }

        public bool PrudactPrice
        {
            get => _prudactPrice;
            set { _prudactPrice = value; OnPropertyChange(this); }
        }

        public bool MarketName
        {
            get => _marketName;
            set { _marketName = value; OnPropertyChange(this); }
        }

        public bool PrudactName
        {
            get => _prudactName;
            set { _prudactName = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Saved as entered; EditAsync applies no range check to this value.
        /// </summary>
        public int ProfitRatioFromExcel
        {
            get => _profitRatioFromExcel;
            set { _profitRatioFromExcel = value; OnPropertyChange(this); }
        }

        public FastMenuDisplayType SelectedFastMenuType
        {
            get => _selectedFastMenuType;
            set { _selectedFastMenuType = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Saved as entered, like NumberOfAlertDays; EditAsync applies no range check to either.
        /// </summary>
        public int MinimumItemQuantity
        {
            get => _minimumItemQuantity;
            set { _minimumItemQuantity = value; OnPropertyChange(this); }
        }

        public int NumberOfAlertDays
        {
            get => _numberOfAlertDays;
            set { _numberOfAlertDays = value; OnPropertyChange(this); }
        }
        public ClaimsMenuViewType ClaimsMenuViewType
        {
            get => _claimsMenuViewType;
            set { _claimsMenuViewType = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Only this side of the A4/A5 pair is persisted. When PaperA4 is stored as true, LoadAsync
        /// sets PaperA4 true and PaperA5 false, so exactly one radio button is checked.
        /// </summary>
        public bool PaperA4
        {
            get => _paperA4;
            set { _paperA4 = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Never persisted; LoadAsync rebuilds it as the negation of the stored PaperSalesXP.
        /// </summary>
        public bool PaperSalesA5
        {
            get => _PaperSalesA5;
            set { _PaperSalesA5 = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// The persisted side of the sales paper pair, written to ERPSettingProperty.PaperSalesXP
        /// by EditAsync.
        /// </summary>
        public bool PaperSalesXP
        {
            get => _PaperSalesXP;
            set { _PaperSalesXP = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// The persisted side of the label pair. IsLableBarcodeA4 is never stored and is rebuilt as
        /// its negation on load.
        /// </summary>
        public bool IsLableBarcode
        {
            get => isLableBarcode;
            set { isLableBarcode = value; OnPropertyChange(this); }
        }
        public bool IsLableBarcodeA4
        {
            get => isLableBarcodeA4;
            set { isLableBarcodeA4 = value; OnPropertyChange(this); }
        }
        public bool ShowBarcodeInItem
        {
            get => showBarcodeInItem;
            set { showBarcodeInItem = value; OnPropertyChange(this); }
        }

        public bool PrintShowHeader
        {
            get => printShowHeader;
            set { printShowHeader = value; OnPropertyChange(this); }
        }
        public bool PrintShowNotes
        {
            get => printShowNotes;
            set { printShowNotes = value; OnPropertyChange(this); }
        }
        public bool PrintShowBalances
        {
            get => printShowBalances;
            set { printShowBalances = value; OnPropertyChange(this); }
        }
        public bool PrintShowBarcode
        {
            get => printShowBarcode;
            set { printShowBarcode = value; OnPropertyChange(this); }
        }
        public bool UseLegacyProfitReportPurchaseInvoice
        {
            get => _useLegacyProfitReportPurchaseInvoice;
            set { _useLegacyProfitReportPurchaseInvoice = value; OnPropertyChange(this); }
        }
        public bool ShowQuantityOfBoxInItem
        {
            get => showQuantityOfBoxInItem;
            set { showQuantityOfBoxInItem = value; OnPropertyChange(this); }
        }
        public bool ShowExpiryDateInItem
        {
            get => showExpiryDateInItem;
            set { showExpiryDateInItem = value; OnPropertyChange(this); }
        }
        public bool ShowSecondItemPrice
        {
            get => showSecondItemPrice;
            set { showSecondItemPrice = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// The persisted side of the strip/piece pair. IsPice is rebuilt on load as the negation of
        /// the stored IsStrip.
        /// </summary>
        public bool IsStrip
        {
            get => _isStrip;
            set { _isStrip = value; OnPropertyChange(this); }
        }
        public bool IsPice
        {
            get => _isPice;
            set { _isPice = value; OnPropertyChange(this); }
        }
        public bool PaperA5
        {
            get => _paperA5;
            set { _paperA5 = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// The persisted side of the voucher orientation pair. VoucherPrintPortrait is rebuilt on
        /// load as its negation.
        /// </summary>
        public bool VoucherPrintLandscape
        {
            get => _voucherPrintLandscape;
            set { _voucherPrintLandscape = value; OnPropertyChange(this); }
        }
        public bool VoucherPrintPortrait
        {
            get => _voucherPrintPortrait;
            set { _voucherPrintPortrait = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Written to ERPSettingProperty.IsRecoveredSaleHasValue by EditAsync, and its partner
        /// below is loaded as the negation of the same stored flag.
        /// </summary>
        public bool IsRecoveredSaleHasValue
        {
            get => _isRecoveredSaleHasValue;
            set { _isRecoveredSaleHasValue = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Besides its own notice, this setter raises a notice for IsCommissionVisibility, so views
        /// bound to that property re-read its current value.
        /// </summary>
        public bool IsRecoveredSaleNotHasValue
        {
            get => _isRecoveredSaleNotHasValue;
            set
            {
                _isRecoveredSaleNotHasValue = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(IsCommissionVisibility));
            }
        }
        private bool _isCommissionCalculaterNotHasValue;
        private bool _isCommissionCalculaterHasValue;

        /// <summary>
        /// Sets IsCommissionVisibility by writing its backing field directly instead of going
        /// through its setter, then raises both notices. For example, loading a stored true makes
        /// the commission section visible. This is the side EditAsync persists as
        /// IsCommissionCalculater.
        /// </summary>
        public bool IsCommissionCalculaterHasValue
        {
            get => _isCommissionCalculaterHasValue;
            set
            {
                _isCommissionCalculaterHasValue = value;
                if (IsCommissionCalculaterHasValue)
                {
                    _isCommissionVisibility = true;
                }
                else
                {
                    _isCommissionVisibility = false;
                }
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(IsCommissionVisibility));
            }
        }

        private bool _isCommissionVisibility;

        /// <summary>
        /// Can also be set on its own. That changes only the visibility and leaves
        /// IsCommissionCalculaterHasValue, the value that gets saved, untouched.
        /// </summary>
        public bool IsCommissionVisibility
        {
            get => _isCommissionVisibility;
            set
            {
                _isCommissionVisibility = value;

                OnPropertyChange(this);
            }
        }

        /// <summary>
        /// Radio partner of IsCommissionCalculaterHasValue. It is never persisted and is loaded as
        /// the negation of the stored flag.
        /// </summary>
        public bool IsCommissionCalculaterNotHasValue
        {
            get => _isCommissionCalculaterNotHasValue;
            set
            {
                _isCommissionCalculaterNotHasValue = value;
                OnPropertyChange(this);
            }
        }
        /// <summary>
        /// Stored as a byte and cast back on load, like CommissionDecimal below.
        /// </summary>
        public CommissionCalculationType CommissionCalculationType
        {
            get => _commissionCalculationType;
            set { _commissionCalculationType = value; OnPropertyChange(this); }
        }
        public CommissionDecimal CommissionDecimal
        {
            get => _commissionDecimal;
            set { _commissionDecimal = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// EditAsync accepts 0 to 100 inclusive here, as it does for the marketer and customer
        /// percentages. Any value outside that range, such as 100.01, stops the save with
        /// CommissionPercentageNotValid.
        /// </summary>
        public decimal CommissionMarketPercentage
        {
            get => _commissionMarketPercentage;
            set { _commissionMarketPercentage = value; OnPropertyChange(this); }
        }
        public decimal CommissionMarketerPercentage
        {
            get => _commissionMarketerPercentage;
            set { _commissionMarketerPercentage = value; OnPropertyChange(this); }
        }
        public decimal CommissionCustomerPercentage
        {
            get => _commissionCustomerPercentage;
            set { _commissionCustomerPercentage = value; OnPropertyChange(this); }
        }
        public bool DefaultPayMethod
        {
            get => _defaultPayMethod;
            set { _defaultPayMethod = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Stored as a byte in ERPSettingProperty.SalesPaymentType and cast back to this enum when
        /// loading.
        /// </summary>
        public IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType SalesPaymentType
        {
            get => _salesPaymentType;
            set { _salesPaymentType = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// Saved as entered, like ItemNumberLength; EditAsync applies no range check to either.
        /// </summary>
        public int BeginningNumberOfBarcode
        {
            get => _beginningNumberOfBarcode;
            set { _beginningNumberOfBarcode = value; OnPropertyChange(this); }
        }
        public int ItemNumberLength
        {
            get => _itemNumberLength;
            set { _itemNumberLength = value; OnPropertyChange(this); }
        }
        /// <summary>
        /// EditAsync accepts only 2, 3 or 4. Any other value stops the save with the
        /// DecimalPointLengthRangeMessage text.
        /// </summary>
        public int LengthOfDecimalPoint
        {
            get => _lengthOfDecimalPoint;
            set { _lengthOfDecimalPoint = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Starts at 0, which GenerateTestDataAsync rejects, so a positive count must be entered
        /// before any test data is generated.
        /// </summary>
        private int _numberOfTestItems = 0;
        public int NumberOfTestItems
        {
            get => _numberOfTestItems;
            set { _numberOfTestItems = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// Defaults to 200 and must stay positive; GenerateTestDataAsync refuses zero or negative
        /// values.
        /// </summary>
        private int _numberOfShipments = 200;
        public int NumberOfShipments
        {
            get => _numberOfShipments;
            set { _numberOfShipments = value; OnPropertyChange(this); }
        }

        /// <summary>
        /// LoadOldDatabasesAsync replaces this collection as a whole instead of filling it in
        /// place. The setter's notice is what lets bound controls pick up the new instance.
        /// </summary>
        private ObservableCollection<string> _oldDatabases = new ObservableCollection<string>();
        public ObservableCollection<string> OldDatabases
        {
            get => _oldDatabases;
            set { _oldDatabases = value; OnPropertyChange(this); }
        }

        private string _selectedOldDatabase;
        /// <summary>
        /// Part of CanImport, so after storing the value the setter asks WPF to re-query command
        /// state.
        /// </summary>
        public string SelectedOldDatabase
        {
            get => _selectedOldDatabase;
            set
            {
                _selectedOldDatabase = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        /// <summary>
        /// Each of the eight import flags feeds CanImport, GetTotalImportSteps and the step
        /// sequence in ImportFromOldDatabaseAsync. Adding another data type means updating all
        /// three, or the step count and progress percentages go out of step with the work.
        /// </summary>
        private bool _importAccounts;
        public bool ImportAccounts
        {
            get => _importAccounts;
            set
            {
                _importAccounts = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importItems;
        public bool ImportItems
        {
            get => _importItems;
            set
            {
                _importItems = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importInventory;
        public bool ImportInventory
        {
            get => _importInventory;
            set
            {
                _importInventory = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importVouchers;
        public bool ImportVouchers
        {
            get => _importVouchers;
            set
            {
                _importVouchers = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importPurchaseInvoices;
        public bool ImportPurchaseInvoices
        {
            get => _importPurchaseInvoices;
            set
            {
                _importPurchaseInvoices = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importSalesInvoices;
        public bool ImportSalesInvoices
        {
            get => _importSalesInvoices;
            set
            {
                _importSalesInvoices = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        private bool _importRecoveredPurchases;
        public bool ImportRecoveredPurchases
        {
            get => _importRecoveredPurchases;
            set
            {
                _importRecoveredPurchases = value;
                OnPropertyChange(this);
                UpdateCanImport();
            }
        }

        /// <summary>
        /// Last in the import order, so recovered sales are added after every other selected type
        /// has been saved.
        /// </summary>
        private bool _importRecoveredSales;
        public bool ImportRecoveredSales
        {
            get => _importRecoveredSales;
            set
            {
                _importRecoveredSales = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(CanImport));
            }
        }

        /// <summary>
        /// Called from the setters whose values CanImport reads, because otherwise WPF re-queries
        /// command state only after its own input events.
        /// </summary>
        private void UpdateCanImport()
        {
            // Force WPF to re-evaluate CommandManager.RequerySuggested conditions
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// True while an import runs, and CanImport returns false during that time, so the import
        /// command reports itself unavailable. ImportFromOldDatabaseAsync clears it in a finally
        /// block, so a failed import cannot leave it set.
        /// </summary>
        private bool _isImporting;
        public bool IsImporting
        {
            get => _isImporting;
            set
            {
                _isImporting = value;
                OnPropertyChange(this);
                OnPropertyChange(this, nameof(CanImport));
            }
        }

        /// <summary>
        /// A percentage from 0 to 100. It is recomputed as each import step starts and set to 100
        /// after the commit.
        /// </summary>
        private double _importProgress;
        public double ImportProgress
        {
            get => _importProgress;
            set
            {
                _importProgress = value;
                OnPropertyChange(this);
            }
        }

        /// <summary>
        /// Holds the preparing, per-step, completed or failed text. After a failure the failed text
        /// stays until the next import starts.
        /// </summary>
        private string _importProgressMessage;
        public string ImportProgressMessage
        {
            get => _importProgressMessage;
            set
            {
                _importProgressMessage = value;
                OnPropertyChange(this);
            }
        }

        /// <summary>
        /// Requires no import in progress, a selected database and at least one import flag. For
        /// example, with a database selected and only ImportItems checked it returns true;
        /// unchecking ImportItems, or starting an import, makes it false.
        /// </summary>
        public bool CanImport()
        {
            return !IsImporting &&
                   !string.IsNullOrEmpty(SelectedOldDatabase) &&
                   (ImportAccounts || ImportItems || ImportInventory || ImportVouchers ||
                    ImportPurchaseInvoices || ImportSalesInvoices ||
                    ImportRecoveredPurchases || ImportRecoveredSales);
        }
        /// <summary>
        /// Keeps the current image when the dialog returns null, for instance after a cancel. The
        /// body runs synchronously, and the final await only completes the Task the command
        /// expects.
        /// </summary>
        public async Task ShowDialogAsync()
        {

            var imageBitmapImage = _services.ShowImigeDiloge();
            if (imageBitmapImage != null)
            {
                CompanyImage = imageBitmapImage;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Refuses without the settingsview permission. The company record is loaded first, and an
        /// invalid response makes the method return with every property unchanged. Otherwise each
        /// stored setting is copied into its property, and each assignment raises its own change
        /// notice.
        /// </summary>
        public async Task LoadAsync()
        {
            if (!CanView())
            {
                _services.DisplayMessage(Core.Resources.Messages.DontHavePermission);
                return;
            }
            try
            {
                Response<Model> companyResponse;
                // The application scope is disposed right after the load; only the response is
                // used afterwards.
                using (var application = await _services.InitializeAsync(false))
                {
                    companyResponse = await application.CompanyInfo.LoadAsync();
                }

                if (!companyResponse.IsValid)
                    return;
                // The stored domain is passed through ActivityCatalog.For, and the property takes
                // the Domain of the entry that comes back.
                ActivityDomain = ActivityCatalog.For(ERPSettingProperty.ActivityDomain).Domain;
                BackupPath = ERPSettingProperty.BackupPath;
                // Runs after BackupPath, so when the stored AutoBackup is false its setter clears
                // the path that was just copied. When it is true, the normalized path stays.
                AutoBackup = ERPSettingProperty.AutoBackup;
                PrintPurchaseInvoices = ERPSettingProperty.PrintPurchaseInvoices;
                PrintSalesInvoices = ERPSettingProperty.PrintSalesInvoices;
                MandatorySalesPrice = ERPSettingProperty.MandatorySalesPrice;
                AutoSalePricingEnabled = ERPSettingProperty.AutoSalePricingEnabled;
                AutoSalePricingMarginPercent = ERPSettingProperty.AutoSalePricingMarginPercent;
                AutoSalePricingRounding = ERPSettingProperty.AutoSalePricingRounding;
                PrintRecoveredSales = ERPSettingProperty.PrintRecoveredSales;
                PrintRecoveredPurchases = ERPSettingProperty.PrintRecoveredPurchases;
                ShowRecoveredSalesItem = ERPSettingProperty.ShowRecoveredSalesItem;
                PrintVoucherExchange = ERPSettingProperty.PrintVoucherExchange;
                PrintVoucherReceive = ERPSettingProperty.PrintVoucherReceive;
                PrintSessionReport = ERPSettingProperty.PrintSessionReport;
                SalesInvoicePrintCopies = ERPSettingProperty.SalesInvoicePrintCopies;
                PrintWarehouseCopyWithSalesInvoice = ERPSettingProperty.PrintWarehouseCopyWithSalesInvoice;
                // Stored bytes are cast straight to the enum types, so an undefined byte still
                // loads, as an unnamed enum value.
                SelectedSalesInvoiceViewType = (SalesInvoiceViewType)ERPSettingProperty.SalesInvoiceType;
                SelectedSalesBatchAllocationMode = (SalesBatchAllocationMode)ERPSettingProperty.SalesBatchAllocationMode;
                SelectedItemViewType = (ItemViewType)ERPSettingProperty.ItemViewType;
                SelectedPurchaseInvoiceViewType = (PurchaseInvoiceViewType)ERPSettingProperty.PurchaseInvoiceViewType;
                NumberOfBarcode = ERPSettingProperty.NumberOfBarcode;
                PrudactPrice = ERPSettingProperty.PrudactPrice;
                MarketName = ERPSettingProperty.MarketName;
                PrudactName = ERPSettingProperty.PrudactName;
                ProfitRatioFromExcel = ERPSettingProperty.ProfitRatioFromExcel;
                SelectedFastMenuType = (FastMenuDisplayType)ERPSettingProperty.SelectedFastMenuType;
                MinimumItemQuantity = ERPSettingProperty.MinimumItemQuantity;
                NumberOfAlertDays = ERPSettingProperty.NumberOfAlertDays;

                // Both sides of each radio pair come from one stored flag, and the negated side is
                // assigned first.
                IsRecoveredSaleNotHasValue = !ERPSettingProperty.IsRecoveredSaleHasValue;
                IsRecoveredSaleHasValue = ERPSettingProperty.IsRecoveredSaleHasValue;
                IsCommissionCalculaterNotHasValue = !ERPSettingProperty.IsCommissionCalculater;
                // Assigned last, so its setter leaves IsCommissionVisibility matching the stored
                // flag.
                IsCommissionCalculaterHasValue = ERPSettingProperty.IsCommissionCalculater;

                // The A4/A5, XP/A5, landscape/portrait, label/A4 label and strip/piece pairs each
                // come from a single stored boolean, so exactly one side of each pair is true
                // after loading.
                PaperA4 = ERPSettingProperty.PaperA4;
                PaperA5 = !ERPSettingProperty.PaperA4;
                PaperSalesXP = ERPSettingProperty.PaperSalesXP;
                PaperSalesA5 = !ERPSettingProperty.PaperSalesXP;
                VoucherPrintLandscape = ERPSettingProperty.VoucherPrintLandscape;
                VoucherPrintPortrait = !ERPSettingProperty.VoucherPrintLandscape;
                IsLableBarcodeA4 = !ERPSettingProperty.IsLableBarcode;
                IsLableBarcode = ERPSettingProperty.IsLableBarcode;
                IsPice = !ERPSettingProperty.IsStrip;
                IsStrip = ERPSettingProperty.IsStrip;

                BeginningNumberOfBarcode = ERPSettingProperty.BeginningNumberOfBarcode;
                ItemNumberLength = ERPSettingProperty.ItemNumberLength;
                LengthOfDecimalPoint = ERPSettingProperty.LengthOfDecimalPoint;

                // The company image, name and note come from the freshly loaded record, not from
                // the copies held in ERPSettingProperty.
                CompanyImage = _services.LoadBitmapImage(companyResponse.Model.Image);
                CompanyName = companyResponse.Model.Name;
                CompanyNote = companyResponse.Model.CompanyNote;
                ClaimsMenuViewType = (ClaimsMenuViewType)ERPSettingProperty.ClaimsMenuViewType;
                CommissionCalculationType = (CommissionCalculationType)ERPSettingProperty.CommissionCalculationType;
                CommissionDecimal = (CommissionDecimal)ERPSettingProperty.CommissionDecimal;
                CommissionMarketPercentage = ERPSettingProperty.CommissionMarketPercentage;
                CommissionMarketerPercentage = ERPSettingProperty.CommissionMarketerPercentage;
                CommissionCustomerPercentage = ERPSettingProperty.CommissionCustomerPercentage;
                ShowQuantityOfBoxInItem = ERPSettingProperty.ShowQuantityOfBoxInItem;
                ShowExpiryDateInItem = ERPSettingProperty.ShowExpiryDateInItem;
                ShowBarcodeInItem = ERPSettingProperty.ShowBarcodeInItem;
                ShowSecondItemPrice = ERPSettingProperty.ShowSecondItemPrice;
                PrintShowHeader = ERPSettingProperty.PrintShowHeader;
                PrintShowNotes = ERPSettingProperty.PrintShowNotes;
                PrintShowBalances = ERPSettingProperty.PrintShowBalances;
                PrintShowBarcode = ERPSettingProperty.PrintShowBarcode;
                UseLegacyProfitReportPurchaseInvoice = ERPSettingProperty.UseLegacyProfitReportPurchaseInvoice;
                SalesPaymentType = (IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice.PaymentType)ERPSettingProperty.SalesPaymentType;
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                // Failures are only logged and no message is shown, so the screen keeps whatever
                // values were assigned before the exception.
                _services.LogError("Settings.Printing / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Handler behind EditCommand; it hands EditAsync to _services.SafeExcuteAsync instead of
        /// calling it directly.
        /// </summary>
        private async Task SafeEditAsync()
        {
            await _services.SafeExcuteAsync(EditAsync);
        }
        /// <summary>
        /// The checks run in a fixed order, and the first failure shows one message and stops. The
        /// order is: backup folder, permission, barcode length, print copies, the three commission
        /// percentages, decimal length, auto-pricing margin. Nothing is saved unless all of them
        /// pass.
        /// </summary>
        private async Task EditAsync()
        {
            Model model = null;
            // Because the BackupPath setter normalizes the value, a length of 1 or less here means
            // the path is empty. For example, AutoBackup on with no folder chosen is refused.
            if (AutoBackup && ((BackupPath == null) || (BackupPath.Length <= 1)))
            {
                _services.DisplayMessage(Messages.BackupPathNotValid);
                return;
            }
            if (!CanEdite())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            // For example, 3 or 14 digits are rejected, while 4 and 13 pass.
            if (NumberOfBarcode > 13 || NumberOfBarcode < 4)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["BarcodeDigitsRangeMessage"]);
                return;
            }
            if (SalesInvoicePrintCopies < 1 || SalesInvoicePrintCopies > 10)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SalesInvoicePrintCopiesRangeMessage"]);
                return;
            }
            if (CommissionMarketPercentage < 0 || CommissionMarketPercentage > 100)
            {
                _services.DisplayMessage(Messages.CommissionPercentageNotValid);
                return;
            }
            if (CommissionMarketerPercentage < 0 || CommissionMarketerPercentage > 100)
            {
                _services.DisplayMessage(Messages.CommissionPercentageNotValid);
                return;
            }
            if (CommissionCustomerPercentage < 0 || CommissionCustomerPercentage > 100)
            {
                _services.DisplayMessage(Messages.CommissionPercentageNotValid);
                return;
            }
            // Only 2, 3 or 4 decimal places pass; 1 or 5 show the range message.
            if (LengthOfDecimalPoint < 2 || LengthOfDecimalPoint > 4)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["DecimalPointLengthRangeMessage"]);
                return;
            }
            if (AutoSalePricingMarginPercent < 0 || AutoSalePricingMarginPercent > 1000)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["AutoPricingMarginRangeMessage"]);
                return;
            }
            // Address, Email and Phone are sent as empty strings; only the name, note and image
            // come from the screen.
            model = new Model();
            model.Address = "";
            model.Name = CompanyName;
            model.Email = "";
            model.Phone = "";
            model.CompanyNote = CompanyNote;
            // The bound BitmapImage is converted back to the string form the company record holds.
            model.Image = _services.GetstringFromImage(CompanyImage);
            try
            {
                using (var application = await _services.InitializeAsync(false))
                {
                    var response = await application.CompanyInfo.SaveAsync(model);

                    // Settings are written to ERPSettingProperty only after a valid company save.
                    // An invalid response ends the method without writing any setting and without
                    // showing a message.
                    if (response.IsValid)
                    {
                        // The domain is written first, then Activity.Reload runs, then the
                        // visibility notices are raised, so the screen switches to the new
                        // domain's setting groups right away.
                        IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.ActivityDomain = ActivityDomain;
                        Activity.Reload();
                        RaiseActivityVisibilityChanged();

                        // The path is already normalized by the BackupPath setter, so it is stored
                        // with its trailing backslash.
                        ERPSettingProperty.BackupPath = BackupPath;
                        ERPSettingProperty.AutoBackup = AutoBackup;
                        ERPSettingProperty.DefaultPayMethod = DefaultPayMethod;
                        ERPSettingProperty.PrintPurchaseInvoices = PrintPurchaseInvoices;
                        ERPSettingProperty.PrintSalesInvoices = PrintSalesInvoices;
                        ERPSettingProperty.MandatorySalesPrice = MandatorySalesPrice;
                        ERPSettingProperty.AutoSalePricingEnabled = AutoSalePricingEnabled;
                        ERPSettingProperty.AutoSalePricingMarginPercent = AutoSalePricingMarginPercent;
                        ERPSettingProperty.AutoSalePricingRounding = AutoSalePricingRounding;
                        ERPSettingProperty.PrintRecoveredSales = PrintRecoveredSales;
                        ERPSettingProperty.PrintRecoveredPurchases = PrintRecoveredPurchases;
                        ERPSettingProperty.ShowRecoveredSalesItem = ShowRecoveredSalesItem;
                        ERPSettingProperty.PrintVoucherExchange = PrintVoucherExchange;
                        ERPSettingProperty.PrintVoucherReceive = PrintVoucherReceive;
                        ERPSettingProperty.PrintSessionReport = PrintSessionReport;
                        ERPSettingProperty.SalesInvoicePrintCopies = SalesInvoicePrintCopies;
                        ERPSettingProperty.PrintWarehouseCopyWithSalesInvoice = PrintWarehouseCopyWithSalesInvoice;
                        // Enum choices are stored as bytes, mirroring the casts LoadAsync applies
                        // when reading them back.
                        ERPSettingProperty.SalesInvoiceType = (byte)SelectedSalesInvoiceViewType;
                        ERPSettingProperty.SalesBatchAllocationMode = (byte)SelectedSalesBatchAllocationMode;
                        ERPSettingProperty.ItemViewType = (byte)SelectedItemViewType;
                        ERPSettingProperty.PurchaseInvoiceViewType = (byte)SelectedPurchaseInvoiceViewType;
                        ERPSettingProperty.NumberOfBarcode = NumberOfBarcode;
                        ERPSettingProperty.PrudactPrice = PrudactPrice;
                        ERPSettingProperty.MarketName = MarketName;
                        ERPSettingProperty.PrudactName = PrudactName;
                        ERPSettingProperty.ProfitRatioFromExcel = ProfitRatioFromExcel;
                        ERPSettingProperty.SelectedFastMenuType = (byte)SelectedFastMenuType;
                        ERPSettingProperty.MinimumItemQuantity = MinimumItemQuantity;
                        ERPSettingProperty.NumberOfAlertDays = NumberOfAlertDays;
                        // The company fields are taken from response.Model, so they hold what the
                        // save returned rather than what was typed.
                        ERPSettingProperty.CompanyImage = response.Model.Image;
                        ERPSettingProperty.CompanyName = response.Model.Name;
                        ERPSettingProperty.CompanyNote = response.Model.CompanyNote;
                        ERPSettingProperty.ClaimsMenuViewType = (byte)ClaimsMenuViewType;
                        // Only the persisted side of each radio pair is written, and the negated
                        // partners are rebuilt on the next load.
                        ERPSettingProperty.IsRecoveredSaleHasValue = IsRecoveredSaleHasValue;
                        ERPSettingProperty.IsCommissionCalculater = IsCommissionCalculaterHasValue;
                        ERPSettingProperty.PaperA4 = PaperA4;
                        ERPSettingProperty.PaperSalesXP = PaperSalesXP;
                        ERPSettingProperty.VoucherPrintLandscape = VoucherPrintLandscape;
                        ERPSettingProperty.IsLableBarcode = IsLableBarcode;
                        ERPSettingProperty.IsStrip = IsStrip;
                        ERPSettingProperty.CommissionCalculationType = (byte)CommissionCalculationType;
                        ERPSettingProperty.CommissionDecimal = (byte)CommissionDecimal;

                        ERPSettingProperty.CommissionMarketPercentage = CommissionMarketPercentage;
                        ERPSettingProperty.CommissionMarketerPercentage = CommissionMarketerPercentage;
                        ERPSettingProperty.CommissionCustomerPercentage = CommissionCustomerPercentage;
                        ERPSettingProperty.SalesPaymentType = (byte)SalesPaymentType;
                        ERPSettingProperty.BeginningNumberOfBarcode = BeginningNumberOfBarcode;
                        ERPSettingProperty.ItemNumberLength = ItemNumberLength;
                        ERPSettingProperty.LengthOfDecimalPoint = LengthOfDecimalPoint;

                        ERPSettingProperty.ShowBarcodeInItem = ShowBarcodeInItem;
                        ERPSettingProperty.ShowExpiryDateInItem = ShowExpiryDateInItem;
                        ERPSettingProperty.ShowSecondItemPrice = ShowSecondItemPrice;
                        ERPSettingProperty.PrintShowHeader = PrintShowHeader;
                        ERPSettingProperty.PrintShowNotes = PrintShowNotes;
                        ERPSettingProperty.PrintShowBalances = PrintShowBalances;
                        ERPSettingProperty.PrintShowBarcode = PrintShowBarcode;
                        ERPSettingProperty.UseLegacyProfitReportPurchaseInvoice = UseLegacyProfitReportPurchaseInvoice;
                        ERPSettingProperty.ShowQuantityOfBoxInItem = ShowQuantityOfBoxInItem;

                        ERPSettingProperty.CommissionMarketPercentage = CommissionMarketPercentage;
                        ERPSettingProperty.CommissionMarketerPercentage = CommissionMarketerPercentage;
                        ERPSettingProperty.CommissionCustomerPercentage = CommissionCustomerPercentage;

                        // The success message is shown only on this path.
                        _services.DisplayMessage(Messages.SuccessEdit);
                        await Task.CompletedTask;
                    }
                }
            }
            catch (Exception ex)
            {
                // The model that was sent is passed to the log for context. The user sees no
                // message from this catch.
                _services.LogError("Settings.Printing / EditAsync ", model, ex);
            }
        }

        /// <summary>
        /// Runs at login, outside the settings screen, and checks no permission. It loads company
        /// info through MediatR and copies the image, name and note into ERPSettingProperty. A
        /// stored barcode length of 0 is replaced by 4, the smallest length EditAsync accepts. It
        /// returns true on success, and false after showing the response's message or after logging
        /// an exception.
        /// </summary>
        public async Task<bool> UpdateCompanySettingOnLogin()
        {
                try
                {
                var responseCompanyInfo = await _mediator.Send(new LoadCompanyInfoRequest());
                if (!responseCompanyInfo.IsValid)
                {
                    _services.DisplayMessage(responseCompanyInfo);
                    return false;
                }
                else
                {
                    IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.CompanyImage = responseCompanyInfo.Model.Image;
                    IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.CompanyName = responseCompanyInfo.Model.Name;
                    IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.CompanyNote = responseCompanyInfo.Model.CompanyNote;
                    if (ERPSettingProperty.NumberOfBarcode == 0)
                    {
                        ERPSettingProperty.NumberOfBarcode = 4;
                    }
                    return true;
                }
            }
                catch (Exception ex)
                {
                    _services.LogError("Settings.Printing / UpdateCompanySettingOnLogin ", null, ex);
                return false;
                }
           }





        /// <summary>
        /// Gates LoadAsync with the settingsview permission.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.settingsview);
        }
        /// <summary>
        /// Gates saving, the picture dialog and test data generation with the settingsEdit
        /// permission.
        /// </summary>
        private bool CanEdite()
        {
            return _currentUser.HasPermission(EnumPermission.settingsEdit);
        }

        private bool CanGetBackupPath()
        {
            return _currentUser.HasPermission(EnumPermission.settingsEdit);
        }

        /// <summary>
        /// A blank result, such as after a cancel, still shows the CreateBackup message and is
        /// assigned; the BackupPath setter turns it into "". The returned string is the raw path,
        /// so "D:\Backups" is returned while BackupPath becomes "D:\Backups\".
        /// </summary>
        public async Task<string> GetBackupPath()
        {
            var path = _services.ShowFolderBrowserDialog();

            if (string.IsNullOrWhiteSpace(path))
            {
                _services.DisplayMessage(Messages.CreateBackup);
            }
            await Task.CompletedTask;
            BackupPath = path; return path;
        }

        private async Task SafeGenerateTestDataAsync()
        {
            await _services.SafeExcuteAsync(GenerateTestDataAsync);
        }

        /// <summary>
        /// Checks the permission and that both counts are positive, shows progress, and calls
        /// TestDataGenerator with a callback that forwards each message to the progress display.
        /// Progress is stopped on both the normal path and the exception path.
        /// </summary>
        private async Task GenerateTestDataAsync()
        {
            if (!CanEdite())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            if (NumberOfTestItems <= 0)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TestItemsCountInvalidMessage"]);
                return;
            }

            if (NumberOfShipments <= 0)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TestShipmentsCountInvalidMessage"]);
                return;
            }

            try
            {
                // The format string receives the item count first and the shipment count second,
                // the same order as the success message.
                _services.DisplayProgress(string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["GeneratingTestDataProgressFormat"], NumberOfTestItems, NumberOfShipments));

                using (var application = await _services.InitializeAsync(false))
                {
                    // The generator is resolved from the global provider rather than from the
                    // application scope opened above.
                    var generator = ServiceProviderHelper.ServiceProvider.GetRequiredService<TestDataGenerator>();

                    var response = await generator.GenerateTestDataAsync(
                        NumberOfTestItems,
                        NumberOfShipments,
                        progressCallback: (message) =>
                        {
                            _services.UpdateProgress(message);
                        });

                    // Stopped before either result message is shown.
                    _services.StopProgress();

                    if (response.IsValid)
                    {
                        _services.DisplayMessage(string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TestDataCreatedSuccessFormat"], NumberOfTestItems, NumberOfShipments));
                    }
                    else
                    {
                        _services.DisplayMessage(response);
                    }
                }
            }
            catch (Exception ex)
            {
                _services.StopProgress();
                _services.LogError("Settings.Printing / GenerateTestDataAsync ", null, ex);
                // After logging, the exception text itself is shown to the user inside the
                // TestDataCreationErrorFormat message.
                _services.DisplayMessage(string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["TestDataCreationErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// Runs on the thread pool. It connects to master on the current server, lists the
        /// databases whose names match the LIKE pattern in the query, drops the database in use,
        /// and hands the list to the UI thread. A query failure is logged and an empty list is
        /// still assigned. An empty connection string returns before any assignment, leaving the
        /// previous collection in place.
        /// </summary>
        private async Task LoadOldDatabasesAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    var databases = new ObservableCollection<string>();
                    // Read before the query so the database currently in use can be left out of
                    // the list.
                    var currentDb = _services.GetDatabaseName();
                    var connectionString = _services.GetSqlServerConnectionString();

                    if (string.IsNullOrEmpty(connectionString))
                        return;

                    try
                    {
                        var builder = new SqlConnectionStringBuilder(connectionString);
                        // The catalog is switched to master, so the listing connects to that
                        // system database instead of the one named in the application's connection
                        // string.
                        builder.InitialCatalog = "master";

                        using (var connection = new SqlConnection(builder.ToString()))
                        {
                            connection.Open();
                            // Ordered by name, so the combo box lists matching databases
                            // alphabetically.
                            var command = new SqlCommand("SELECT name FROM sys.databases WHERE name LIKE 'bridetor-system%' ORDER BY name", connection);
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var dbName = reader["name"].ToString();
                                    // Skips empty names and the database in use, so the current
                                    // database never appears as an import source.
                                    if (!string.IsNullOrEmpty(dbName) && dbName != currentDb)
                                    {
                                        databases.Add(dbName);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _services.LogError("Settings.Printing / LoadOldDatabasesAsync ", null, ex);
                    }

                    // The new collection is assigned through the dispatcher because it is bound to
                    // UI controls. When no WPF Application exists, it is assigned directly on the
                    // worker thread.
                    if (System.Windows.Application.Current != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            OldDatabases = databases;
                        });
                    }
                    else
                    {
                        OldDatabases = databases;
                    }
                });
            }
            catch (Exception ex)
            {
                _services.LogError("Settings.Printing / LoadOldDatabasesAsync ", null, ex);
            }
        }

        private async Task SafeImportFromOldDatabaseAsync()
        {
            await _services.SafeExcuteAsync(ImportFromOldDatabaseAsync);
        }

        /// <summary>
        /// Validates the input, marks the import as running and builds a second connection string.
        /// It then runs the selected steps in a fixed order on one transaction of the current
        /// database. The transaction is committed only after every step; any exception rolls it
        /// back and is rethrown to the outer handler, which logs it and shows the error.
        /// </summary>
        private async Task ImportFromOldDatabaseAsync()
        {
            if (!CanImport())
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SelectDatabaseAndOneOptionMessage"]);
                return;
            }

            if (string.IsNullOrEmpty(SelectedOldDatabase))
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SelectDatabaseMessage"]);
                return;
            }

            if (!ImportAccounts && !ImportItems && !ImportInventory && !ImportVouchers &&
                !ImportPurchaseInvoices && !ImportSalesInvoices &&
                !ImportRecoveredPurchases && !ImportRecoveredSales)
            {
                _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SelectAtLeastOneDataTypeMessage"]);
                return;
            }

            try
            {
                IsImporting = true;
                ImportProgress = 0;
                ImportProgressMessage = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportPreparingProgress"];

                var currentConnectionString = _services.GetSqlServerConnectionString();
                // Keeps the server, credentials and other keys of the current connection and
                // changes only the catalog.
                var oldConnectionString = BuildOldDatabaseConnectionString(currentConnectionString, SelectedOldDatabase);

                // At least 1 here, since CanImport requires a flag. For example, accounts, items
                // and sales invoices give 3 steps. Progress reads 33.3, 66.7 and 100 as each step
                // starts, and is set to 100 again after the commit.
                int totalSteps = GetTotalImportSteps();
                int currentStep = 0;

                // Both contexts are created directly and disposed when the using blocks end. Only
                // the current context has a transaction; the old one is only read, with
                // AsNoTracking.
                using (var oldDbContext = CreateDbContext(oldConnectionString))
                using (var currentDbContext = CreateDbContext(currentConnectionString))
                using (var transaction = await currentDbContext.Database.BeginTransactionAsync())
                {
                    try
                    {
                        // Steps run in the order accounts, items, inventory, vouchers, purchase
                        // invoices, sales invoices, recovered purchases, recovered sales. Changing
                        // that order changes which rows already exist in the current database when
                        // each later step saves.
                        if (ImportAccounts)
                        {
                            currentStep++;
                            // The percentage is set before the step runs, so the bar already shows
                            // 100 while the last selected step is still working.
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingAccountsProgressFormat"], currentStep, totalSteps);
                            await ImportAccountsAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportItems)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingItemsProgressFormat"], currentStep, totalSteps);
                            await ImportItemsAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportInventory)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingInventoryProgressFormat"], currentStep, totalSteps);
                            await ImportInventoryAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportVouchers)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingVouchersProgressFormat"], currentStep, totalSteps);
                            await ImportVouchersAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportPurchaseInvoices)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingPurchaseInvoicesProgressFormat"], currentStep, totalSteps);
                            await ImportPurchaseInvoicesAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportSalesInvoices)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingSalesInvoicesProgressFormat"], currentStep, totalSteps);
                            await ImportSalesInvoicesAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportRecoveredPurchases)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingRecoveredPurchasesProgressFormat"], currentStep, totalSteps);
                            await ImportRecoveredPurchasesAsync(oldDbContext, currentDbContext);
                        }

                        if (ImportRecoveredSales)
                        {
                            currentStep++;
                            ImportProgress = (double)currentStep / totalSteps * 100;
                            ImportProgressMessage = string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFetchingRecoveredSalesProgressFormat"], currentStep, totalSteps);
                            await ImportRecoveredSalesAsync(oldDbContext, currentDbContext);
                        }

                        // Committed only after every selected step has saved. Until then, all
                        // inserted rows belong to this one transaction.
                        await transaction.CommitAsync();
                        ImportProgress = 100;
                        ImportProgressMessage = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportCompletedProgress"];
                        _services.DisplayMessage(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportDataSuccessMessage"]);
                    }
                    catch (Exception)
                    {
                        // Undoes every step saved so far, then rethrows so the outer catch logs
                        // the error and shows it.
                        await transaction.RollbackAsync();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Receives both setup failures and rethrown step failures. It logs the error,
                // shows the exception text and leaves the failed progress text.
                _services.LogError("Settings.Printing / ImportFromOldDatabaseAsync ", null, ex);
                _services.DisplayMessage(string.Format(IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportDataErrorFormat"], ex.Message));
                ImportProgressMessage = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["ImportFailedProgress"];
            }
            finally
            {
                // Always clears the running flag, which makes CanImport usable again after success
                // or failure.
                IsImporting = false;
            }
        }

        /// <summary>
        /// Counts the checked import flags, giving 0 to 8. It is used as the denominator for the
        /// progress percentage.
        /// </summary>
        private int GetTotalImportSteps()
        {
            int steps = 0;
            if (ImportAccounts) steps++;
            if (ImportItems) steps++;
            if (ImportInventory) steps++;
            if (ImportVouchers) steps++;
            if (ImportPurchaseInvoices) steps++;
            if (ImportSalesInvoices) steps++;
            if (ImportRecoveredPurchases) steps++;
            if (ImportRecoveredSales) steps++;
            return steps;
        }

        /// <summary>
        /// Copies every key of the current connection string and replaces only InitialCatalog with
        /// the chosen database name.
        /// </summary>
        private string BuildOldDatabaseConnectionString(string currentConnectionString, string oldDatabaseName)
        {
            var builder = new SqlConnectionStringBuilder(currentConnectionString);
            builder.InitialCatalog = oldDatabaseName;
            return builder.ToString();
        }

        /// <summary>
        /// Creates a context that is configured only with the SQL Server provider and the given
        /// connection string, rather than resolved from DI. The caller owns it and must dispose it.
        /// </summary>
        private ERPDbContext CreateDbContext(string connectionString)
        {
            var optionsBuilder = new DbContextOptionsBuilder<ERPDbContext>();
            optionsBuilder.UseSqlServer(connectionString);
            return new ERPDbContext(optionsBuilder.Options);
        }

        /// <summary>
        /// Reads every old account with its Parent and drops those whose Id or non-null Name
        /// already exists. The rest are ordered by Level and kept only if their parent id is
        /// already in the current database and their name is still free, then saved as a batch.
        /// </summary>
        private async Task ImportAccountsAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldAccounts = await oldDbContext.AccountsTrees
                .Include(a => a.Parent)
                .AsNoTracking()
                .ToListAsync();

            // Null names are excluded from this list, so an old account with a null name passes
            // the name test and is checked by Id only.
            var existingNames = await currentDbContext.AccountsTrees
                .Where(a => a.Name != null)
                .Select(a => a.Name)
                .ToListAsync();
            var existingIds = await currentDbContext.AccountsTrees
                .Select(a => a.Id)
                .ToListAsync();

            // Only import accounts that don't already exist (by ID or Name)
            var accountsToCheck = oldAccounts.Where(a =>
                !existingIds.Contains(a.Id) &&
                (a.Name == null || !existingNames.Contains(a.Name))
            ).ToList();

            if (accountsToCheck.Any())
            {
                // Sort by level to import parents before children
                var sortedAccounts = accountsToCheck.OrderBy(a => a.Level).ToList();

                var accountsToAdd = new List<Core.Entities.AccountingComponent.BonodAccount.AccountsTree>();

                foreach (var oldAccount in sortedAccounts)
                {
                    // Check if parent exists (if account has a parent)
                    if (oldAccount.ParentId.HasValue &&
                        !await currentDbContext.AccountsTrees.AnyAsync(p => p.Id == oldAccount.ParentId.Value))
                    {
                        // Parent doesn't exist, skip this account
                        continue;
                    }

                    // Double check by name (should be caught above, but just in case)
                    if (oldAccount.Name != null &&
                        await currentDbContext.AccountsTrees.AnyAsync(a => a.Name == oldAccount.Name))
                    {
                        continue;
                    }

                    accountsToAdd.Add(oldAccount);
                }

                // Tries one batch save first. On a DbUpdateException it clears the tracker and
                // retries each account with its own save. A retry failure whose inner message
                // mentions a duplicate key or the IX_AccountsTrees_Name index is skipped; any
                // other exception propagates and rolls back the whole import.
                if (accountsToAdd.Any())
                {
                    try
                    {
                        currentDbContext.AccountsTrees.AddRange(accountsToAdd);
                        await currentDbContext.SaveChangesAsync();
                    }
                    catch (Microsoft.EntityFrameworkCore.DbUpdateException)
                    {
                        // Clearing discards the Added entries left over from the failed batch;
                        // otherwise the next SaveChangesAsync would try to insert the whole batch
                        // again.
                        currentDbContext.ChangeTracker.Clear();

                        // Retry one by one so a single failing account doesn't block the others
                        foreach (var account in accountsToAdd)
                        {
                            try
                            {
                                // Checks the name against the database again just before each
                                // single insert, because earlier retries in this loop may already
                                // have added a matching name.
                                if (!await currentDbContext.AccountsTrees.AnyAsync(a => a.Name == account.Name))
                                {
                                    currentDbContext.AccountsTrees.Add(account);
                                    await currentDbContext.SaveChangesAsync();
                                }
                            }
                            catch (Microsoft.EntityFrameworkCore.DbUpdateException ex)
                            when (ex.InnerException?.Message?.Contains("duplicate key") == true ||
                                  ex.InnerException?.Message?.Contains("IX_AccountsTrees_Name") == true)
                            {
                                // Skip duplicates silently
                                currentDbContext.ChangeTracker.Clear();
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Items are matched by Id only. Their measure units are loaded with them and are part of
        /// the object graph, so AddRange adds them as well and they are inserted in the same save.
        /// Items whose Id already exists are skipped together with their units.
        /// </summary>
        private async Task ImportItemsAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldItems = await oldDbContext.Items
                .Include(i => i.ItemMeasureUnits)
                .AsNoTracking()
                .ToListAsync();

            // The existing ids are loaded into memory, and each old item is compared against that
            // list in memory.
            var existingIds = await currentDbContext.Items.Select(i => i.Id).ToListAsync();
            var itemsToAdd = oldItems.Where(i => !existingIds.Contains(i.Id)).ToList();

            if (itemsToAdd.Any())
            {
                currentDbContext.Items.AddRange(itemsToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Works like ImportItemsAsync: inventories are matched by Id, and each new inventory
        /// brings its InventoryDetails into the same save.
        /// </summary>
        private async Task ImportInventoryAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldInventories = await oldDbContext.Inventories
                .Include(i => i.InventoryDetails)
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.Inventories.Select(i => i.Id).ToListAsync();
            var inventoriesToAdd = oldInventories.Where(i => !existingIds.Contains(i.Id)).ToList();

            if (inventoriesToAdd.Any())
            {
                currentDbContext.Inventories.AddRange(inventoriesToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Vouchers are matched by Id and loaded without related collections, so only the voucher
        /// rows themselves are inserted.
        /// </summary>
        private async Task ImportVouchersAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldVouchers = await oldDbContext.Vouchers
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.Vouchers.Select(v => v.Id).ToListAsync();
            var vouchersToAdd = oldVouchers.Where(v => !existingIds.Contains(v.Id)).ToList();

            if (vouchersToAdd.Any())
            {
                currentDbContext.Vouchers.AddRange(vouchersToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Purchase invoices are matched by Id, and each new invoice brings its
        /// PurchaseInvoicedetails lines into the same save.
        /// </summary>
        private async Task ImportPurchaseInvoicesAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldInvoices = await oldDbContext.PurchaseInvoices
                .Include(p => p.PurchaseInvoicedetails)
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.PurchaseInvoices.Select(p => p.Id).ToListAsync();
            var invoicesToAdd = oldInvoices.Where(p => !existingIds.Contains(p.Id)).ToList();

            if (invoicesToAdd.Any())
            {
                currentDbContext.PurchaseInvoices.AddRange(invoicesToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Sales invoices are matched by Id, and each new invoice brings its SalesInvoiceDetails
        /// into the same save.
        /// </summary>
        private async Task ImportSalesInvoicesAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldInvoices = await oldDbContext.SalesInvoices
                .Include(s => s.SalesInvoiceDetails)
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.SalesInvoices.Select(s => s.Id).ToListAsync();
            var invoicesToAdd = oldInvoices.Where(s => !existingIds.Contains(s.Id)).ToList();

            if (invoicesToAdd.Any())
            {
                currentDbContext.SalesInvoices.AddRange(invoicesToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Recovered purchases are matched by Id, and each new one brings its
        /// RecoveredPurchaseDetails into the same save.
        /// </summary>
        private async Task ImportRecoveredPurchasesAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldRecovered = await oldDbContext.RecoveredPurchases
                .Include(r => r.RecoveredPurchaseDetails)
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.RecoveredPurchases.Select(r => r.Id).ToListAsync();
            var recoveredToAdd = oldRecovered.Where(r => !existingIds.Contains(r.Id)).ToList();

            if (recoveredToAdd.Any())
            {
                currentDbContext.RecoveredPurchases.AddRange(recoveredToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Recovered sales are matched by Id, and each new one brings its RecoveredSaleDetails into
        /// the same save, as the final step of the import.
        /// </summary>
        private async Task ImportRecoveredSalesAsync(ERPDbContext oldDbContext, ERPDbContext currentDbContext)
        {
            var oldRecovered = await oldDbContext.RecoveredSales
                .Include(r => r.RecoveredSaleDetails)
                .AsNoTracking()
                .ToListAsync();

            var existingIds = await currentDbContext.RecoveredSales.Select(r => r.Id).ToListAsync();
            var recoveredToAdd = oldRecovered.Where(r => !existingIds.Contains(r.Id)).ToList();

            if (recoveredToAdd.Any())
            {
                currentDbContext.RecoveredSales.AddRange(recoveredToAdd);
                await currentDbContext.SaveChangesAsync();
            }
        }
    }
}
