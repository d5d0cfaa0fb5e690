/*
 * Lists the measure units of one item, each with its barcode count, and opens the barcode editor
 * for the selected unit. LoadItemMeasureUnitsAsync fetches the item and then makes one more
 * request per unit, each awaited in turn, to read that unit's barcode count.
 * SelectedItemMeasureUnit gates OpenBarcodesDialogCommand. ItemId, remembered from the last load,
 * is passed to the dialog and reused to reload the list when the dialog returns true.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Wpf.View.Item;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

/// <summary>
/// ViewModel untuk menampilkan daftar ItemMeasureUnit dengan jumlah barcode dan tombol Barcodes.
/// </summary>
public class ItemMeasureUnitsViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Assigned in the only constructor, which is why later uses apply the null-forgiving operator.
    /// </summary>
    private readonly ERPServices? _services = null;

    public ItemMeasureUnitsViewModel(IWindow form) : base()
    {
        _services = new ERPServices(form);
        OpenBarcodesDialogCommand = new RelayCommand(OpenBarcodesDialog, CanOpenBarcodesDialog);
    }

    private ObservableCollection<ItemMeasureUnitGridRow> _itemMeasureUnits = new();
    public ObservableCollection<ItemMeasureUnitGridRow> ItemMeasureUnits
    {
        get => _itemMeasureUnits;
        set
        {
            _itemMeasureUnits = value;
            OnPropertyChange(this, nameof(ItemMeasureUnits));
        }
    }

    private ItemMeasureUnitGridRow? _selectedItemMeasureUnit;
    public ItemMeasureUnitGridRow? SelectedItemMeasureUnit
    {
        get => _selectedItemMeasureUnit;
        set
        {
            _selectedItemMeasureUnit = value;
            OnPropertyChange(this, nameof(SelectedItemMeasureUnit));
            // Raises WPF's RequerySuggested, so commands listening to it re-check CanExecute and
            // the Barcodes button follows the selection.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    private Guid _itemId;
    /// <summary>
    /// Set by LoadItemMeasureUnitsAsync before its request. It stays Guid.Empty until a load with a
    /// non-empty id runs.
    /// </summary>
    public Guid ItemId
    {
        get => _itemId;
        set
        {
            _itemId = value;
            OnPropertyChange(this, nameof(ItemId));
        }
    }

    private bool _isBusy;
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
    /// Command to open barcodes dialog.
    /// </summary>
    public RelayCommand OpenBarcodesDialogCommand { get; }

    /// <summary>
    /// Loads ItemMeasureUnits for the specified item.
    /// </summary>
    /// <param name="itemId">The item ID.</param>
    public async Task LoadItemMeasureUnitsAsync(Guid itemId)
    {
        try
        {
            // An empty id returns at once, leaving both the list and ItemId as they were.
            if (itemId == Guid.Empty)
                return;

            IsBusy = true;
            ItemId = itemId;
            using var app = await _services!.InitializeAsync(false);

            // Get item with ItemMeasureUnits
            var result = await app.Item.FindAsync(itemId);

            // On failure the earlier rows remain, because Clear has not run yet.
            if (!result.IsValid)
            {
                _services.LogError("ItemMeasureUnitsViewModel / LoadItemMeasureUnitsAsync", itemId.ToString());
                return;
            }

            // Clears the bound collection in place, so the same instance stays attached to the
            // view.
            ItemMeasureUnits.Clear();
            if (result.Model.ItemMeasureUnits != null && result.Model.ItemMeasureUnits.Any())
            {
                foreach (var itemMeasureUnit in result.Model.ItemMeasureUnits)
                {
                    // Get barcodes count via GetItemMeasureUnitAsync
                    int barcodesCount = 0;
                    // A failed count lookup is swallowed, and the row is still added with
                    // BarcodesCount 0. An exception outside this inner try ends the loop, and rows
                    // added so far are kept.
                    try
                    {
                        var imuResult = await app.Item.GetItemMeasureUnitAsync(itemMeasureUnit.Id);
                        if (imuResult.IsValid && imuResult.Model != null && imuResult.Model.BarcodesV2 != null)
                        {
                            barcodesCount = imuResult.Model.BarcodesV2.Count;
                        }
                    }
                    catch
                    {
                        // Ignore errors when getting barcodes count
                    }

                    var gridRow = new ItemMeasureUnitGridRow
                    {
                        Id = itemMeasureUnit.Id,
                        MeasureUnitId = itemMeasureUnit.MeasureUnitId,
                        Quantity = itemMeasureUnit.Quantity,
                        MeasureUnitName = itemMeasureUnit.MeasureUnitName,
                        Price = itemMeasureUnit.Price,
                        SecondPrice = itemMeasureUnit.SecondPrice,
                        ThirdPrice = itemMeasureUnit.ThirdPrice,
                        BarcodesCount = barcodesCount
                    };
                    // Rows appear one by one as each count request completes.
                    ItemMeasureUnits.Add(gridRow);
                }
            }
        }
        catch (Exception ex)
        {
            _services!.LogError("ItemMeasureUnitsViewModel / LoadItemMeasureUnitsAsync", itemId.ToString(), ex);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanOpenBarcodesDialog()
    {
        // Depends only on a row being selected.
        return SelectedItemMeasureUnit != null;
    }

    private async Task OpenBarcodesDialog()
    {
        if (SelectedItemMeasureUnit == null)
            return;

        try
        {
            // ShowDialog blocks until the dialog closes. The dialog receives the selected unit id
            // and the ItemId from the last load.
            var dialog = new ItemMeasureUnitBarcodesDialog(
                SelectedItemMeasureUnit.Id,
                ItemId);
            dialog.ShowDialog();

            // Reload if changes were saved
            if (dialog.DialogResult == true)
            {
                // The list reloads only when DialogResult is true. The reload rebuilds every row,
                // so the previously selected row object is no longer in the collection.
                await LoadItemMeasureUnitsAsync(ItemId);
            }
        }
        catch (Exception ex)
        {
            // The null-conditional logs an empty id if the selection was cleared while the dialog
            // was open.
            _services!.LogError("ItemMeasureUnitsViewModel / OpenBarcodesDialog", SelectedItemMeasureUnit?.Id.ToString() ?? "", ex);
        }
    }

}
