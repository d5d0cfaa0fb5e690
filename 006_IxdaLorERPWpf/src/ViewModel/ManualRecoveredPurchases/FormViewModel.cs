/*
 * Backs a WPF form for entering a new manual recovered-purchase invoice or editing a saved one.
 * The invoice has a header (number, date, target account, inventory, payment account, paid value)
 * and a grid of item/unit detail rows whose line totals sum into Total. LoadAsync, or
 * LoadEditAsync in edit mode, fills the lookup lists. Typed searches, barcode scans and item picks
 * then load the chosen item's measure units asynchronously, and _unitsLoadInFlight lets insertion
 * wait for that load before it validates. Saving goes through SafeSaveAsync, which disables every
 * command through CanExcute and hands the current IdempotentId to CreateAsync or EditAsync; both
 * return early when that id no longer matches, and it is replaced after a successful save or a
 * clear.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases.Report;
using TalroNex.MVVM.ViewModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.PreloadModel;
using InputModel = IxdaLor.ERP.Core.Models.ManualRecoveredPurchases.InputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;

/// <summary>
/// Every setter below raises OnPropertyChange from the base class so bound controls refresh;
/// several setters also start server lookups.
/// </summary>
public class FormViewModel : NotifyPropertyChanged
{
	private readonly ERPServices _services;
	/// <summary>
	/// Supplies UserId for saved models and the permission checks in CanSave.
	/// </summary>
	public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

	private int _number;
	private DateTime _date = DateTime.Now;
	private decimal _total;
	private decimal _paidValue;
	/// <summary>
	/// The print checkbox starts from the stored setting on each new form.
	/// </summary>
	private bool _isPrint = ERPSettingProperty.PrintRecoveredPurchases;
	private KeyValuePair _selectedPaymentAccount;
	private KeyValuePair _selectedInventory;

	private string _searchTargetAccount;
	private KeyValuePair _selectedTargetAccount;

	private string _searchNameOrBarcode;
	private MeasureUnitWQuntityModelCostom _selectedItem;
	private MeasureUnitModel _selectedItemMeasureUnit;
	private decimal _price;
	/// <summary>
	/// Set by SelectItemRow just before SelectedItem is assigned, then read and cleared by
	/// OnSelectedItemChangeAsync to pick the unit that owns a scanned barcode.
	/// </summary>
	private string _pendingUnitBarcode;
	// Settled task whose completion means "the measure-unit options for _selectedItem are
	// loaded". Lets Insert wait on the async unit load instead of re-issuing it.
	private Task _unitsLoadInFlight = Task.CompletedTask;
	/// <summary>
	/// Key of the item whose units currently fill ItemMeasureUnits; it is Guid.Empty while a load
	/// runs or after a failed load, and InsertDetailAsync refuses to insert when it differs from
	/// SelectedItem's key.
	/// </summary>
	private Guid _unitsItemId;
	private ManualRecoveredPurchaseDetailRow _selectedDetailRow;
	private readonly bool _isEditMode;
	private readonly Guid _editId;
	private readonly IndexViewModel _refreshTarget;
	/// <summary>
	/// Captured from the loaded invoice; EditAsync sends these ids rather than the current
	/// selections.
	/// </summary>
	private Guid _editTargetAccountId;
	private Guid _editInventoryId;
	/// <summary>
	/// Gates all four commands; SafeSaveAsync clears it for the length of a save.
	/// </summary>
	private bool _canExcute = true;

	private ObservableCollection<KeyValuePair> _paymentAccounts = new();
	private ObservableCollection<KeyValuePair> _inventories = new();
	private ObservableCollection<KeyValuePair> _targetAccounts = new();
	private ObservableCollection<MeasureUnitWQuntityModelCostom> _itemRows = new();
	private ObservableCollection<MeasureUnitModel> _itemMeasureUnits = new();
	private decimal _quantity = 1;
	private ObservableCollection<ManualRecoveredPurchaseDetailRow> _detailRows = new();

	public event EventHandler CloseRequested;
	public RelayCommand InsertDetailCommand { get; }
	public RelayCommand RemoveDetailCommand { get; }
	public RelayCommand CreateCommand { get; }
	public RelayCommand ClearCommand { get; }

	public Guid IdempotentId { get; private set; }
	public bool IsEditMode => _isEditMode;
	public bool IsNotEditMode => !_isEditMode;

	public FormViewModel()
	{
		_services = new ERPServices();

		// Inserting a row needs the same create/update permission as saving.
		InsertDetailCommand = new RelayCommand(InsertDetailAsync, () => CanExcute && CanSave());
		RemoveDetailCommand = new RelayCommand(RemoveSelectedDetailAsync, () => CanExcute && CanRemoveSelectedDetail());
		CreateCommand = new RelayCommand(SafeSaveAsync, () => CanExcute && CanSave());
		ClearCommand = new RelayCommand(ClearAndReloadNumberAsync, () => CanExcute);

		// A fresh id per form instance; ClearAllAsync and a successful edit replace it.
		IdempotentId = Guid.NewGuid();
	}

	/// <summary>
	/// Edit-mode constructor; chaining to this() builds the commands and the first IdempotentId
	/// exactly as for a new invoice.
	/// </summary>
	public FormViewModel(Guid editId, IndexViewModel refreshTarget) : this()
	{
		_isEditMode = true;
		_editId = editId;
		_refreshTarget = refreshTarget;
	}

	#region Properties

	public int Number
	{
		get => _number;
		set { _number = value; OnPropertyChange(nameof(Number)); }
	}

	public DateTime Date
	{
		get => _date;
		set { _date = value; OnPropertyChange(nameof(Date)); }
	}

	public bool IsPrint
	{
		get => _isPrint;
		set { _isPrint = value; OnPropertyChange(nameof(IsPrint)); }
	}

	public ObservableCollection<KeyValuePair> PaymentAccounts
	{
		get => _paymentAccounts;
		set { _paymentAccounts = value; OnPropertyChange(nameof(PaymentAccounts)); }
	}

	public KeyValuePair SelectedPaymentAccount
	{
		get => _selectedPaymentAccount;
		set { _selectedPaymentAccount = value; OnPropertyChange(nameof(SelectedPaymentAccount)); }
	}

	public ObservableCollection<KeyValuePair> Inventories
	{
		get => _inventories;
		set { _inventories = value; OnPropertyChange(nameof(Inventories)); }
	}

	public KeyValuePair SelectedInventory
	{
		get => _selectedInventory;
		set { _selectedInventory = value; OnPropertyChange(nameof(SelectedInventory)); }
	}

	public string SearchTargetAccount
	{
		get => _searchTargetAccount;
		set
		{
			_searchTargetAccount = value;
			OnPropertyChange(nameof(SearchTargetAccount));
			// In edit mode the target account is fixed, so typing does not query accounts.
			if (!_isEditMode && !string.IsNullOrWhiteSpace(SearchTargetAccount))
			{
				// The search starts without being awaited, so the setter returns at once; the
				// search logs its own exceptions.
				OnSearchTargetAccountChange().GetAwaiter();
			}
		}
	}

	public ObservableCollection<KeyValuePair> TargetAccounts
	{
		get => _targetAccounts;
		set { _targetAccounts = value; OnPropertyChange(nameof(TargetAccounts)); }
	}

	public KeyValuePair SelectedTargetAccount
	{
		get => _selectedTargetAccount;
		set { _selectedTargetAccount = value; OnPropertyChange(nameof(SelectedTargetAccount)); }
	}

	public string SearchNameOrBarcode
	{
		get => _searchNameOrBarcode;
		set
		{
			_searchNameOrBarcode = value;
			OnPropertyChange(nameof(SearchNameOrBarcode));
			if (!string.IsNullOrWhiteSpace(SearchNameOrBarcode))
			{
				// Text that already equals the selected item's name does not trigger a fresh
				// query.
				if (SearchNameOrBarcode != SelectedItem?.Item.Value)
				{
					OnSearchNameOrBarcodeChange().GetAwaiter();
				}
			}
			else if (string.IsNullOrWhiteSpace(SearchNameOrBarcode))
			{
				// Blank text empties the suggestion list.
				ItemRows.Clear();
			}
		}
	}

	public ObservableCollection<MeasureUnitWQuntityModelCostom> ItemRows
	{
		get => _itemRows;
		set { _itemRows = value; OnPropertyChange(nameof(ItemRows)); }
	}

	public MeasureUnitWQuntityModelCostom SelectedItem
	{
		get => _selectedItem;
		set
		{
			_selectedItem = value;
			OnPropertyChange(nameof(SelectedItem));
			if (SelectedItem != null)
			{
				// Stored so InsertDetailAsync and WaitForUnitsLoadAsync can await the latest unit
				// load; assigning null leaves the previous task in place.
				_unitsLoadInFlight = OnSelectedItemChangeAsync();
				_unitsLoadInFlight.GetAwaiter();
			}
		}
	}

	public ObservableCollection<MeasureUnitModel> ItemMeasureUnits
	{
		get => _itemMeasureUnits;
		set { _itemMeasureUnits = value; OnPropertyChange(nameof(ItemMeasureUnits)); }
	}

	public MeasureUnitModel SelectedItemMeasureUnit
	{
		get => _selectedItemMeasureUnit;
		set
		{
			_selectedItemMeasureUnit = value;
			OnPropertyChange(nameof(SelectedItemMeasureUnit));
			// Picking a unit overwrites any typed price with that unit's LastPurchasePrice;
			// clearing the unit leaves Price as it was.
			if (SelectedItemMeasureUnit != null)
			{
				// Use cost, not sale price.
				Price = SelectedItemMeasureUnit.LastPurchasePrice;
			}
		}
	}

	public decimal Quantity
	{
		get => _quantity;
		set { _quantity = value; OnPropertyChange(nameof(Quantity)); }
	}

	public decimal Price
	{
		get => _price;
		set { _price = value; OnPropertyChange(nameof(Price)); }
	}

	public ObservableCollection<ManualRecoveredPurchaseDetailRow> DetailRows
	{
		get => _detailRows;
		set { _detailRows = value; OnPropertyChange(nameof(DetailRows)); }
	}

	public ManualRecoveredPurchaseDetailRow SelectedDetailRow
	{
		get => _selectedDetailRow;
		set { _selectedDetailRow = value; OnPropertyChange(nameof(SelectedDetailRow)); }
	}

	/// <summary>
	/// Remaining has no field of its own, so the Total and PaidValue setters raise its change.
	/// </summary>
	public decimal Total
	{
		get => _total;
		set
		{
			_total = value;
			OnPropertyChange(nameof(Total));
			OnPropertyChange(nameof(Remaining));
		}
	}

	public decimal PaidValue
	{
		get => _paidValue;
		set
		{
			_paidValue = value;
			OnPropertyChange(nameof(PaidValue));
			OnPropertyChange(nameof(Remaining));
		}
	}

	/// <summary>
	/// E.g. Total 150 and PaidValue 100 give 50.
	/// </summary>
	public decimal Remaining => Total - PaidValue;

	public bool CanExcute
	{
		get => _canExcute;
		set
		{
			_canExcute = value;
			OnPropertyChange(nameof(CanExcute));
			// Buttons re-query their CanExecute so they grey out or re-enable together.
			CreateCommand.RaiseCanExecuteChanged();
			ClearCommand.RaiseCanExecuteChanged();
			InsertDetailCommand.RaiseCanExecuteChanged();
			RemoveDetailCommand.RaiseCanExecuteChanged();
		}
	}

	#endregion

	public async Task LoadAsync()
	{
		// Without an open session nothing is loaded and no message is shown.
		if (!_services.IsSessionOpen())
		{
			return;
		}

		try
		{
			Response<PreloadModel> response;
			// The app is disposed before the response is processed; each server call below follows
			// the same pattern.
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.LoadAsync();
			}

			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			Number = response.Model.MaxNumber;
			PaymentAccounts.Replace(response.Model.PaymentAccounts);
			// Defaults to the account whose key is TreasuryAccountId; stays null when that account
			// is not in the list.
			SelectedPaymentAccount = PaymentAccounts.Where(a => a.Key == ERPSettingProperty.TreasuryAccountId).FirstOrDefault();

			Inventories.Replace(response.Model.Inventories);
			// If only one warehouse is accessible to this user, preselect it so the
			// user doesn't have to pick it manually each time.
			if (Inventories.Count == 1)
			{
				SelectedInventory = Inventories.First();
			}
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / LoadAsync ", null, ex);
		}
	}

	public async Task LoadEditAsync()
	{
		// Loads the lookup lists first so the saved inventory and payment account can be matched
		// against them; the Number set by LoadAsync is then overwritten by the invoice's own
		// number.
		await LoadAsync();

		try
		{
			Response<OutputEditModel> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.GetForEditAsync(_editId);
			}

			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			if (response.Model is null)
			{
				_services.DisplayMessage(Messages.RecoveredPurchaseInvoiceNotFound);
				return;
			}

			OutputEditModel model = response.Model;

			_editTargetAccountId = model.TargetAccountId;
			_editInventoryId = model.InventoryId;

			Number = model.Number;
			Date = model.Date;
			// Null when the saved inventory is not in the user's list; EditAsync sends
			// _editInventoryId regardless.
			SelectedInventory = Inventories.FirstOrDefault(i => i.Key == model.InventoryId);
			SelectedPaymentAccount = model.PaymentAccountId.HasValue
				? PaymentAccounts.FirstOrDefault(p => p.Key == model.PaymentAccountId.Value)
				: null;

			// Since edit mode disables the account search, the list holds only the saved account.
			KeyValuePair targetAccount = new KeyValuePair { Key = model.TargetAccountId, Value = model.TargetAccountName };
			TargetAccounts.Replace(new[] { targetAccount });
			SelectedTargetAccount = targetAccount;

			DetailRows.Clear();
			foreach (DetailEditModel detail in model.Details)
			{
				// Quantity is rounded to 3 decimals for display, while TotalPrice is taken from
				// the server as stored, not recomputed.
				ManualRecoveredPurchaseDetailRow row = new ManualRecoveredPurchaseDetailRow
				{
					Id = detail.Id,
					ItemMeasureUnitId = detail.ItemMeasureUnitId,
					ItemName = detail.ItemName,
					MeasureUnitName = detail.MeasureUnitName,
					Quantity = decimal.Round(detail.Quantity, 3),
					Price = detail.Price,
					TotalPrice = detail.TotalPrice
				};
				// Subscribing lets a change to a row's TotalPrice recompute the invoice Total.
				row.PropertyChanged += DetailRow_PropertyChanged;
				DetailRows.Add(row);
			}

			// Taken from the saved invoice rather than summed from the rows; the next row change
			// recomputes it.
			Total = model.Total;
			PaidValue = model.PaidValue;
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / LoadEditAsync ", _editId, ex);
		}
	}

	private async Task OnSearchTargetAccountChange()
	{
		try
		{
			Response<ICollection<KeyValuePair>> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.FilterAccountMAsync(SearchTargetAccount);
			}

			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			TargetAccounts.Replace(response.Model);
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, ex);
		}
	}

	private async Task OnSearchNameOrBarcodeChange()
	{
		try
		{
			Response<ICollection<MeasureUnitWQuntityModelCostom>> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.FilterItemMAsync(SearchNameOrBarcode);
			}

			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			ItemRows.Replace(response.Model);
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / OnSearchNameOrBarcodeChange ", SearchNameOrBarcode, ex);
		}
	}

	private async Task OnSelectedItemChangeAsync()
	{
		// Captured before the awaits because SelectedItem can change while the load runs.
		Guid itemId = SelectedItem.Item.Key;

		// The pending barcode is consumed here and normalized (lowercased, trimmed) for
		// comparison; clearing _unitsItemId makes InsertDetailAsync refuse until this load
		// succeeds.
		string? scannedBarcode = _pendingUnitBarcode?.ToLower().Trim();
		_pendingUnitBarcode = null;
		_unitsItemId = Guid.Empty;
		ItemMeasureUnits.Clear();
		SelectedItemMeasureUnit = null;
		// Set explicitly because setting the unit to null does not reset the price.
		Price = 0;

		try
		{
			Response<List<MeasureUnitModel>> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.GetItemMeasureUnitsAsync(itemId);
			}

			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}

			ItemMeasureUnits.Replace(response.Model);
			// Marks the units as belonging to itemId only after a valid response; on failure the
			// id stays Empty.
			_unitsItemId = itemId;

			if (!string.IsNullOrWhiteSpace(scannedBarcode))
			{
				// Compares trimmed, lowercased barcodes, so a scanned " AB12 " matches a stored
				// "ab12".
				MeasureUnitModel? byBarcode = ItemMeasureUnits.FirstOrDefault(u =>
					u.Barcodes != null && u.Barcodes.Any(b => b != null && b.ToLower().Trim() == scannedBarcode));

				if (byBarcode is null)
				{
					// No unit is selected here, so a later insert shows the select-item message.
					_services.DisplayMessage(Messages.ScannedBarcodeUnitNotResolved);
					return;
				}

				SelectedItemMeasureUnit = byBarcode;
			}
			else
			{
				// With zero or one unit, that unit or null; otherwise the first unit with
				// QuantityOfBox above 1, else the first. E.g. units piece (1) and box (12) select
				// box.
				SelectedItemMeasureUnit = ItemMeasureUnits.Count <= 1
					? ItemMeasureUnits.FirstOrDefault()
					: ItemMeasureUnits.FirstOrDefault(u => u.QuantityOfBox > 1)
						?? ItemMeasureUnits.FirstOrDefault();
			}

			// A non-positive quantity left over from earlier entry is reset to 1.
			if (Quantity <= 0)
			{
				Quantity = 1;
			}
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / OnSelectedItemChangeAsync ", itemId, ex);
		}
	}

	/// <summary>
	/// Returns true when at least one item was found, whether it was selected directly or listed
	/// for the user, and false on no match, an invalid response or an exception, without showing a
	/// message, so the caller can call NotifyItemNotFound.
	/// </summary>
	public async Task<bool> GetItemByBarcodeAsync(string barcode)
	{
		try
		{
			Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.GetItemsByBarcodeAsync(barcode);
			}

			if (!response.IsValid || response.Model is null)
			{
				return false;
			}

			List<MeasureUnitWQuntityModelCostom> items = response.Model.ToList();
			if (items.Count == 0)
			{
				return false;
			}
			if (items.Count == 1)
			{
				// Exactly one item owns this barcode — select it and pass the scanned
				// barcode so the unit resolves to the scanned unit.
				SelectItemRow(items[0], barcode);
				return true;
			}

			// Multiple items share this barcode — let the user pick among them.
			ItemRows.Replace(items);
			return true;
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / GetItemByBarcodeAsync ", barcode, ex);
			return false;
		}
	}

	/// <summary>
	/// Same true/false contract as GetItemByBarcodeAsync. E.g. searching "tea" with results "Tea"
	/// and "Tea Cup" selects "Tea"; results "Tea Cup" and "Tea Pot" are listed for the user
	/// instead.
	/// </summary>
	public async Task<bool> GetItemByNameAsync(string itemName)
	{
		try
		{
			Response<ICollection<MeasureUnitWQuntityModelCostom>> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.FilterItemMAsync(itemName);
			}

			if (!response.IsValid || response.Model is null)
			{
				return false;
			}

			List<MeasureUnitWQuntityModelCostom> items = response.Model.ToList();
			if (items.Count == 0)
			{
				return false;
			}

			// The search may also match barcodes/parents — prefer an exact name match.
			MeasureUnitWQuntityModelCostom? exactMatch = items.FirstOrDefault(m =>
				string.Equals(m.Item.Value?.Trim(), itemName.Trim(), StringComparison.OrdinalIgnoreCase));

			if (exactMatch is not null || items.Count == 1)
			{
				SelectItemRow(exactMatch ?? items[0], null);
				return true;
			}

			ItemRows.Replace(items);
			return true;
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / GetItemByNameAsync ", itemName, ex);
			return false;
		}
	}

	// Surface an item/barcode that could not be resolved instead of failing silently.
	public void NotifyItemNotFound()
	{
		_services.DisplayMessage(Messages.ItemNotFound);
	}

	// Waits until the measure-unit list for SelectedItem is loaded (if a load is in flight).
	public async Task WaitForUnitsLoadAsync()
	{
		Task inFlight;
		do
		{
			inFlight = _unitsLoadInFlight;
			await inFlight;
		}
		while (!ReferenceEquals(inFlight, _unitsLoadInFlight));
	}

	/// <summary>
	/// The pending barcode must be set before SelectedItem, because the setter starts the load that
	/// reads it; the row is added to ItemRows so the bound list contains the selected item.
	/// </summary>
	private void SelectItemRow(MeasureUnitWQuntityModelCostom row, string? scannedBarcode)
	{
		_pendingUnitBarcode = scannedBarcode;
		if (!ItemRows.Contains(row))
		{
			ItemRows.Add(row);
		}

		SelectedItem = row;
	}

	private async Task InsertDetailAsync()
	{
		// Waits only for the load that is current when the command starts.
		await _unitsLoadInFlight;

		if (SelectedInventory is null)
		{
			_services.DisplayMessage(Messages.SelectInventory);
			return;
		}

		// Also rejects units from an earlier item's list, or a list still loading, by checking
		// _unitsItemId and list membership.
		if (SelectedItem is null || SelectedItemMeasureUnit is null
			|| _unitsItemId != SelectedItem.Item.Key
			|| !ItemMeasureUnits.Contains(SelectedItemMeasureUnit))
		{
			_services.DisplayMessage(Messages.SelectItem);
			return;
		}

		if (Quantity <= 0)
		{
			_services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
			return;
		}

		if (Price <= 0)
		{
			_services.DisplayMessage(TranslationSource.Instance["PriceMustBeGreaterThanZero"]);
			return;
		}

		// Each item unit may appear once; the same item in a different unit is allowed. A repeat
		// selects the existing row instead of adding one.
		ManualRecoveredPurchaseDetailRow existing = DetailRows.FirstOrDefault(d => d.ItemMeasureUnitId == SelectedItemMeasureUnit.Id);
		if (existing is not null)
		{
			_services.DisplayMessage(TranslationSource.Instance["RecoveredItemUnitAlreadyPresent"]);
			SelectedDetailRow = existing;
			return;
		}

		// TotalPrice is quantity times price, e.g. 3 × 2.50 = 7.50.
		ManualRecoveredPurchaseDetailRow detailRow = new ManualRecoveredPurchaseDetailRow
		{
			ItemMeasureUnitId = SelectedItemMeasureUnit.Id,
			ItemName = SelectedItem.Item.Value,
			MeasureUnitName = SelectedItemMeasureUnit.MeasureUnit.Value,
			Quantity = Quantity,
			Price = Price,
			TotalPrice = Quantity * Price
		};

		detailRow.PropertyChanged += DetailRow_PropertyChanged;
		DetailRows.Add(detailRow);
		SelectedDetailRow = DetailRows.Last();

		CalculateTotalInvoice();
		// Runs after the total so the entry fields are reset only once the row is in place.
		ClearItemEntry();

		await Task.CompletedTask;
	}

	private async Task RemoveSelectedDetailAsync()
	{
		// Selection moves to the previous row, or to the new first row when the first was removed;
		// e.g. removing index 2 of 4 selects index 1.
		int index = DetailRows.IndexOf(SelectedDetailRow);
		DetailRows.Remove(SelectedDetailRow);
		SelectedDetailRow = index > 0 ? DetailRows[index - 1] : DetailRows.FirstOrDefault();
		CalculateTotalInvoice();

		await Task.CompletedTask;
	}

	private void DetailRow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Only TotalPrice changes trigger a recompute.
		if (e.PropertyName == nameof(ManualRecoveredPurchaseDetailRow.TotalPrice))
		{
			CalculateTotalInvoice();
		}
	}

	private void CalculateTotalInvoice()
	{
		// An empty grid sums to 0.
		Total = DetailRows.Sum(d => d.TotalPrice);
	}

	private async Task SafeSaveAsync()
	{
		// Ignores a second save while one is already running.
		if (!CanExcute)
		{
			return;
		}

		// Captured before CanExcute changes so the save runs with the id current at the click.
		Guid idempotentId = IdempotentId;
		CanExcute = false;

		try
		{
			if (_isEditMode)
			{
				await _services.SafeExcuteAsync(EditAsync, idempotentId);
			}
			else
			{
				await _services.SafeExcuteAsync(CreateAsync, idempotentId);
			}
		}
		finally
		{
			// Runs even when the save throws, so the form never stays disabled.
			CanExcute = true;
		}
	}

	private bool HasInvalidDetailRow()
	{
		// The first row with quantity zero or less is named in the message and selected.
		ManualRecoveredPurchaseDetailRow invalid = DetailRows.FirstOrDefault(d => d.Quantity <= 0);
		if (invalid is null)
		{
			return false;
		}

		_services.DisplayMessage($"{Messages.QuantityShouldBeMoreThanZero} — {invalid.ItemName}");
		SelectedDetailRow = invalid;
		return true;
	}

	/// <summary>
	/// A duplicate number is recognized by the MustBeDifferent state together with an ordinal match
	/// of the trimmed message text.
	/// </summary>
	private static bool IsDuplicateNumberFailure(Response response)
	{
		return response.State == ResponseState.MustBeDifferent
			&& string.Equals(
				response.Message?.Trim(),
				Messages.RecoveredPurchaseInvoiceNumberExist?.Trim(),
				StringComparison.Ordinal);
	}

	/// <summary>
	/// Has no try block of its own; exceptions reach CreateAsync's catch.
	/// </summary>
	private async Task ReloadNumberAfterConflictAsync()
	{
		Response<PreloadModel> response;
		using (ERPApp app = await _services.InitializeAsync(false))
		{
			response = await app.ManualRecoveredPurchases.LoadAsync();
		}

		if (!response.IsValid)
		{
			_services.DisplayMessage(response);
			return;
		}

		Number = response.Model.MaxNumber;
		_services.DisplayMessage(TranslationSource.Instance["RecoveredNumberRefreshedAfterConflict"]);
	}

	private async Task CreateAsync(Guid idempotentId)
	{
		if (idempotentId != IdempotentId)
		{
			return;
		}

		// Created before the try so the catch can log it.
		InputModel model = new InputModel();

		try
		{
			if (!_services.IsSessionOpen())
			{
				return;
			}

			if (SelectedTargetAccount is null)
			{
				_services.DisplayMessage(Messages.SelectAccount);
				return;
			}

			if (SelectedInventory is null)
			{
				_services.DisplayMessage(Messages.SelectInventory);
				return;
			}

			if (DetailRows.Count == 0)
			{
				_services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
				return;
			}

			if (HasInvalidDetailRow())
			{
				return;
			}

			// PaidValue must lie between 0 and Total inclusive, and a payment account is required
			// only when something is paid.
			if (PaidValue < 0)
			{
				_services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
				return;
			}

			if (PaidValue > Total)
			{
				_services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
				return;
			}

			if (PaidValue > 0 && SelectedPaymentAccount is null)
			{
				_services.DisplayMessage(Messages.SelectPaymentMethod);
				return;
			}

			// The prompt shows the paid value with three decimals: 12.5 × 1.000m is 12.5000, which
			// rounds to 12.500.
			if (!_services.Confirm(String.Format(Messages.ThePaidRecoveredPurchaseValue, Decimal.Round(PaidValue * 1.000m, 3))))
			{
				return;
			}

			model.Number = Number;
			model.Date = Date;
			model.Total = Total;
			model.PaidValue = PaidValue;
			model.TargetAccountId = SelectedTargetAccount.Key;
			model.PaymentAccountId = SelectedPaymentAccount?.Key;
			model.InventoryId = SelectedInventory.Key;
			model.UserId = _currentUser.Id;
			model.SessionId = ERPSettingProperty.ActiveSessionId;
			model.Details = DetailRows.Select(d => new DetailInputModel
			{
				ItemMeasureUnitId = d.ItemMeasureUnitId,
				Quantity = d.Quantity,
				Price = d.Price,
				TotalPrice = d.TotalPrice
			}).ToList();

			Response<CreatedModel> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.CreateAsync(model);
			}

			// The form keeps its rows and only the number is refreshed, so the user can save
			// again.
			if (IsDuplicateNumberFailure(response))
			{
				await ReloadNumberAfterConflictAsync();
				return;
			}

			// Shown for success and failure alike.
			_services.DisplayMessage(response);

			if (!response.IsValid)
			{
				return;
			}

			// Print the receipt bound to the saved invoice while its data is still on
			// screen — ClearAllAsync below resets SelectedItem/DetailRows and would
			// otherwise hand the report an empty invoice.
			if (IsPrint)
			{
				new ManualRecoveredPurchaseReport(this).Show();
			}

			// The server-returned number is the source of truth for the next number.
			int nextNumber = response.Model.Number + 1;
			// ClearAllAsync also replaces IdempotentId, so a repeated call with the old id returns
			// early.
			await ClearAllAsync();
			Number = nextNumber;
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / CreateAsync ", model, ex);
		}
	}

	private async Task EditAsync(Guid idempotentId)
	{
		if (idempotentId != IdempotentId)
		{
			return;
		}

		InputModel model = new InputModel();

		try
		{
			if (!_services.IsSessionOpen())
			{
				return;
			}

			// Edit mode skips the target-account and inventory checks and the confirmation, since
			// those ids come from the loaded invoice.
			if (DetailRows.Count == 0)
			{
				_services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
				return;
			}

			if (HasInvalidDetailRow())
			{
				return;
			}

			if (PaidValue < 0)
			{
				_services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
				return;
			}

			if (PaidValue > Total)
			{
				_services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
				return;
			}

			if (PaidValue > 0 && SelectedPaymentAccount is null)
			{
				_services.DisplayMessage(Messages.SelectPaymentMethod);
				return;
			}

			model.Number = Number;
			model.Date = Date;
			model.Total = Total;
			model.PaidValue = PaidValue;
			model.TargetAccountId = _editTargetAccountId;
			model.PaymentAccountId = SelectedPaymentAccount?.Key;
			model.InventoryId = _editInventoryId;
			model.UserId = _currentUser.Id;
			model.SessionId = ERPSettingProperty.ActiveSessionId;
			// Rows loaded by LoadEditAsync carry their server Id; rows added through
			// InsertDetailAsync never set it.
			model.Details = DetailRows.Select(d => new DetailInputModel
			{
				Id = d.Id,
				ItemMeasureUnitId = d.ItemMeasureUnitId,
				Quantity = d.Quantity,
				Price = d.Price,
				TotalPrice = d.TotalPrice
			}).ToList();

			Response<string> response;
			using (ERPApp app = await _services.InitializeAsync(false))
			{
				response = await app.ManualRecoveredPurchases.EditAsync(_editId, model);
			}

			_services.DisplayMessage(response);

			if (!response.IsValid)
			{
				return;
			}

			// A new id after success makes a repeated call with the old id return early.
			IdempotentId = Guid.NewGuid();

			if (_refreshTarget is not null)
			{
				// The index list reloads before the form asks to close.
				await _refreshTarget.LoadAsync();
			}

			// The view subscribed to CloseRequested decides how to close.
			CloseRequested?.Invoke(this, EventArgs.Empty);
		}
		catch (Exception ex)
		{
			_services.LogError("ManualRecoveredPurchases / FormViewModel / EditAsync ", model, ex);
		}
	}

	private void ClearItemEntry()
	{
		SelectedItem = null;
		_pendingUnitBarcode = null;
		_unitsItemId = Guid.Empty;
		ItemRows.Clear();
		ItemMeasureUnits.Clear();
		SelectedItemMeasureUnit = null;
		// Writes the field directly so the setter's search or list clearing does not run, then
		// raises the change.
		_searchNameOrBarcode = string.Empty;
		OnPropertyChange(nameof(SearchNameOrBarcode));
		Quantity = 1;
		Price = 0;
	}

	private async Task ClearAndReloadNumberAsync()
	{
		await ClearAllAsync();
		// Edit mode also loses its rows here but does not reload the number or lookups.
		if (!_isEditMode)
		{
			await LoadAsync();
		}
	}

	private async Task ClearAllAsync()
	{
		IdempotentId = Guid.NewGuid();

		DetailRows.Clear();
		SelectedDetailRow = null;
		Total = 0;
		PaidValue = 0;
		Date = DateTime.Now;
		SelectedTargetAccount = null;
		TargetAccounts.Clear();
		// Bypasses the setter for the same reason as in ClearItemEntry.
		_searchTargetAccount = string.Empty;
		OnPropertyChange(nameof(SearchTargetAccount));

		ClearItemEntry();
		_services.ClearErrors();

		await Task.CompletedTask;
	}

	private bool CanSave()
	{
		// The required permission depends on the mode: update when editing, create otherwise.
		return _currentUser.HasPermission(_isEditMode
			? IxdaLor.ERP.Core.EnumPermission.ManualRecoveredPurchasesUpdate
			: IxdaLor.ERP.Core.EnumPermission.ManualRecoveredPurchasesCreate);
	}

	private bool CanRemoveSelectedDetail()
	{
		return SelectedDetailRow is not null;
	}
}
