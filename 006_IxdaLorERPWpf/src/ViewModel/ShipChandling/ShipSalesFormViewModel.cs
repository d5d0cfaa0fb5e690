/*
 * Adds ship, port, foreign currency, exchange rate and bank reference fields to the sales invoice
 * form. Each constructor starts loading the three lookup lists without awaiting; with an invoice
 * id it then reads that invoice and selects the matching entries. _hydrated turns true once that
 * read succeeds, or right away when there is no invoice to read. ApplyActivityFields copies the
 * fields into the InputModel and uses _hydrated and the list counts to decide when an empty
 * selection asks to clear a stored value. ResetActivityFields empties the fields and re-arms the
 * one-time missing-rate warning.
 */
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CurrencyOutputModel = IxdaLor.ERP.Core.Models.Currencies.OutputModel;
using OutputModel = IxdaLor.ERP.Core.Models.Ships.OutputModel;
using PortOutputModel = IxdaLor.ERP.Core.Models.Ports.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

/// <summary>
/// Ship Sales → Certified Invoices: Sales Invoice form with ship, port and
/// currency-with-rate capture.
/// </summary>
public class ShipSalesFormViewModel : SecondFormViewModel
{
   private readonly ERPServices _shipServices = new();
   private OutputModel _selectedShip;
   private PortOutputModel _selectedPort;
   private CurrencyOutputModel _selectedCurrency;
   private decimal? _shipExchangeRate;
   private string _shipBankReference;
   /// <summary>
   /// Set after the first warning so it appears once, until ResetActivityFields clears it.
   /// </summary>
   private bool _missingRateWarned;
   /// <summary>
   /// False while lookups and the invoice load; it stays false if the invoice read fails, so no
   /// clear flag is set on that form.
   /// </summary>
   private bool _hydrated;

   public ObservableCollection<OutputModel> Ships { get; } = new();

   public ObservableCollection<PortOutputModel> Ports { get; } = new();

   public ObservableCollection<CurrencyOutputModel> ForeignCurrencies { get; } = new();

   public ShipSalesFormViewModel(IWindow window) : base(window)
   {
      LoadShipLookupsAsync();
   }

   public ShipSalesFormViewModel(Guid salesInvoiceId, IWindow window) : base(salesInvoiceId, window)
   {
      LoadShipLookupsAsync(salesInvoiceId);
   }

   private int _shipDocumentIndex = 1;

   public int ShipDocumentIndex
   {
      get => _shipDocumentIndex;
      set { _shipDocumentIndex = value; OnPropertyChange(this, nameof(ShipDocumentIndex)); }
   }

   /// <summary>
   /// Same cast as the index view: selector positions must match ShipDocumentKind values.
   /// </summary>
   public ShipDocumentKind ShipDocument => (ShipDocumentKind)_shipDocumentIndex;

   public OutputModel SelectedShip
   {
      get => _selectedShip;
      set { _selectedShip = value; OnPropertyChange(this, nameof(SelectedShip)); }
   }

   public PortOutputModel SelectedPort
   {
      get => _selectedPort;
      set { _selectedPort = value; OnPropertyChange(this, nameof(SelectedPort)); }
   }

   public CurrencyOutputModel SelectedForeignCurrency
   {
      get => _selectedCurrency;
      set { _selectedCurrency = value; OnPropertyChange(this, nameof(SelectedForeignCurrency)); }
   }

   public decimal? ShipExchangeRate
   {
      get => _shipExchangeRate;
      set { _shipExchangeRate = value; OnPropertyChange(this, nameof(ShipExchangeRate)); }
   }

   public string ShipBankReference
   {
      get => _shipBankReference;
      set { _shipBankReference = value; OnPropertyChange(this, nameof(ShipBankReference)); }
   }

   protected override void ApplyActivityFields(InputModel model)
   {
      model.ShipId = SelectedShip?.Id;
      model.PortId = SelectedPort?.Id;
      model.BankReference = ShipBankReference;

      // Only 'None' (on a loaded document) routes to the clear intents — during the
      // async load the active values are composed with nothing selected yet.
      model.ClearShip = _hydrated && SelectedShip == null && Ships.Count > 0;
      // The count checks keep a clear flag off when its list is empty, because a null selection
      // then does not reflect a choice of None.
      model.ClearPort = _hydrated && SelectedPort == null && Ports.Count > 0;
      model.ClearCurrency = _hydrated && SelectedForeignCurrency == null && ForeignCurrencies.Count > 0;

      // Currency and rate are assigned only together and only for a rate above zero; a null, zero
      // or negative rate leaves CurrencyId and ExchangeRate unassigned here and falls through to
      // the warning.
      if (SelectedForeignCurrency != null && ShipExchangeRate is > 0)
      {
         model.CurrencyId = SelectedForeignCurrency.Id;
         model.ExchangeRate = ShipExchangeRate;
         return;
      }

      // A chosen foreign currency without a rate posts as unspecified — warn once.
      if (SelectedForeignCurrency != null && !_missingRateWarned)
      {
         // The flag is set before the message so the warning is not shown again on later calls.
         _missingRateWarned = true;
         _shipServices.DisplayMessage(TranslationSource.Instance["ForeignCurrencyWithoutExchangeRate"]);
      }
   }

   /// <summary>
   /// Lookups load as ships, ports, then currencies; an invalid response is skipped here without a
   /// message, leaving that list empty. Hydration runs last because it matches the invoice's ids
   /// against these lists.
   /// </summary>
   private async Task LoadShipLookupsAsync(Guid? salesInvoiceId = null)
   {
      var app = await _shipServices.InitializeAsync(silent: false);

      var shipsResponse = await app.Ship.IndexAsync();
      if (shipsResponse.IsValid)
      {
         foreach (var ship in shipsResponse.Model)
            Ships.Add(ship);
      }

      var portsResponse = await app.Port.IndexAsync();
      if (portsResponse.IsValid)
      {
         foreach (var port in portsResponse.Model)
            Ports.Add(port);
      }

      var currencies = await app.Currencies.IndexAsync();
      if (currencies.IsValid && currencies.Model?.Currencies != null)
      {
         foreach (var currency in currencies.Model.Currencies)
            ForeignCurrencies.Add(currency);
      }

      // A missing or Guid.Empty id counts as a new invoice, so hydration is skipped and _hydrated
      // is set immediately.
      if (salesInvoiceId is { } id && id != Guid.Empty)
         _hydrated = await HydrateFromInvoiceAsync(app, id);
      else
         _hydrated = true;
   }

   protected override void ResetActivityFields()
   {
      SelectedShip = null;
      SelectedPort = null;
      SelectedForeignCurrency = null;
      ShipExchangeRate = null;
      ShipBankReference = null;
      // Resetting the flag lets the missing-rate warning appear again for the next document.
      _missingRateWarned = false;
   }

   private async Task<bool> HydrateFromInvoiceAsync(ERPApp app, Guid salesInvoiceId)
   {
      var response = await app.SalesInvoices.GetSalesInvoiceAsync(salesInvoiceId);
      if (!response.IsValid || response.Model == null)
         return false;

      var invoice = response.Model;
      // FirstOrDefault yields null when the stored id is not in the list, which shows as no
      // selection.
      SelectedShip = Ships.FirstOrDefault(s => s.Id == invoice.ShipId);
      SelectedPort = Ports.FirstOrDefault(p => p.Id == invoice.PortId);
      SelectedForeignCurrency = ForeignCurrencies.FirstOrDefault(c => c.Id == invoice.CurrencyId);
      // Rate and bank reference are copied as stored, whether or not the matching currency was
      // found.
      ShipExchangeRate = invoice.ExchangeRate;
      ShipBankReference = invoice.BankReference;
      return true;
   }
}
