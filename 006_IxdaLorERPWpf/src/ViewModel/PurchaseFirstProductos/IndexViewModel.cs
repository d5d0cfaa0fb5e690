/*
 * Lists purchase invoices marked as first products, with a search filter and a detail pane for the
 * selected invoice. LoadAsync fills the invoice grid from IndexFirstProductoAsync, and SearchAsync
 * refills it from a FilterModel built from the Search* properties. Selecting a row starts two
 * loads: one for the detail rows and one for the full invoice model. Each service call opens its
 * own ERPApp through InitializeAsync and disposes it when the call ends. An invalid result is
 * shown through DisplayMessage, and an exception is logged instead of being rethrown.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoiceDetails;
using IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region  ==========  MEMBERS  ==========
        /// <summary>
        /// The grid collections are created empty and are refilled through Replace and Clear on the
        /// same instance, so the view stays bound to one collection.
        /// </summary>
        private ObservableCollection<PurchaseInvoiceGridRow> _purchaseInvoiceGridRows = [];
        private PurchaseInvoiceGridRow _purchaseInvoiceSelectedRow;
        private ObservableCollection<PurchaseInvoiceDetailsRow> _purchaseInvoiceDetailGridRows = [];
        private int _searchNumber;
        private string _searchAccountName;
        private string _searchSupplierInvoiceNumber;
        private ERPServices _services;
        /// <summary>
        /// Shared current-user instance; CanView reads its permissions to enable both commands.
        /// </summary>
        public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Both ends of the date filter start at today's date with no time part, and
        /// ClearSearchAsync resets them to the same value.
        /// </summary>
        private DateTime _searchDateFrom = DateTime.Now.Date;
        private DateTime _searchDateTo = DateTime.Now.Date;
        private ExtendOutputModel _purchaseInvoice;
        #endregion

        #region  ==========  PROPERTIES  ==========

        public Guid Id { get; set; }
        public ObservableCollection<PurchaseInvoiceGridRow> PurchaseInvoiceGridRows
        {
            get => _purchaseInvoiceGridRows;
            set
            {
                _purchaseInvoiceGridRows = value;
                OnPropertyChange(nameof(PurchaseInvoiceGridRows));
            }
        }
        public PurchaseInvoiceGridRow PurchaseInvoiceSelectedRow
        {
            get => _purchaseInvoiceSelectedRow;
            set
            {
                _purchaseInvoiceSelectedRow = value;
                OnPropertyChange(nameof(PurchaseInvoiceSelectedRow));
                // A non-null selection starts both detail loads without awaiting them, so they
                // finish independently and in either order. Each load catches and logs its own
                // exceptions. Setting the selection to null starts no load and leaves the earlier
                // details in place.
                if (PurchaseInvoiceSelectedRow != null)
                {
                    _ = GetPurchaseDetailsById();
                    _ = GetPurchaseWithDetailsById();
                }
            }
        }
        /// <summary>
        /// Holds the complete invoice with its details, as loaded by GetPurchaseWithDetailsById for
        /// the selected row.
        /// </summary>
        public ExtendOutputModel PurchaseInvoice
        {
            get => _purchaseInvoice;
            set
            {
                _purchaseInvoice = value;
               
            }
        }
        public int SearchNumber
        {
            get => _searchNumber;
            set
            {
                _searchNumber = value;
                OnPropertyChange(nameof(SearchNumber));
            }
        }
        public string SearchAccountName
        {
            get => _searchAccountName;
            set
            {
                _searchAccountName = value;
                OnPropertyChange(nameof(SearchAccountName));
            }
        }
        public string SearchSupplierInvoiceNumber
        {
            get => _searchSupplierInvoiceNumber;
            set
            {
                _searchSupplierInvoiceNumber = value;
                OnPropertyChange(nameof(SearchSupplierInvoiceNumber));
            }
        }
        public DateTime SearchDateFrom
        {
            get => _searchDateFrom;
            set
            {
                _searchDateFrom = value;
                OnPropertyChange(nameof(SearchDateFrom));
            }
        }
        public DateTime SearchDateTo
        {
            get => _searchDateTo;
            set
            {
                _searchDateTo = value;
                OnPropertyChange(nameof(SearchDateTo));
            }
        }
        public ObservableCollection<PurchaseInvoiceDetailsRow> PurchaseInvoiceDetailGridRows
        {
            get => _purchaseInvoiceDetailGridRows;
            set
            {
                _purchaseInvoiceDetailGridRows = value;
                OnPropertyChange(nameof(PurchaseInvoiceDetailGridRows));
            }
        }
        public TalroNex.MVVM.ViewModel.RelayCommand ClearSearchCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand SearchCommand { get; }
        #endregion

        #region  ==========  CONSTRUCTORS  ==========
        /// <summary>
        /// Both commands share CanView, so a user without the supplier-consultation permission can
        /// neither search nor clear the filter.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
        }

        /// <summary>
        /// Fills the invoice grid when the view opens. An invalid result shows its message and
        /// leaves the grid as it was. An exception is logged with no payload.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                var pis = await app.PurchaseInvoice.IndexFirstProductoAsync();

                if (!pis.IsValid)
                {
                    _services.DisplayMessage(pis);
                    return;
                }

                PurchaseInvoiceGridRows.Replace(pis.Model.ToGrid());
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseFirstProductos / IndexViewModel / LoadAsync ", null, ex);
            }
        }
        /// <summary>
        /// Loads the detail lines of the selected invoice by its Id and maps them with
        /// ToOutputModel into the detail grid.
        /// </summary>
        private async Task GetPurchaseDetailsById()
        {
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
            }
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                var pis = await app.PurchaseInvoice.GetPurchaseDetailsById(PurchaseInvoiceSelectedRow.Id);

                if (!pis.IsValid)
                {
                    _services.DisplayMessage(pis);
                    return;
                }

                PurchaseInvoiceDetailGridRows.Replace(pis.Model.ToOutputModel());
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseFirstProductos / GetPurchaseDetailsById ", PurchaseInvoiceSelectedRow, ex);
            }

        }

        /// <summary>
        /// Loads the selected invoice together with its details and stores it in PurchaseInvoice;
        /// nothing is changed when the result is invalid.
        /// </summary>
        public async Task GetPurchaseWithDetailsById()
        {
            if (PurchaseInvoiceSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectPurchaseInvoice);
            }
            try
            {
                using ERPApp app = await _services.InitializeAsync();
                var pis = await app.PurchaseInvoice.GetPurchaseWithDetailsById(PurchaseInvoiceSelectedRow.Id);

                if (!pis.IsValid)
                {
                    _services.DisplayMessage(pis);
                    return;
                }
                PurchaseInvoice = pis.Model;
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseFirstProductos / GetPurchaseWithDetailsById ", PurchaseInvoiceSelectedRow, ex);
            }

        }

        /// <summary>
        /// Every search is fixed to the Factura classification with the first-products flag set.
        /// Only the account name, number, supplier invoice number and date range come from the
        /// user.
        /// </summary>
        public async Task SearchAsync()
        {
            FilterModel searchModel = new()
            {
                TargetAccountName = SearchAccountName,
                Number = SearchNumber,
                SupplierInvoiceNumber = SearchSupplierInvoiceNumber,
                DateFrom = SearchDateFrom,
                DateTo = SearchDateTo,
                Classification = InvoiceClassification.Factura,
                IsFirstProductos=true               
            };

            try
            {
                using ERPApp app = await _services.InitializeAsync();
                var pis = await app.PurchaseInvoice.IndexAsync(searchModel);

                if (!pis.IsValid)
                {
                    _services.DisplayMessage(pis);
                    return;
                }

                // An empty result shows NoResultFound and clears the invoice grid instead of
                // keeping the rows from the previous search.
                if (pis.Model.Count < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    PurchaseInvoiceGridRows.Clear();
                    return;
                }

                PurchaseInvoiceGridRows.Replace(pis.Model.ToGrid());
                // The detail grid is emptied after new results arrive, because its rows belong to
                // a selection from the earlier list.
                ClearDetails();
            }
            catch (Exception ex)
            {
                _services.LogError("PurchaseFirstProductos / IndexViewModel / SearchAsync ", searchModel, ex);
            }

        }
        /// <summary>
        /// Resets the filter to its starting values and then searches again. The text fields become
        /// null and the number becomes 0. Both dates become today. The grid then shows today's
        /// first-product invoices.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            SearchAccountName = null;
            SearchNumber = 0;
            SearchSupplierInvoiceNumber = null;
            SearchDateFrom = DateTime.Now.Date;
            SearchDateTo = DateTime.Now.Date;
            ClearDetails();
            await SearchAsync();
        }
        private void ClearDetails()
        {
            PurchaseInvoiceDetailGridRows.Clear();
        }
        #endregion

        #region  ==========  METHODS  ==========
        /// <summary>
        /// Gates both commands on the ConsultaProveedores permission of the shared current user.
        /// </summary>
        private bool CanView()
            => _currentUser.HasPermission(Core.EnumPermission.ConsultaProveedores);
        #endregion
    }
}
