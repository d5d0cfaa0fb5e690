/*
 * Lists the purchase invoices returned by GetAutoDraftsAsync as read-only grid rows. LoadAsync
 * opens an app scope and fetches the drafts, showing the response message if the response is
 * invalid. Otherwise it flattens each invoice into one AutoDraftGridRow built from its first
 * detail line. Exceptions are logged and leave Drafts unchanged.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AutoDrafts;

/// <summary>
/// One flattened invoice; its properties raise no change notifications, and LoadAsync rebuilds rows
/// rather than editing them in place.
/// </summary>
public class AutoDraftGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
	public Guid Id { get; set; }

	public int Number { get; set; }

	public DateTime Date { get; set; }

	public string DateText => Date.ToShortDateString();

	public string ItemName { get; set; } = default!;

	public decimal Quantity { get; set; }

	/// <summary>
	/// Quantity is passed through TrimDecimal for display; the raw value stays in Quantity.
	/// </summary>
	public decimal QuantityDisplay => Quantity.TrimDecimal();

	public string MeasureUnitName { get; set; } = default!;

	public string InventoryName { get; set; } = default!;

	public string CurrencyName { get; set; } = default!;

	public string? Note { get; set; }
}

public class IndexViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
{
	private readonly IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;

	private ObservableCollection<AutoDraftGridRow> _drafts = new ObservableCollection<AutoDraftGridRow>();

	public ObservableCollection<AutoDraftGridRow> Drafts
	{
		get
		{
			return _drafts;
		}
		set
		{
			_drafts = value;
			OnPropertyChange(this, "Drafts");
		}
	}

	/// <summary>
	/// Plain auto-property with no notification; nothing in this view model reads it.
	/// </summary>
	public AutoDraftGridRow? SelectedDraft { get; set; }

	public IndexViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
	{
		_services = new IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices(window);
	}

	public async Task LoadAsync()
	{
		try
		{
			using IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync(false);
			Response<IEnumerable<IxdaLor.ERP.Core.Entities.PurchaseInvoices.PurchaseInvoice>> response = await app.PurchaseInvoice.GetAutoDraftsAsync();
			if (!response.IsValid)
			{
				_services.DisplayMessage(response);
				return;
			}
			// Only the first detail line of each invoice is used. An invoice with no details or a
			// null detail list gets empty item and unit names and quantity 0. A missing inventory,
			// currency or note becomes an empty string, so Note is never null here.
			var rows = (from p in response.Model
				let detail = p.PurchaseInvoicedetails?.FirstOrDefault()
				select new AutoDraftGridRow
				{
					Id = p.Id,
					Number = p.Number,
					Date = p.Date,
					ItemName = detail?.ItemMeasureUnit?.Item?.Name ?? string.Empty,
					Quantity = (detail?.Quantity ?? 0m),
					MeasureUnitName = detail?.ItemMeasureUnit?.MeasureUnit?.Name ?? string.Empty,
					InventoryName = p.Inventory?.Name ?? string.Empty,
					CurrencyName = p.Currency?.Name ?? string.Empty,
					Note = p.Note ?? string.Empty
				}).ToList();
			// Assigning a new collection raises the Drafts notification, so the grid rebinds to
			// the fresh rows.
			Drafts = new ObservableCollection<AutoDraftGridRow>(rows);
		}
		catch (Exception ex)
		{
			_services.LogError("AutoDrafts / IndexViewModel / LoadAsync", null, ex);
		}
	}
}
