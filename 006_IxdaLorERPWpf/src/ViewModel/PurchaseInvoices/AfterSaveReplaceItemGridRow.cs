/*
 * Holds one row of a grid of purchase-invoice items, shown after a save, that keeps box and piece
 * variants of each barcode, price, quantity, reduction and profit. The Sizelevel value chooses
 * which variant each combined property returns, so Barcode, PurchasePrice, Quantity,
 * ReductionPerUnit, ProfitAfterReduction and PurchasePriceAfterReduction are computed views rather
 * than stored values. Each box or piece setter raises a notification for its combined property.
 * The Sizelevel setter raises several of the combined properties at once. State drives the row
 * background through RowColor, and ExpiryDate drives a localized display string.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Extension;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class AfterSaveReplaceItemGridRow : NotifyPropertyChanged
    {
        private string barcode;
        public string Barcode
        {
            // The shown barcode is chosen on each read: BoxBarcode when Sizelevel is Box,
            // otherwise PiceBarcode, so for any other SizeLevel value the piece barcode is used.
            // To change what is shown, set BoxBarcode or PiceBarcode, whose setters raise Barcode.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxBarcode;
                }
                return PiceBarcode;
            }
            set
            {
                barcode = value;
                OnPropertyChange(this, nameof(Barcode));
            }
        }
        private string piceBarcode;
        public string PiceBarcode
        {
            get { return piceBarcode; }
            set
            {
                piceBarcode = value;
                OnPropertyChange(this, nameof(PiceBarcode));
                OnPropertyChange(this, nameof(Barcode));
            }
        }
        private string boxBarcode;
        public string BoxBarcode
        {
            get { return boxBarcode; }
            set
            {
                boxBarcode = value;
                OnPropertyChange(this, nameof(BoxBarcode));
                OnPropertyChange(this, nameof(Barcode));
            }
        }
        public Guid Id { get; set; }
        private int _itemNumber;
        public int ItemNumber
        {
            get { return _itemNumber; }
            set
            {
                _itemNumber = value;
                OnPropertyChange(this, nameof(ItemNumber));
            }
        }
        private SizeLevel _sizelevel;
        /// <summary>
        /// Switches the row between box and piece figures. The setter raises ProfitAfterReduction,
        /// PurchasePriceAfterReduction, Barcode and Quantity so those cells re-read the matching
        /// variant. Any new property that branches on Sizelevel needs its name raised here for
        /// bound cells to refresh when the level changes.
        /// </summary>
        public SizeLevel Sizelevel
        {
            get { return _sizelevel; }
            set
            {
                _sizelevel = value;
                OnPropertyChange(this, nameof(Sizelevel));
                OnPropertyChange(this, nameof(ProfitAfterReduction));
                OnPropertyChange(this, nameof(PurchasePriceAfterReduction));
                OnPropertyChange(this, nameof(Barcode));
                OnPropertyChange(this, nameof(Quantity));
            }
        }
        /// <summary>
        /// Sale prices are stored per unit level but have no combined Sizelevel view in this row,
        /// so each is bound or read directly.
        /// </summary>
        private decimal _piceSalePrice;
        public decimal PiceSalePrice
        {
            get { return _piceSalePrice; }
            set
            {
                _piceSalePrice = value;
                OnPropertyChange(this, nameof(PiceSalePrice));
            }
        }
        private decimal _boxSalePrice;
        public decimal BoxSalePrice
        {
            get { return _boxSalePrice; }
            set
            {
                _boxSalePrice = value;
                OnPropertyChange(this, nameof(BoxSalePrice));
            }
        }
        private decimal _picePurchasePrice;
        public decimal PicePurchasePrice
        {
            get { return _picePurchasePrice; }
            set
            {
                _picePurchasePrice = value;
                OnPropertyChange(this, nameof(PicePurchasePrice));
                OnPropertyChange(this, nameof(PurchasePrice));
            }
        }
        private decimal purchasePrice;
        public decimal PurchasePrice
        {
            // Returns BoxPurchasePrice at box level and PicePurchasePrice otherwise. The value
            // shown changes through those two properties, whose setters raise PurchasePrice.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxPurchasePrice;
                }
                return PicePurchasePrice;
            }
            set
            {
                purchasePrice = value;
                OnPropertyChange(this, nameof(PurchasePrice));
            }
        }
        private decimal _boxPurchasePrice;
        public decimal BoxPurchasePrice
        {
            get { return _boxPurchasePrice; }
            set
            {
                _boxPurchasePrice = value;
                OnPropertyChange(this, nameof(BoxPurchasePrice));
                OnPropertyChange(this, nameof(PurchasePrice));
            }
        }

        private decimal _quantity;
        public decimal Quantity
        {
            // Example: with BoxQuantity 3 and PiceQuantity 36, the row shows 3 at box level and 36
            // at piece level; the two stored counts are independent and neither is derived from
            // the other here.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxQuantity.TrimDecimal();
                }
                return PiceQuantity.TrimDecimal();
            }
            set
            {
                _quantity = value;
                OnPropertyChange(this, nameof(Quantity));
            }
        }
        
        /// <summary>
        /// Backing field for PiceQuantity; the getter passes it through TrimDecimal before
        /// returning it, as BoxQuantity does.
        /// </summary>
        private decimal _priceQuantity;
        public decimal PiceQuantity
        {
            get { return _priceQuantity.TrimDecimal(); }
            set
            {
                _priceQuantity = value;
                OnPropertyChange(this, nameof(PiceQuantity));
                OnPropertyChange(this, nameof(Quantity));
            }
        }
        private decimal _boxQuantity;
        public decimal BoxQuantity
        {
            get { return _boxQuantity.TrimDecimal(); }
            set
            {
                _boxQuantity = value;
                OnPropertyChange(this, nameof(BoxQuantity));
                OnPropertyChange(this, nameof(Quantity));
            }
        }

        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChange(this, nameof(Index));
            }
        }
        private decimal _reduction;
        /// <summary>
        /// Reduction and AllReductionOfUnit are stored as given and feed no other property, so
        /// their setters raise only their own names.
        /// </summary>
        public decimal Reduction
        {
            get { return _reduction; }
            set
            {
                _reduction = value; OnPropertyChange(this, nameof(Reduction));
            }
        }
        private decimal _allReductionOfUnit;
        public decimal AllReductionOfUnit
        {
            get { return _allReductionOfUnit; }
            set
            {
                _allReductionOfUnit = value; OnPropertyChange(this, nameof(AllReductionOfUnit));
            }
        }
        private decimal _boxPurchasePriceAfterReduction;
        /// <summary>
        /// Box and piece purchase prices after reduction are set from outside; each setter also
        /// raises PurchasePriceAfterReduction, which picks one of them by Sizelevel.
        /// </summary>
        public decimal BoxPurchasePriceAfterReduction
        {
            get { return _boxPurchasePriceAfterReduction; }
            set
            {
                _boxPurchasePriceAfterReduction = value;
                OnPropertyChange(this, nameof(BoxPurchasePriceAfterReduction));
                OnPropertyChange(this, nameof(PurchasePriceAfterReduction));
            }
        }
        private decimal _picePurchasePriceAfterReduction;
        public decimal PicePurchasePriceAfterReduction
        {
            get { return _picePurchasePriceAfterReduction; }
            set
            {
                _picePurchasePriceAfterReduction = value;
                OnPropertyChange(this, nameof(PicePurchasePriceAfterReduction));
                OnPropertyChange(this, nameof(PurchasePriceAfterReduction));
            }
        }

        private decimal _piceReduction;
        public decimal PiceReduction
        {
            get { return _piceReduction; }
            set
            {
                _piceReduction = value;
                OnPropertyChange(this, nameof(PiceReduction));
                OnPropertyChange(this, nameof(ReductionPerUnit));
            }
        }
        private decimal _reductionPerUnit;
        public decimal ReductionPerUnit
        {
            // Gives BoxReduction at box level and PiceReduction otherwise; the box and piece
            // setters raise ReductionPerUnit so the shown reduction follows either input.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxReduction;
                }
                return PiceReduction;
            }
            set
            {
                _reductionPerUnit = value;
                OnPropertyChange(this, nameof(ReductionPerUnit));
            }
        }
        private decimal _boxReduction;
        public decimal BoxReduction
        {
            get { return _boxReduction; }
            set
            {
                _boxReduction = value;
                OnPropertyChange(this, nameof(BoxReduction));
                OnPropertyChange(this, nameof(ReductionPerUnit));
            }
        }

        private IxdaLor.ERP.Core.Shared.KeyValuePair _measureUnit;
        /// <summary>
        /// The MeasureUnit setter raises only MeasureUnit, so a cell bound to MeasureUnitName
        /// refreshes only when its binding re-reads the row.
        /// </summary>
        public IxdaLor.ERP.Core.Shared.KeyValuePair MeasureUnit
        {
            get { return _measureUnit; }
            set
            {
                _measureUnit = value; OnPropertyChange(this, nameof(MeasureUnit));
            }
        }
        /// <summary>
        /// Reads the display text from the Value of the assigned MeasureUnit pair.
        /// </summary>
        public string MeasureUnitName
        {
            get { return MeasureUnit.Value; }
        }


        private IxdaLor.ERP.Core.Shared.KeyValuePair _item;
        public IxdaLor.ERP.Core.Shared.KeyValuePair Item
        {
            get { return _item; }
            set
            {
                _item = value; OnPropertyChange(this, nameof(Item));
            }
        }
        /// <summary>
        /// Reads the display text from the Value of the assigned Item pair; the Item setter does
        /// not raise ItemName.
        /// </summary>
        public string ItemName
        {
            get { return Item.Value; }
        }

        private ImporPurchaceListState _state;
        /// <summary>
        /// The import outcome for this row. The setter also raises RowColor, because the color is
        /// computed from State on every read.
        /// </summary>
        public ImporPurchaceListState State
        {
            get { return _state; }
            set
            {
                _state = value; 
                OnPropertyChange(this, nameof(State));
                OnPropertyChange(this, nameof(RowColor));
            }
        }
                
        public string RowColor
        {
            get
            {
                // Example: a row whose State is FoundDiscount reads "#B2DFDB". CouldNotFoundItem
                // and CouldNotFoundMeasure each map to their own color. Every other state,
                // including the enum's default, falls to the last case.
                switch (State)
                {
                    case ImporPurchaceListState.FoundDiscount:
                        return "#B2DFDB";
                    case ImporPurchaceListState.CouldNotFoundItem:
                        return "#757575";
                    case ImporPurchaceListState.CouldNotFoundMeasure:
                        return "#00796B";
                    default:
                        // The eight-digit form is WPF's #AARRGGBB notation with full alpha; the
                        // other cases use the six-digit #RRGGBB form, which WPF treats as opaque.
                        return "#FFFFFFFF";
                }
            }
        }
        private System.Nullable<DateTime> _expiryDate;
        /// <summary>
        /// A null value means no expiry date. The setter raises only ExpiryDateString, the text the
        /// grid shows.
        /// </summary>
        public System.Nullable<DateTime> ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChange(this, nameof(ExpiryDateString));
            }
        }

        public string ExpiryDateString
        {
            get
            {
                // A set date is formatted with the current culture's short date pattern; a null
                // date falls through to the localized label below.
                if (ExpiryDate.HasValue)
                {
                    return ExpiryDate.Value.ToShortDateString();
                }
                // Looks up the "NoneLabel" key in the shared translation source, so a missing date
                // shows text in the current UI language rather than an empty cell.
                return Localization.TranslationSource.Instance["NoneLabel"];
            }
        }

        private decimal piceProfitAfterReduction;
        public decimal PiceProfitAfterReduction
        {
            get { return piceProfitAfterReduction; }
            set
            {
                piceProfitAfterReduction = value;
                OnPropertyChange(this, nameof(PiceProfitAfterReduction));
                OnPropertyChange(this, nameof(ProfitAfterReduction));
            }
        }

        private decimal boxProfitAfterReduction;
        public decimal BoxProfitAfterReduction
        {
            get { return boxProfitAfterReduction; }
            set
            {
                boxProfitAfterReduction = value;
                OnPropertyChange(this, nameof(BoxProfitAfterReduction));
                OnPropertyChange(this, nameof(ProfitAfterReduction));
            }
        }

        private decimal profitAfterReduction;
        public decimal ProfitAfterReduction
        {
            // Returns BoxProfitAfterReduction at box level and PiceProfitAfterReduction otherwise.
            // Both inputs and Sizelevel raise this property, so the shown profit follows any of
            // the three.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxProfitAfterReduction;
                }
                return PiceProfitAfterReduction;
            }
            set
            {
                profitAfterReduction = value;
                OnPropertyChange(this, nameof(ProfitAfterReduction));
            }
        }
        private decimal purchasePriceAfterReduction;
        public decimal PurchasePriceAfterReduction
        {
            // Same selection as ProfitAfterReduction, choosing between the box and piece purchase
            // prices after reduction.
            get
            {
                if (Sizelevel == SizeLevel.Box)
                {
                    return BoxPurchasePriceAfterReduction;
                }
                return PicePurchasePriceAfterReduction;
            }
            set
            {
                purchasePriceAfterReduction = value;
                OnPropertyChange(this, nameof(PurchasePriceAfterReduction));
            }
        }
        /// <summary>
        /// Converts the current Sizelevel to its display name through the DisplayName extension
        /// each time it is read.
        /// </summary>
        public string SizelevelToString
        {
            get { return Sizelevel.DisplayName(); }
        }
        private int piceOfBox;
        /// <summary>
        /// Stored as given; nothing in this row reads it, so the box and piece figures above are
        /// not derived from it here.
        /// </summary>
        public int PiceOfBox
        {
            get { return piceOfBox; }
            set
            {
                piceOfBox = value;
                OnPropertyChange(this, nameof(PiceOfBox));
            }
        }

        /// <summary>
        /// Null until a caller assigns a list, so code reading ItemMeasureUnitModeles must allow
        /// for null.
        /// </summary>
        private List<ItemMeasureUnitModel> _itemMeasureUnitModeles;

        public List<ItemMeasureUnitModel> ItemMeasureUnitModeles
        {
            get { return _itemMeasureUnitModeles; }
            set
            {
                _itemMeasureUnitModeles = value;
                OnPropertyChange(this, nameof(ItemMeasureUnitModeles));
            }
        }
    }
}
