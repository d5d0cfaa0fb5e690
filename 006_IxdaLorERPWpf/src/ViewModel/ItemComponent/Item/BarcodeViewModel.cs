/*
 * Loads the barcodes of one item, identified by the id given at construction, and holds the
 * label-printing choices a view binds to. LoadAsync fetches the item name and barcodes through a
 * fresh application session, fills the existing collection and selects the first barcode. CanPrint
 * follows the selection: it is true only while a barcode is selected. Clear resets the quantity
 * and the start position to 1. The name, price and market-name flags start from
 * ERPSettingProperty, and the barcode flag starts false.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Resources;
using System.Windows;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

public class BarcodeViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// The window is handed to ERPServices, which opens application sessions and logs errors; the
    /// item id is fixed for the life of the instance.
    /// </summary>
    public BarcodeViewModel(IWindow form, Guid id)
    {
        Id = id;
        _services = new(form);
    }
    private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
    private ERPServices _services;
    private Guid Id;
    private int _quntity = 1;
    private ObservableCollection<CostomBarcodModel> _barcodes = [];
    private string _itemName;
    private bool _CanPrint;

    private CostomBarcodModel _selectedBarcode;
    private int _columnStart = 1;
    private bool _isBarcode;
    private int rowStart = 1;
    /// <summary>
    /// These field initializers read the settings once, when the instance is created, so later
    /// changes to the settings do not reach an existing view model.
    /// </summary>
    private bool _isName = ERPSettingProperty.PrudactName;
    private bool _isPrice = ERPSettingProperty.PrudactPrice;
    private bool _isMarketName = ERPSettingProperty.MarketName;

    public ObservableCollection<CostomBarcodModel> Barcodes
    {
        get => _barcodes;
        set
        {
            _barcodes = value;
            OnPropertyChange();
        }
    } 
    public CostomBarcodModel SelectedBarcode
    {
        get => _selectedBarcode;
        set
        {
            _selectedBarcode = value;
            OnPropertyChange();

            // Selecting null, for example after an empty load, turns printing off.
            if (SelectedBarcode != null)
                CanPrint = true;
            else
                CanPrint = false;
            OnPropertyChange(nameof(CanPrint));

        }
    }

    /// <summary>
    /// Only the quantity and the start column and row go back to 1; the label flags and the
    /// selected barcode keep their values. The work is synchronous, and an already-completed task
    /// is awaited.
    /// </summary>
    public async Task Clear()
    {
        Quntity = 1;
        ColumnStart = 1;
        RowStart = 1;

        await Task.CompletedTask;
    }
    public int Quntity
    {
        get { return _quntity; }
        set
        {
            _quntity = value;
            OnPropertyChange();
        }
    }
    public string ItemName
    {
        get => _itemName;
        set
        {
            _itemName = value;
            OnPropertyChange();
        }
    }

    public bool CanPrint
    {
        get => _CanPrint;
        set
        {
            _CanPrint = value;
            OnPropertyChange();
        }
    }

    public int ColumnStart
    {
        get { return _columnStart; }
        set
        {
            _columnStart = value;
            OnPropertyChange();
        }
    }
    public int RowStart
    {
        get { return rowStart; }
        set
        {
            rowStart = value;
            OnPropertyChange();
        }
    }
    public bool IsName
    {
        get { return _isName; }
        set
        {
            _isName = value;
            OnPropertyChange();
        }
    }
    public bool IsBarcode
    {
        get { return _isBarcode; }
        set
        {
            _isBarcode = value;
            OnPropertyChange();
        }
    }
    public bool IsMarketName
    {
        get { return _isMarketName; }
        set
        {
            _isMarketName = value;
            OnPropertyChange();
        }
    }
    public bool IsPrice
    {
        get { return _isPrice; }
        set
        {
            _isPrice = value;
            OnPropertyChange();
        }
    }
    #region methodes
    public async Task LoadBarcodeAsync()
    {
        try
        {
            using ERPApp app = await _services.InitializeAsync();
            // The session is disposed when the try block ends. An invalid response returns
            // silently, keeping the previously shown name and barcodes.
            Response<BarcodOutputWPriceModel> respnse = await app.Item.GetBarcodeAsync(Id);

            if (!respnse.IsValid)
                return;

            ItemName = respnse.Model.ItemName;
            // The same collection instance is refilled rather than reassigned, so the Barcodes
            // setter and its notification are not used.
            Barcodes.Replace(respnse.Model.Barcodes);

            // When no barcodes come back, FirstOrDefault gives null, so the selection is cleared
            // and CanPrint becomes false.
            SelectedBarcode = Barcodes.FirstOrDefault();
            // Set after the selection, so it is true only when a barcode is selected.
            CanPrint = SelectedBarcode != null;

        }

        catch (Exception ex)
        {
            // Exceptions are logged together with the current barcode collection and are not
            // rethrown, so the view keeps whatever state it had.
            _services.LogError("Item / LoadBarcodeAsync ", Barcodes, ex);
        }
    }


    #endregion
}
