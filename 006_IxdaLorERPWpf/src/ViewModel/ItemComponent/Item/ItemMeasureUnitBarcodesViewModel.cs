/*
 * Lets a user edit, in memory, the list of barcodes attached to one item measure unit, then sends
 * the whole list back in a single save. LoadBarcodesAsync fetches the unit. It fills Barcodes with
 * one row per stored barcode and builds CurrentItemMeasureUnit for the context panel. The add,
 * delete and set-default commands change only the Barcodes collection and never mark a second row
 * as default, and nothing reaches the server until SaveAsync runs. IsBusy is raised around both
 * server calls, and all four CanExecute checks return false while it is true.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item
{
    /// <summary>
    /// ViewModel for managing barcodes of an ItemMeasureUnit.
    /// </summary>
    public class ItemMeasureUnitBarcodesViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built from the window passed to the constructor; it opens app sessions for the server
        /// calls and handles logging and message display.
        /// </summary>
        private readonly ERPServices _services;
        /// <summary>
        /// Identifies the unit whose barcodes are edited. Guid.Empty makes LoadBarcodesAsync do
        /// nothing, and the value is stamped on every added row and passed on save.
        /// </summary>
        private readonly Guid _itemMeasureUnitId;
        private readonly Guid _itemId;

        private ObservableCollection<BarcodeGridRow> _barcodes = new();
        private BarcodeGridRow? _selectedBarcode;
        private string _newBarcodeValue = string.Empty;
        private bool _isBusy;
        private ItemMeasureUnitGridRow? _currentItemMeasureUnit;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemMeasureUnitBarcodesViewModel"/> class.
        /// </summary>
        /// <param name="form">The window instance.</param>
        /// <param name="itemMeasureUnitId">The ItemMeasureUnit ID.</param>
        /// <param name="itemId">The Item ID.</param>
        public ItemMeasureUnitBarcodesViewModel(IWindow form, Guid itemMeasureUnitId, Guid itemId = default)
        {
            _services = new ERPServices(form);
            _itemMeasureUnitId = itemMeasureUnitId;
            _itemId = itemId;

            // Each command pairs an action with a CanExecute check that reads NewBarcodeValue,
            // SelectedBarcode or IsBusy.
            AddBarcodeCommand = new RelayCommand(AddBarcode, CanAddBarcode);
            DeleteBarcodeCommand = new RelayCommand(DeleteBarcode, CanDeleteBarcode);
            SetDefaultBarcodeCommand = new RelayCommand(SetDefaultBarcode, CanSetDefaultBarcode);
            // SaveCommand runs the same public SaveAsync method that the view can also call
            // directly.
            SaveCommand = new RelayCommand(SaveAsync, CanSave);
        }

        /// <summary>
        /// Gets or sets the collection of barcodes.
        /// </summary>
        public ObservableCollection<BarcodeGridRow> Barcodes
        {
            get => _barcodes;
            set
            {
                _barcodes = value;
                OnPropertyChange(this, nameof(Barcodes));
            }
        }

        /// <summary>
        /// Gets or sets the selected barcode.
        /// </summary>
        public BarcodeGridRow? SelectedBarcode
        {
            get => _selectedBarcode;
            set
            {
                _selectedBarcode = value;
                OnPropertyChange(this, nameof(SelectedBarcode));
            }
        }

        /// <summary>
        /// Gets or sets the new barcode value being added.
        /// </summary>
        public string NewBarcodeValue
        {
            get => _newBarcodeValue;
            set
            {
                _newBarcodeValue = value;
                OnPropertyChange(this, nameof(NewBarcodeValue));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ViewModel is busy.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChange(this, nameof(IsBusy));
            }
        }

        /// <summary>
        /// Gets or sets the current ItemMeasureUnit being edited.
        /// </summary>
        public ItemMeasureUnitGridRow? CurrentItemMeasureUnit
        {
            get => _currentItemMeasureUnit;
            set
            {
                _currentItemMeasureUnit = value;
                OnPropertyChange(this, nameof(CurrentItemMeasureUnit));
            }
        }

        /// <summary>
        /// Gets the Add Barcode command.
        /// </summary>
        public RelayCommand AddBarcodeCommand { get; }

        /// <summary>
        /// Gets the Delete Barcode command.
        /// </summary>
        public RelayCommand DeleteBarcodeCommand { get; }

        /// <summary>
        /// Gets the Set Default Barcode command.
        /// </summary>
        public RelayCommand SetDefaultBarcodeCommand { get; }

        /// <summary>
        /// Gets the Save command.
        /// </summary>
        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// Loads barcodes for the ItemMeasureUnit.
        /// </summary>
        public async Task LoadBarcodesAsync()
        {
            try
            {
                // This returns before IsBusy is set, but the finally block still runs and sets
                // IsBusy to false.
                if (_itemMeasureUnitId == Guid.Empty)
                    return;

                IsBusy = true;
                // The using declaration scopes the session to this method, so it is disposed when
                // the method returns or throws.
                using var app = await _services.InitializeAsync(false);

                var itemMeasureUnitResult = await app.Item.GetItemMeasureUnitAsync(_itemMeasureUnitId);

                // A failed or empty result is logged, and the method returns before
                // Barcodes.Clear, so rows from an earlier load stay on screen.
                if (!itemMeasureUnitResult.IsValid || itemMeasureUnitResult.Model == null)
                {
                    _services.LogError("ItemMeasureUnitBarcodesViewModel / LoadBarcodesAsync", _itemMeasureUnitId.ToString());
                    return;
                }

                var itemMeasureUnit = itemMeasureUnitResult.Model;

                // Clears the existing collection rather than assigning a new one, so views bound
                // to it see the change as collection events.
                Barcodes.Clear();
                if (itemMeasureUnit.BarcodesV2 != null && itemMeasureUnit.BarcodesV2.Any())
                {
                    foreach (var barcode in itemMeasureUnit.BarcodesV2)
                    {
                        // Each stored barcode keeps its server Id, which lets SaveAsync tell
                        // existing barcodes (non-empty Id) from rows added in this session
                        // (Guid.Empty).
                        Barcodes.Add(new BarcodeGridRow
                        {
                            Id = barcode.Id,
                            ItemMeasureUnitId = barcode.ItemMeasureUnitId,
                            Value = barcode.Value,
                            IsDefault = barcode.IsDefault
                        });
                    }
                }

                // Load current ItemMeasureUnit data for context panel
                var measureUnit = itemMeasureUnit.MeasureUnit;
                // A missing MeasureUnit yields Guid.Empty and an empty name instead of a null
                // dereference. BarcodesCount is the count at load time and is not updated by later
                // edits here.
                CurrentItemMeasureUnit = new ItemMeasureUnitGridRow
                {
                    Id = itemMeasureUnit.Id,
                    MeasureUnitId = measureUnit?.Id ?? Guid.Empty,
                    Quantity = itemMeasureUnit.Quantity,
                    MeasureUnitName = measureUnit?.Name ?? string.Empty,
                    Price = itemMeasureUnit.Price,
                    SecondPrice = itemMeasureUnit.SecondPrice,
                    ThirdPrice = itemMeasureUnit.ThirdPrice,
                    BarcodesCount = itemMeasureUnit.BarcodesV2?.Count ?? 0
                };
            }
            catch (Exception ex)
            {
                // Any exception is logged with the unit id and swallowed, so an awaiting caller
                // sees the task complete normally.
                _services.LogError("ItemMeasureUnitBarcodesViewModel / LoadBarcodesAsync", _itemMeasureUnitId.ToString(), ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanAddBarcode()
        {
            // Whitespace-only text counts as empty, so blanks cannot be added.
            return !string.IsNullOrWhiteSpace(NewBarcodeValue) && !IsBusy;
        }

        private async Task AddBarcode()
        {
            // Checks for blank text again inside the action itself, independent of CanExecute.
            if (string.IsNullOrWhiteSpace(NewBarcodeValue))
                return;

            // Check for duplicate
            if (Barcodes.Any(b => b.Value == NewBarcodeValue))
            {
                // The duplicate test compares the raw text with ==, so "abc", "ABC" and " abc"
                // count as different barcodes. On a match the typed value is kept so the user can
                // correct it.
                System.Windows.MessageBox.Show(
                    TranslationSource.Instance["BarcodeAlreadyExists"],
                    TranslationSource.Instance["NoticeTitle"],
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }

            // New rows carry Guid.Empty as Id until saved. IsDefault is true only when the list is
            // empty: adding "A" to an empty list makes A default, while adding "B" next leaves B
            // non-default.
            var newBarcode = new BarcodeGridRow
            {
                Id = Guid.Empty,
                ItemMeasureUnitId = _itemMeasureUnitId,
                Value = NewBarcodeValue,
                IsDefault = !Barcodes.Any() // First barcode is default
            };

            // If this is the first barcode, it is the only default
            if (newBarcode.IsDefault)
            {
                foreach (var b in Barcodes)
                {
                    b.IsDefault = false;
                }
            }

            // Resetting NewBarcodeValue makes CanAddBarcode false until new text is typed.
            Barcodes.Add(newBarcode);
            NewBarcodeValue = string.Empty;
        }

        private bool CanDeleteBarcode()
        {
            return SelectedBarcode != null && !IsBusy;
        }

        private async Task DeleteBarcode()
        {
            if (SelectedBarcode == null)
                return;

            // Removal happens only on Yes. The row leaves the collection at once, but the stored
            // barcode remains until SaveAsync sends a list without it.
            if (System.Windows.MessageBox.Show(
                TranslationSource.Instance["ConfirmDeleteBarcode"],
                TranslationSource.Instance["ConfirmDeleteTitle"],
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                Barcodes.Remove(SelectedBarcode);

                // If deleted barcode was default, set first barcode as default
                if (!Barcodes.Any(b => b.IsDefault) && Barcodes.Any())
                {
                    // Example: with rows A (default) and B, deleting A leaves no default, so B
                    // becomes default. Deleting the last row leaves an empty list and skips this
                    // step.
                    Barcodes[0].IsDefault = true;
                }
            }
        }

        private bool CanSetDefaultBarcode()
        {
            // Disabled when the selected row is already default, so the command always moves the
            // default to a different row.
            return SelectedBarcode != null && !SelectedBarcode.IsDefault && !IsBusy;
        }

        private async Task SetDefaultBarcode()
        {
            if (SelectedBarcode == null)
                return;

            // Clear all defaults
            foreach (var barcode in Barcodes)
            {
                // Clearing every row first leaves exactly one default, even if the loaded list
                // marked several.
                barcode.IsDefault = false;
            }

            // Set selected as default
            SelectedBarcode.IsDefault = true;
        }

        private bool CanSave()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Saves the barcodes.
        /// </summary>
        public async Task SaveAsync()
        {
            try
            {
                IsBusy = true;
                using var app = await _services.InitializeAsync(false);

                // Get all barcode IDs and values
                var barcodeIds = Barcodes.Select(b => b.Id).ToList();
                // barcodeIds and barcodeValues are parallel lists in collection order, so index i
                // in both describes the same row. New rows contribute Guid.Empty as their id.
                var barcodeValues = Barcodes.Select(b => b.Value).ToList();
                var defaultBarcode = Barcodes.FirstOrDefault(b => b.IsDefault);
                // A default row that is not yet saved has no id, so Guid.Empty is sent and its
                // value identifies it. Example: rows A (id X, default) and B (new) send ids [X,
                // Empty], values [A, B], default id X, default value A. If B were default, the
                // default id would be Empty and the value B. With no default row, the id is Empty
                // and the value null.
                var defaultBarcodeId = defaultBarcode != null && defaultBarcode.Id != Guid.Empty ? defaultBarcode.Id : Guid.Empty;
                var defaultBarcodeValue = defaultBarcode?.Value;

                var result = await app.Item.UpdateItemMeasureUnitBarcodesAsync(
                    _itemMeasureUnitId,
                    barcodeIds,
                    barcodeValues,
                    defaultBarcodeId,
                    defaultBarcodeValue);

                // On an invalid result the service displays the result and the success box is
                // skipped. Rows keep their Guid.Empty ids because nothing reloads them.
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                System.Windows.MessageBox.Show(
                    TranslationSource.Instance["BarcodesSavedSuccessfully"],
                    TranslationSource.Instance["SuccessTitle"],
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // The exception is logged and a localized error box is shown. The edited rows stay
                // in the collection, so saving can be attempted again.
                _services.LogError("ItemMeasureUnitBarcodesViewModel / SaveAsync", _itemMeasureUnitId.ToString(), ex);
                System.Windows.MessageBox.Show(
                    TranslationSource.Instance["BarcodesSaveError"],
                    TranslationSource.Instance["ErrorTitle"],
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
