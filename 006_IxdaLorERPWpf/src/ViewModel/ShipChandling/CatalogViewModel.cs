/*
 * Loads item and measure unit rows from the ship chandling catalog service into two observable
 * collections, lets the user edit their English names, and posts those names back. Each load or
 * save first initializes the services; on an invalid response it shows the response message and
 * stops, leaving the current rows untouched. Saving sends every row, reports the count the service
 * returns, then reloads that list so the grid shows the stored names.
 */
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Localization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

/// <summary>
/// Ship Chandling → Catalog: English names of items and measure units.
/// </summary>
public class CatalogViewModel : NotifyPropertyChanged
{
   private readonly ERPServices _services;
   private string _itemSearch;
   private string _statusText;

   public ObservableCollection<ItemNameRow> Items { get; } = new();

   public ObservableCollection<MeasureUnitNameRow> MeasureUnits { get; } = new();

   public CatalogViewModel()
   {
      _services = new ERPServices();
      // The search command reruns only the item load with the current ItemSearch text; measure
      // units are not reloaded by it.
      SearchItemsCommand = new RelayCommand(LoadItemsAsync);
      SaveItemsCommand = new RelayCommand(SaveItemsAsync);
      SaveMeasureUnitsCommand = new RelayCommand(SaveMeasureUnitsAsync);
   }

   public RelayCommand SearchItemsCommand { get; }
   public RelayCommand SaveItemsCommand { get; }
   public RelayCommand SaveMeasureUnitsCommand { get; }

   public string ItemSearch
   {
      get => _itemSearch;
      set { _itemSearch = value; OnPropertyChange(this, nameof(ItemSearch)); }
   }

   public string StatusText
   {
      get => _statusText;
      private set { _statusText = value; OnPropertyChange(this, nameof(StatusText)); }
   }

   /// <summary>
   /// Items load before measure units, and a failed item load only returns from its own method, so
   /// the measure unit load still runs.
   /// </summary>
   public async Task LoadAsync()
   {
      await LoadItemsAsync();
      await LoadMeasureUnitsAsync();
   }

   private async Task LoadItemsAsync()
   {
      var app = await _services.InitializeAsync(false);
      var response = await app.ShipChandlingCatalog.GetItemsAsync(ItemSearch);

      if (!response.IsValid)
      {
         _services.DisplayMessage(response);
         return;
      }

      // Clearing happens only after a valid response, so a failed search keeps the previous rows
      // on screen.
      Items.Clear();
      foreach (var item in response.Model)
         Items.Add(item);

      StatusText = string.Format(TranslationSource.Instance["ItemCountStatusFormat"], Items.Count);
   }

   private async Task LoadMeasureUnitsAsync()
   {
      var app = await _services.InitializeAsync(false);
      var response = await app.ShipChandlingCatalog.GetMeasureUnitsAsync();

      if (!response.IsValid)
      {
         _services.DisplayMessage(response);
         return;
      }

      MeasureUnits.Clear();
      foreach (var unit in response.Model)
         MeasureUnits.Add(unit);
   }

   private async Task SaveItemsAsync()
   {
      var app = await _services.InitializeAsync(false);
      // Every row is sent with its current English name, not only the edited ones; the service's
      // returned count drives the status text.
      var edits = Items.Select(i => new EnglishNameEdit
      {
         Id = i.Id,
         EnglishName = i.EnglishName
      }).ToList();

      var response = await app.ShipChandlingCatalog.SaveItemNamesAsync(edits);

      if (!response.IsValid)
      {
         _services.DisplayMessage(response);
         return;
      }

      // A count of zero shows the no-changes text; a count of 3 fills the saved-names format with
      // 3.
      StatusText = response.Model == 0
         ? TranslationSource.Instance["NoChangesToSaveStatus"]
         : string.Format(TranslationSource.Instance["SavedItemNamesCountFormat"], response.Model);
      // Reloads with the current ItemSearch text so the grid reflects the names as stored.
      await LoadItemsAsync();
   }

   private async Task SaveMeasureUnitsAsync()
   {
      var app = await _services.InitializeAsync(false);
      var edits = MeasureUnits.Select(u => new EnglishNameEdit
      {
         Id = u.Id,
         EnglishName = u.EnglishName
      }).ToList();

      var response = await app.ShipChandlingCatalog.SaveMeasureUnitNamesAsync(edits);

      if (!response.IsValid)
      {
         _services.DisplayMessage(response);
         return;
      }

      StatusText = response.Model == 0
         ? TranslationSource.Instance["NoChangesToSaveStatus"]
         : string.Format(TranslationSource.Instance["SavedMeasureUnitNamesCountFormat"], response.Model);
      // LoadMeasureUnitsAsync does not touch StatusText, so the saved-count message set just above
      // stays visible.
      await LoadMeasureUnitsAsync();
   }
}
