/*
 * Drives the purchase invoice list screen. It loads or searches invoices into a grid, and
 * selecting a row fetches that invoice's detail lines and extended model. It can delete the
 * selected invoice behind a confirmation and a one-shot token, and it can turn the selected
 * invoice's lines into rows for a new sales invoice. Every server call opens its own scope through
 * ERPServices.InitializeAsync and disposes it afterwards. Failures are either shown to the user
 * (invalid responses) or logged (exceptions), and are never rethrown.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using EditModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.EditModel;
using OutputModel = IxdaLor.ERP.Core.Models.PurchaseInvoices.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Holds the detail lines of the selected invoice. The collection is emptied by
        /// ClearDetails after each load or non-empty search and after a successful delete, so stale
        /// lines from a previous selection do not remain on screen.
        /// </summary>
        private ObservableCollection<PurchaseInvoiceDetailsRow> _purchaseInvoiceDetailGridRows = new();

        private PurchaseInvoiceGridRow? _purchaseInvoiceSelectedRow;

        private int _searchNumber;
        private string? _searchAccountName;
        private string? _searchSupplierInvoiceNumber;

        /// <summary>
        /// Both date filters start at today's date with the time cut to midnight; ClearSearchAsync
        /// resets them to the same value.
        /// </summary>
        private DateTime _searchDateFrom = DateTime.Now.Date;
        private DateTime _searchDateTo = DateTime.Now.Date;

        private ERPServices _services;

        /// <summary>
        /// The shared current user decides whether commands are enabled, through CanView's
        /// permission check.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        public DepartmentFilterContext DepartmentFilter { get; }

        /// <summary>
        /// Filled by GetPurchaseWithDetailsById when a row is selected; it stays at its last value
        /// if a later fetch fails.
        /// </summary>
        private ExtendOutputModel _purchaseInvoice;
        public IndexViewModel(IxdaLorApp.IWindow window)
        {
            _services = new ERPServices(window);

            // All four commands share CanView, so a user without the PurchaseInvoice permission
            // has every command disabled.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            DeleteCommand = new RelayCommand(DeleteAsync, CanView);
            SalesInvoiceCreateCommand = new RelayCommand(OpenSalesInvoiceAsync, CanView);

            // Token for the delete flow: DeleteAsync(Guid) acts only when handed this exact value,
            // and a successful delete replaces it.
            IdempotentId = Guid.NewGuid();
            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            // The returned task is not awaited, so the constructor finishes while department data
            // may still be loading.
            DepartmentFilter.LoadAsync();
        }

        private decimal _purchaseTotalPrice;
        private bool _isDecimalAllowed;
        public RelayCommand ClearSearchCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand SalesInvoiceCreateCommand { get; }

        public Guid IdempotentId { get; private set; }
        public Guid Id { get; set; }



        public bool IsDecimalAllowed
        {
            get { return _isDecimalAllowed; }
            set
            {
                _isDecimalAllowed = value;
                OnPropertyChange(this);
            }
        }
        private ObservableCollection<PurchaseInvoiceGridRow> _purchaseInvoiceGridRows = new();
        public ObservableCollection<PurchaseInvoiceGridRow> PurchaseInvoiceGridRows
        {
            get => _purchaseInvoiceGridRows;
            set
            {
                _purchaseInvoiceGridRows = value;
                OnPropertyChange(this);
            }
        }

        public PurchaseInvoiceGridRow? PurchaseInvoiceSelectedRow
        {
            get => _purchaseInvoiceSelectedRow; 
            set
            {
                _purchaseInvoiceSelectedRow = value;
                OnPropertyChange(this);
                // Both fetches start without being awaited and run at the same time, each in its
                // own service scope. Their results land in the detail grid and in PurchaseInvoice
                // in whatever order they complete. Setting the row to null triggers nothing and
                // keeps the previous details.
                if (PurchaseInvoiceSelectedRow != null)
                {
                    _=GetPurchaseDetailsById();
                    _=GetPurchaseWithDetailsById();
                        
                }
            }
        }

        public ExtendOutputModel PurchaseInvoice { get => _purchaseInvoice; set => _purchaseInvoice = value; }
        public decimal PurchaseTotalPrice { get => _purchaseTotalPrice; set
            {
                _purchaseTotalPrice = value;
                OnPropertyChange(this);
            }
        }

        public int SearchNumber
        {
            get => _searchNumber; set
            {
                _searchNumber = value;
                OnPropertyChange(this);
            }
        }

        public string? SearchAccountName
        {
            get => _searchAccountName; set
            {
                _searchAccountName = value;
                OnPropertyChange(this);
            }
        }

        public string? SearchSupplierInvoiceNumber
        {
            get => _searchSupplierInvoiceNumber; set
            {
                _searchSupplierInvoiceNumber = value;
                OnPropertyChange(this);
            }
        }

        public DateTime SearchDateFrom
        {
            get => _searchDateFrom; set
            {
                _searchDateFrom = value;
                OnPropertyChange(this);
            }
        }

        public DateTime SearchDateTo
        {
            get => _searchDateTo; set
            {
                _searchDateTo = value;
                OnPropertyChange(this);
            }
        }

        public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailGridRows
        {
            get => _purchaseInvoiceDetailGridRows;
            set
            {
                _purchaseInvoiceDetailGridRows = value;
                OnPropertyChange(this);
            }
        }

        /// <summary>
        /// Loads the full invoice list without filters. It replaces the grid, recomputes the total
        /// from the rows and clears the detail lines; an invalid response leaves the grid and the
        /// total untouched.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Core.Shared.Response<ICollection<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.IndexPurchaseInvoicesAsync();
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                this.PurchaseInvoiceGridRows.Replace(response.Model.ToGrid());
                // The total is the sum of TotelLiby over the freshly loaded rows. For example,
                // rows of 100 and 250.5 give 350.5. This is the only place the total is computed,
                // so searches leave it at the last loaded value.
                this.PurchaseTotalPrice=this.PurchaseInvoiceGridRows.Sum(p=>p.TotelLiby);
               
                ClearDetails();
            }

            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoices / IndexViewModel / LoadAsync ", null, ex);
            }
        }

        /// <summary>
        /// Fetches the detail lines of the selected invoice and converts them into detail grid
        /// rows.
        /// </summary>
        private async Task GetPurchaseDetailsById()
        {
            // The selection setter only calls this when a row is set, but the guard also covers
            // direct calls after the selection was cleared.
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
                return;
            }
            try
            {
                Core.Shared.Response<IEnumerable<Core.Models.PurchaseInvoicedetails.OutputModel>> purchasedetailsByInvoiceId;
                using (var app = await _services.InitializeAsync())
                {
                    // The Id is read when the call starts. If the user picks another row while it
                    // runs, the result still belongs to the earlier row.
                    purchasedetailsByInvoiceId = await app.PurchaseInvoice.GetPurchaseDetailsById(PurchaseInvoiceSelectedRow.Id);
                }
                if (!purchasedetailsByInvoiceId.IsValid)
                {
                    _services.DisplayMessage(purchasedetailsByInvoiceId);
                    return;
                }
                this.PurchaseInvoiceDetailGridRows.Replace(purchasedetailsByInvoiceId.Model.ToOutputModel());

            }
            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoices / GetPurchaseDetailsById ", PurchaseInvoiceSelectedRow, ex);
            }
        }
        /// <summary>
        /// Fetches the extended invoice model for the selected row and stores it in PurchaseInvoice
        /// for later use.
        /// </summary>
        public async Task GetPurchaseWithDetailsById()
        {
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
                return;
            }
            try
            {
                Core.Shared.Response<ExtendOutputModel> purchasedetailsByInvoiceId;
                using (var app = await _services.InitializeAsync())
                {
                    purchasedetailsByInvoiceId = await app.PurchaseInvoice.GetPurchaseWithDetailsById(PurchaseInvoiceSelectedRow.Id);
                }
                if (!purchasedetailsByInvoiceId.IsValid)
                {
                    _services.DisplayMessage(purchasedetailsByInvoiceId);
                    return;
                }
                this.PurchaseInvoice = purchasedetailsByInvoiceId.Model;

            }
            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoices / GetPurchaseWithDetailsById ", PurchaseInvoiceSelectedRow, ex);
            }
        }

        public async Task SearchAsync()
        {
            // Classification is fixed to Purchase here, so this search only asks for
            // purchase-classified invoices whatever the user enters.
            var filterModel = new FilterModel
            {
                TargetAccountName = SearchAccountName,
                Number = SearchNumber,
                SupplierInvoiceNumber = SearchSupplierInvoiceNumber,
                DateFrom = SearchDateFrom,
                DateTo = SearchDateTo,
                Classification = Core.Models.Enums.PurchaseInvoice.InvoiceClassification.Purchase,
            };

            // The department comes from the shared filter context rather than from a property of
            // this view model, and sub-departments are included according to its flag.
            filterModel.DepartmentId = DepartmentFilter.GetEffectiveDepartmentId();
            filterModel.IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments;

            try
            {
                Core.Shared.Response<ICollection<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.IndexAsync(filterModel);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // An empty result clears the grid and shows a message but does not call
                // ClearDetails, so detail lines from an earlier selection can remain.
                if (response.Model.Count < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    PurchaseInvoiceGridRows.Clear();
                    return;
                }
                this.PurchaseInvoiceGridRows.Replace(response.Model.ToGrid());

                ClearDetails();

            }

            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoice / IndexViewModel / SearchAsync ", filterModel, ex);
            }
        }

        /// <summary>
        /// Resets every filter to its starting value and runs a fresh search, which uses the
        /// department filter as it currently stands.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            SearchAccountName = null;
            SearchNumber = 0;
            SearchSupplierInvoiceNumber = null;
            SearchDateFrom = DateTime.Now.Date;
            SearchDateTo = DateTime.Now.Date;
            await SearchAsync();
        }

        /// <summary>
        /// Command entry point: it captures the current token and passes it, together with the Guid
        /// overload, to SafeExcuteAsync.
        /// </summary>
        private async Task DeleteAsync()
        {
            var request = IdempotentId;
            await _services.SafeExcuteAsync(DeleteAsync, request);
        }

        public async Task DeleteAsync(Guid idempotentId)
        {
            // A token that no longer matches returns silently. After a successful delete the token
            // is regenerated, so a request that still carries the old token does nothing.
            if (idempotentId != this.IdempotentId)
            {
                return;
            }
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
                return;
            }

            // Nothing is sent to the server unless the user confirms.
            if (!_services.Confirm(Messages.ConfirmDelete))
            {
                return;
            }

            // This empty model is only passed to the error log.
            var model = new EditModel();

            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var response = await app.PurchaseInvoice.DeleteAsync(PurchaseInvoiceSelectedRow.Id);
                    // The response message is shown both on success and on failure.
                    _services.DisplayMessage(response);

                    if (!response.IsValid)
                    {
                        // On failure the grid is refreshed from the server with the current
                        // filters, so it reflects what actually exists.
                        await SearchAsync();
                        return;
                    }
                    // On success the row is removed locally instead of reloading, the details are
                    // cleared and a new token is issued for the next delete.
                    this.PurchaseInvoiceGridRows.Remove(PurchaseInvoiceSelectedRow);
                    this.PurchaseInvoiceDetailGridRows.Clear();
                    this.IdempotentId = Guid.NewGuid();
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoices/IndexViewModel / DeleteAsync ", model, ex);
            }


        }

        private void ClearDetails()
        {
            this.PurchaseInvoiceDetailGridRows.Clear();
        }

        /// <summary>
        /// Enables the commands only when the current user holds the PurchaseInvoice permission.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.PurchaseInvoice);
        }

        /// <summary>
        /// Builds sales invoice input rows from the selected purchase invoice's lines and opens a
        /// sales invoice view prefilled with them.
        /// </summary>
        private async Task OpenSalesInvoiceAsync()
        {
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
                return;
            }
            try
            {
                using (var app = await _services.InitializeAsync())
                {
                    var purchasewithDetails = await app.PurchaseInvoice
                        .GetExtendPurchaseWithDetailsById(PurchaseInvoiceSelectedRow.Id);
                    // A missing model is treated like an invalid response: the message is shown
                    // and no view opens.
                    if (!purchasewithDetails.IsValid || purchasewithDetails.Model == null)
                    {
                        _services.DisplayMessage(purchasewithDetails);
                        return;
                    }
                    var newGridRow = new List<InputDetailGridRow>();
                    // Caches unit lists per item, so each distinct item is queried only once. For
                    // example, three lines for the same item trigger a single unit lookup.
                    var unitsByItem = new Dictionary<Guid, List<ItemUnitsModel>>();
                    foreach (var details in purchasewithDetails.Model.PurchaseInvoicedetails)
                    {
                        var itemId = details.Item.Key;
                        if (!unitsByItem.TryGetValue(itemId, out var salesUnits))
                        {
                            var unitsResponse = await app.PurchaseInvoice.GetItemMeasureUnitByItemIdAsync(itemId);
                            // A failed or empty unit lookup gives an empty list rather than
                            // stopping the conversion. That line still gets a row, with no units
                            // to choose from.
                            salesUnits = unitsResponse.IsValid && unitsResponse.Model != null
                                ? unitsResponse.Model.Select(m => new ItemUnitsModel
                                {
                                    Id = m.MeasureUnit.Key,
                                    Name = m.MeasureUnit.Value,
                                    Barcode = m.Barcode,
                                    PiceQuantity = m.QuantityOfBox,
                                    Price = m.SalsePrice,
                                    SecondPrice = m.SecondPrice,
                                    ThirdPrice = m.ThirdPrice
                                }).ToList()
                                : new List<ItemUnitsModel>();
                            unitsByItem[itemId] = salesUnits;
                        }
                        // The line's sale price is used when it is positive, otherwise its
                        // purchase price. For example, SalePrice 0, Price 12 and Quantity 5 give a
                        // price of 12 and a total of 60.
                        var unitPrice = details.SalePrice > 0 ? details.SalePrice : details.Price;
                        // The line's own unit is looked up among the item's sales units to get the
                        // pieces per unit; when it is not found, the quantity falls back to 1.
                        var salesUnit = salesUnits.FirstOrDefault(u => u.Id == details.MeasureUnit.Key);
                        var newDetails = new InputDetailGridRow
                        {
                            Item = details.Item,
                            MeasureUnit = details.MeasureUnit,
                            MeasureUnitPiceQuantity = salesUnit?.PiceQuantity ?? 1,
                            MeasureUnites = salesUnits,
                            Quantity = details.Quantity,
                            Price = unitPrice,
                            TotalPrice = unitPrice * details.Quantity,
                            Reduction = 0,
                            InvoicePercentageReduction = 0,
                            NetValue = unitPrice * details.Quantity,
                        };
                        newGridRow.Add(newDetails);
                    }

                    // The view opens while the service scope is still open; the scope is disposed
                    // once this call returns.
                    OpenViewHelper.OpenAppropriateSalesInvoiceView(newGridRow);
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"PurchaseInvoices / IndexViewModel / OpenSalesInvoiceAsync ",
                    PurchaseInvoiceSelectedRow, ex);
            }
        }
    }
}
