/*
 * Holds one editable grid row of clothing-product data on top of the inherited item row: colour,
 * size, purchase and sale prices, buy quantity, unit price, category, image, measure-unit inputs,
 * locker and origin number. Each property with a backing field stores the new value and then
 * raises a change notice by name, so bound controls refresh. The setters do no validation and no
 * calculation across fields. StrItemColor and StrItemSize are read-only texts built from the enum
 * display names, so the colour and size setters announce them as well.
 */
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

public class ClotheProductGridRow: ItemGridRow
{
    #region Properties

    #region Fields

    private ItemColor _itemColor;
    private ItemSize _itemSize;
    private decimal _purchasePiecePrice;
    private decimal _salePiecePrice;
    private string _productName;
    private Guid _categoryId;
    private byte[]? _image;
    private List<InputModel> _itemMeasureUnits;
    private Guid _lockerId;
    private Guid _origenNumberId;
    private decimal _buyQuantity;
    private decimal _unitPrice;

    #endregion

    /// <summary>
    /// The notice names are string literals and must match the property names exactly, or bound
    /// controls will not refresh. A second notice goes out for StrItemColor because that text is
    /// derived from this value and has no setter of its own.
    /// </summary>
    public ItemColor ItemColor
    {
        get => _itemColor;
        set
        {
            _itemColor = value;
            OnPropertyChange(this, "ItemColor");
            OnPropertyChange(this, "StrItemColor");
        }
    }
    /// <summary>
    /// This setter also announces StrItemSize, because that text is derived from the size.
    /// </summary>
    public ItemSize ItemSize
    {
        get => _itemSize;
        set
        {
            _itemSize = value;
            OnPropertyChange(this, "ItemSize");
                OnPropertyChange(this, "StrItemSize");
            }
        }
        public decimal PurchasePiecePrice
    {
        get => _purchasePiecePrice;
        set
        {
            _purchasePiecePrice = value;
            OnPropertyChange(this, "PurchasePiecePrice");
        }
    }
    
    public decimal BuyQuantity
    {
        get => _buyQuantity;
        set
        {
            _buyQuantity = value;
            OnPropertyChange(this, "BuyQuantity");
        }
    }
    
    public decimal UnitPrice
    {
        get => _unitPrice;
        set
        {
            _unitPrice = value;
            OnPropertyChange(this, "UnitPrice");
        }
    }
    
    public decimal SalePiecePrice
    {
        get => _salePiecePrice;
        set
        {
            _salePiecePrice = value;
            OnPropertyChange(this, "SalePiecePrice");
            }
        }

        /// <summary>
        /// These two prices are auto-properties that raise no change notice. Only code in this
        /// assembly can set them, so a bound view sees a new value only when it reads the row
        /// again.
        /// </summary>
        public decimal ThirdSalePiecePrice { get; internal set; } = 0;

        public decimal SecondSalePiecePrice { get; internal set; } = 0;

        public string ProductName
    {
        get => _productName;
        set
        {
            _productName = value;
            OnPropertyChange(this, "ProductName");
        }
    }
    
    /// <summary>
    /// This text is computed again on every read, so the ItemColor setter has to raise a notice
    /// under this name.
    /// </summary>
    public string StrItemColor => ItemColor.DisplayName();

    public  string StrItemSize => ItemSize.DisplayName();

        public Guid CategoryId
    {
        get => _categoryId;
        set
        {
            _categoryId = value;
            OnPropertyChange(this, "CategoryId");
        }
    }

    public byte[]? Image
    {
        get => _image;
        set
        {
            _image = value;
            OnPropertyChange(this, "Image");
        }
    }

    /// <summary>
    /// The notice fires only when the whole list is replaced. Adding to or removing from the List
    /// itself raises nothing, because List&lt;T&gt; is not observable.
    /// </summary>
    public List<InputModel> ItemMeasureUnits
    {
        get => _itemMeasureUnits;
        set
        {
            _itemMeasureUnits = value;
            OnPropertyChange(this, "ItemMeasureUnits");
        }
    }

    public Guid LockerId
    {
        get => _lockerId;
        set
        {
            _lockerId = value;
            OnPropertyChange(this, "LockerId");
        }
    }

    public Guid OrigenNumberId
    {
        get => _origenNumberId;
        set
        {
            _origenNumberId = value;
            OnPropertyChange(this, "OrigenNumberId");
        }
    }

    #endregion
}
