/*
 * Holds one row of an inventory-details grid: an item, its inventory name, expiry date, sizing,
 * purchase prices, barcodes, measure units and the purchase invoice detail it came from. Each
 * settable property raises a change notification so the bound grid refreshes. StrExpiryDate,
 * SelectedRowColor and RowColor are computed on each read for display.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Inventory
{
    public class InventoryDetailsGridRow : NotifyPropertyChanged
    {
        private decimal _sizingPiece;
        private int _sizingBox;
        private KeyValuePair _item;
        private string _inventoryName;
        private DateTime? _itemExpiryDate;
        private decimal _purchasePrice;
        private decimal _purchasePriceBoxSize;
        private bool _isSelected;
        /// <summary>
        /// Auto-property, so setting Id raises no change notification.
        /// </summary>
        public Guid Id { get; set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits
        {
            get => _measureUnits;
            set
            {
                _measureUnits = value;
                OnPropertyChange();
            }
        }
        public decimal PurchasePrice
        {
            get => _purchasePrice;
            set
            {
                _purchasePrice = value;
                OnPropertyChange();
            }
        }

        public DateTime? ItemExpiryDate
        {
            get => _itemExpiryDate;
            set
            {
                _itemExpiryDate = value;
                // Notifies under StrExpiryDate's name, so the formatted date the grid shows
                // refreshes when this value changes.
                OnPropertyChange(nameof(StrExpiryDate));
            }
        }
        /// <summary>
        /// A null expiry shows the localized NoneLabel text; otherwise the date appears in the
        /// current culture's short date format.
        /// </summary>
        public string StrExpiryDate => ItemExpiryDate.HasValue ? ItemExpiryDate.Value.ToShortDateString() : TranslationSource.Instance["NoneLabel"];
        public string InventoryName
        {
            get => _inventoryName;
            set
            {
                _inventoryName = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChange();
            }
        }
        public decimal SizingPiece
        {
            // The setter stores the raw value, and each read passes it through TrimDecimal.
            get => _sizingPiece.TrimDecimal();
            set
            {
                _sizingPiece = value;
                OnPropertyChange();
            }
        }
        public int SizingBox
        {
            get => _sizingBox;
            set
            {
                _sizingBox = value;
                OnPropertyChange();
            }
        }

        public decimal PurchasePriceBoxSize
        {
            // Same pattern as SizingPiece: the value is stored raw and passed through TrimDecimal
            // on read.
            get => _purchasePriceBoxSize.TrimDecimal();
            set
            {
                _purchasePriceBoxSize = value;
                OnPropertyChange();
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Starts as an empty list, so the color properties can read Count before any units are
        /// assigned.
        /// </summary>
        private ICollection<ItemMeasureUnitModel> _measureUnits = new List<ItemMeasureUnitModel>();
        private Guid purchaseInvoicedetailId;

        public Guid PurchaseInvoiceDetailId
        {
            get => purchaseInvoicedetailId;
            set { purchaseInvoicedetailId = value; OnPropertyChange(); }
        }
        private int purchaseInvoiceNumber;

        public int PurchaseInvoiceNumber
        {
            get => purchaseInvoiceNumber;
            set { purchaseInvoiceNumber = value; OnPropertyChange(); }
        }
        /// <summary>
        /// Rows with zero or one measure unit get the first color and rows with two or more get the
        /// second; for example, three units give the second.
        /// </summary>
        public string SelectedRowColor => MeasureUnits.Count <= 1 ? "#A2B09F" : "#448E35";

        /// <summary>
        /// Uses the same threshold as SelectedRowColor to pick the row's color when it is not
        /// selected.
        /// </summary>
        public string RowColor => MeasureUnits.Count <= 1 ? "#FFFFFF" : "#9CD291";
        private string pieceBarcode;

        public string PieceBarcode
        {
            get => pieceBarcode;
            set { pieceBarcode = value; OnPropertyChange(); }
        }

        private string boxBarcode;

        public string BoxBarcode
        {
            get => boxBarcode;
            set { boxBarcode = value; OnPropertyChange(); }
        }
    }
}
