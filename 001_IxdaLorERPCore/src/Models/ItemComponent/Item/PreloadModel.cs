/*
 * Models for item screens: a list preload, several bindable item-and-unit rows for purchase and
 * import, and SalesModel. SalesModel turns a raw stock total into a rounded piece count and a
 * whole-box count, and picks row colours by whether a box size is set. GroupItemSalesModel adds
 * its own stored quantities to that. ItemUnitsModel and SizeLevelQuantityModel are plain value
 * holders, and SkippedImportRowModel records one skipped import row with its units and barcodes.
 */
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item
{
    public class PreloadModel
    {
        public int Total { get; set; }
        public ICollection<IndexModel> Items { get; set; } = new List<IndexModel>();
        public ICollection<OutputModel> OutputModel = new List<OutputModel>();
        public List<KeyValuePair> FirstCategorys = new List<KeyValuePair>();
        public List<KeyValuePair> MeagureUnits = new List<KeyValuePair>();
        /// <summary>
        /// Has no initializer, so unlike the other lists here it is null until assigned.
        /// </summary>
        public List<KeyValuePair> FastMenu { get; set; }

    }
    /// <summary>
    /// Purchase lookup entry: the item, a sizing flag, its barcodes and its measure units as
    /// KeyValuePair values; both lists start empty.
    /// </summary>
    public class PurchaseItemModel : NotifyPropertyChanged
    {
        public KeyValuePair Item { get; set; }
        public bool IsSizing { get; set; }
        public List<string> Barcodes { get; set; } = new List<string>();
        public List<KeyValuePair> ItemMeasureUnit { get; set; } = new List<KeyValuePair>();
    }
    /// <summary>
    /// Like PurchaseItemModel, but it holds full ItemMeasureUnitModel units and has an
    /// AlertInPurchase flag in place of IsSizing.
    /// </summary>
    public class MeasureUnitWQuntityModel : NotifyPropertyChanged
    {
        public KeyValuePair Item { get; set; }
        public bool AlertInPurchase { get; set; }
        public List<string> Barcodes { get; set; } = new List<string>();
        public List<ItemMeasureUnitModel> ItemMeasureUnit { get; set; } = new List<ItemMeasureUnitModel>();
    }

    /// <summary>
    /// Import row keyed by ItemNumber; Item is initialised with new KeyValuePair() and the unit
    /// list starts empty.
    /// </summary>
    public class MeasureUnitWQuntityImportModel : NotifyPropertyChanged
    {
        public int ItemNumber { get; set; }
        public KeyValuePair Item { get; set; } = new KeyValuePair();
        public List<ItemUnitsModel> ItemMeasureUnit { get; set; } = new List<ItemUnitsModel>();
    }

    /// <summary>
    /// Richer purchase row carrying origin number, display text, locker, colour, size and
    /// ItemMeasureUnitCostom units.
    /// </summary>
    public class MeasureUnitWQuntityModelCostom : NotifyPropertyChanged
    {
        public KeyValuePair Item { get; set; }
        public string OrigenNumber { get; set; }
        public string DisplayText { get; set; }
        public bool AlertInPurchase { get; set; }
        public bool IsSizing { get; set; }
        public string Locker { get; set; }
        public List<string> Barcodes { get; set; } = new List<string>();
        public ItemColor ItemColor { get; set; }
        public ItemSize ItemSize { get; set; }
        public List<ItemMeasureUnitCostom> ItemMeasureUnit { get; set; } = new List<ItemMeasureUnitCostom>();
    }
    public class SalesModel
    {
        public IEnumerable<ItemUnitsModel> MeasureUnites { get; set; } = new HashSet<ItemUnitsModel>();
        private decimal allAvailableQuantity;
        private List<decimal> piecePrices;

        private decimal purchasePriceBoxSize;
        private decimal purchasePrice;

        public List<decimal> PiecePrices
        {
            get => piecePrices;
            set { piecePrices = value; }
        }
        public string ThirdCategory { get; set; }
        public decimal AllAvailableQuantity
        {
            // The setter stores the raw value. The getter rounds TrimDecimal's result to zero
            // decimals using decimal.Round's default midpoint-to-even rule, so 12.5 becomes 12 and
            // 13.5 becomes 14.
            get { return decimal.Round(allAvailableQuantity.TrimDecimal(), 0); }
            set { allAvailableQuantity = value; }
        }
        /// <summary>
        /// A value of zero or less disables box counting and selects the box-less row colours.
        /// </summary>
        public int BoxSizeQuantity { get; set; }
        /// <summary>
        /// The piece count is simply the rounded total.
        /// </summary>
        public decimal PiceAvailableQuantity => AllAvailableQuantity;
        /// <summary>
        /// Counts whole boxes from the rounded total. The guard avoids dividing by zero, and the
        /// int cast drops any fraction left after TrimDecimal, so 50 at 12 per box gives 4.
        /// </summary>
        public int BoxAvailableQuantity => BoxSizeQuantity > 0 ? (int)(AllAvailableQuantity / BoxSizeQuantity).TrimDecimal() : 0;

        public KeyValuePair Item { get; set; }
        public bool IsAlertInSale { get; set; }

        /// <summary>
        /// Rows for items with a positive box size are tinted green so they stand out from white
        /// rows; SelectedRowColor applies the same test with darker shades.
        /// </summary>
        public string RowColor
        {
            get
            {
                if (BoxSizeQuantity <= 0)
                {
                    return "#FFFFFF"; // أبيض فاتح
                }
                return "#9CD291"; // أخضر فاتح
            }
        }

        public string SelectedRowColor
        {
            get
            {
                if (BoxSizeQuantity <= 0)
                {
                    return "#A2B09F"; // Highlight Color WithOut Box
                }
                return "#448E35"; // Highlight Color With Box
            }
        }

        public decimal SalePrice { get; set; }
        public decimal SalePriceBoxSize { get; set; }
        /// <summary>
        /// Plain wrappers over backing fields with no extra logic.
        /// </summary>
        public decimal PurchasePrice
        {
            get => purchasePrice;
            set { purchasePrice = value; }
        }
        public decimal PurchasePriceBoxSize
        {
            get => purchasePriceBoxSize;
            set { purchasePriceBoxSize = value; }
        }
        public string Locker { get; set; }
        public decimal MaxPurchasePrice { get; set; }
        public decimal MaxPurchasePriceBoxSize { get; set; }
        public decimal LastPurchasePrice { get; set; }
        public decimal LastPurchasePriceBoxSize { get; set; }
    }
    /// <summary>
    /// The stored quantities added here are independent of the inherited computed
    /// AllAvailableQuantity, PiceAvailableQuantity and BoxAvailableQuantity.
    /// </summary>
    public class GroupItemSalesModel : SalesModel
    {
        public decimal AvailableQuantity { get; set; }
        public decimal PiceQuantity { get; set; }
        public decimal BoxQuantity { get; set; }
    }

    /// <summary>
    /// One sale unit of an item: three price tiers, a PiceQuantity, a main barcode and an optional
    /// barcode list.
    /// </summary>
    public class ItemUnitsModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public decimal Price { get; set; }
        public decimal SecondPrice { get; set; }
        public decimal ThirdPrice { get; set; }
        public int PiceQuantity { get; set; }
        public List<string>? Barcodes { get; set; }
    }
    public class SizeLevelQuantityModel
    {
        /// <summary>
        /// Fully qualified because this file imports only IxdaLor.ERP.Core.Models.Enum.Clothes, not
        /// IxdaLor.ERP.Core.Models.Enum.
        /// </summary>
        public IxdaLor.ERP.Core.Models.Enum.SizeLevel Sizelevel { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// سجل صنف مُخطّى من ملف الاستيراد لأنه كان مطابقًا لصنف موجود في النظام (بنفس الاسم، الفئة، وجدول المخزون).
    /// </summary>
    public class SkippedImportRowModel
    {
        /// <summary>
        /// Position of the skipped row in the import file, followed by its item data and up to two
        /// measure units with one barcode each.
        /// </summary>
        public int RowNumber { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public int ItemNumber { get; set; }
        public string FirstMeasureUnit { get; set; }
        public string FirstBarcode { get; set; }
        public string SecondMeasureUnit { get; set; }
        public string SecondBarcode { get; set; }
        /// <summary>
        /// سبب التخطي (مثال: "الصنف موجود في النظام بنفس الاسم والفئة والجدول").
        /// </summary>
        public string Reason { get; set; } = string.Empty;
    }
}
