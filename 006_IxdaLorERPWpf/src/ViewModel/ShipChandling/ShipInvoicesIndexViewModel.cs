/*
 * Extends the sales invoice index with ship and port filter lists, each headed by an "All" entry
 * whose Id is Guid.Empty when that list loads. The constructor starts loading both lists without
 * awaiting, and the load then selects the first entry of each list. Setting either filter property
 * calls ApplyCertifiedFilter, while ApplyActivityFilter narrows invoice rows by the selected ship
 * and port.
 */
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OutputModel = IxdaLor.ERP.Core.Models.Ships.OutputModel;
using PortOutputModel = IxdaLor.ERP.Core.Models.Ports.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

/// <summary>
/// Ship Sales → Certified Invoices: Sales Invoices index behaviour with ship/port filters.
/// </summary>
public class ShipInvoicesIndexViewModel : IndexViewModel
{
   private readonly ERPServices _shipServices = new();
   private OutputModel _filterShip;
   private PortOutputModel _filterPort;

   public ObservableCollection<OutputModel> Ships { get; } = new();
   public ObservableCollection<PortOutputModel> Ports { get; } = new();

   public ShipInvoicesIndexViewModel()
   {
      // Not awaited, so the lists fill after construction and reach bound controls through the
      // observable collections.
      LoadShipFiltersAsync();
   }

   public OutputModel FilterShip
   {
      get => _filterShip;
      set
      {
         _filterShip = value;
         OnPropertyChange(this, nameof(FilterShip));
         ApplyCertifiedFilter();
      }
   }

   public PortOutputModel FilterPort
   {
      get => _filterPort;
      set
      {
         _filterPort = value;
         OnPropertyChange(this, nameof(FilterPort));
         ApplyCertifiedFilter();
      }
   }

   /// <summary>
   /// Starts at 1; ShipDocument casts this index straight to ShipDocumentKind, so selector
   /// positions must match the enum values.
   /// </summary>
   private int _shipDocumentIndex = 1;

   public int ShipDocumentIndex
   {
      get => _shipDocumentIndex;
      set { _shipDocumentIndex = value; OnPropertyChange(this, nameof(ShipDocumentIndex)); }
   }

   public ShipDocumentKind ShipDocument => (ShipDocumentKind)_shipDocumentIndex;

   private async Task LoadShipFiltersAsync()
   {
      var app = await _shipServices.InitializeAsync(silent: false);

      var shipsResponse = await app.Ship.IndexAsync();
      if (!shipsResponse.IsValid)
      {
         _shipServices.DisplayMessage(shipsResponse);
      }
      else
      {
         // The "All" entry is added only when the list loads; its Guid.Empty Id is what
         // ApplyActivityFilter reads as no ship filter.
         Ships.Add(new OutputModel { Id = Guid.Empty, Name = TranslationSource.Instance["All"] });
         foreach (var ship in shipsResponse.Model)
            Ships.Add(ship);
      }

      var portsResponse = await app.Port.IndexAsync();
      if (!portsResponse.IsValid)
      {
         _shipServices.DisplayMessage(portsResponse);
      }
      else
      {
         Ports.Add(new PortOutputModel { Id = Guid.Empty, Name = TranslationSource.Instance["All"] });
         foreach (var port in portsResponse.Model)
            Ports.Add(port);
      }

      // Assigned to the fields rather than the properties so ApplyCertifiedFilter is not called
      // during setup; the two notifications update the bound selectors. A list that failed to load
      // is empty, so its filter stays null.
      _filterShip = Ships.FirstOrDefault();
      _filterPort = Ports.FirstOrDefault();
      OnPropertyChange(this, nameof(FilterShip));
      OnPropertyChange(this, nameof(FilterPort));
   }

   protected override IEnumerable<InvoiceGridRow> ApplyActivityFilter(IEnumerable<InvoiceGridRow> rows)
   {
      // A null selection and the Guid.Empty "All" entry both become null, meaning no constraint on
      // that column; with ship X and port "All", rows with ShipId X pass whatever their PortId.
      var shipId = FilterShip is { Id: var s } && s != Guid.Empty ? s : (Guid?)null;
      var portId = FilterPort is { Id: var p } && p != Guid.Empty ? p : (Guid?)null;

      // With neither filter set the rows are returned unchanged.
      if (shipId == null && portId == null)
         return rows;

      return rows.Where(row =>
         (shipId == null || row.ShipId == shipId)
         && (portId == null || row.PortId == portId));
   }
}
