/*
 * View model behind an item entry form. It holds one item's editable fields: one or two measure
 * units with three price tiers each, purchase cost and margin, and the category, locker and origin
 * selections. It also holds a list of clothing variants built from the checked colors and sizes.
 * Price, quantity and cost setters recompute one another, and IsSmallItemView decides whether
 * piece prices drive pack prices or pack prices drive piece prices. The fromEditLoade and
 * _isApplyingMargin flags stop those cascades while stored values are loaded or a margin is being
 * applied. LoadAsync or EditLoadAsync must fill the lookup lists before saving. SaveAsync then
 * builds a create or edit model from the current fields, and after a create the form is cleared,
 * reloaded and the opener is told through events.
 */
using MediatR;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item
{
    /// <summary>
    /// Each setter in this class reports its own change through OnPropertyChange(this, name).
    /// Several setters also raise notifications for dependent read-only properties or write to
    /// other properties, so assignment order inside a method often matters.
    /// </summary>
    public class BoxFormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Created by each constructor from the owning window. Every server call below opens a
        /// fresh ERPApp through InitializeAsync inside a using block and disposes it when the call
        /// ends.
        /// </summary>
        private IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;
        /// <summary>
        /// Set only by the constructor that takes an IndexViewModel, and null when the form is
        /// opened by id. CreateAsync and CreateProductAsync add rows to its grid without checking
        /// it; EditAsync updates its selected row only when it is not null.
        /// </summary>
        private IndexViewModel _indexViewModel;
        /// <summary>
        /// Backs FarstQuantity, the quantity sent for the first measure unit. It starts at 1, and
        /// the purchase prefill path also sets it to 1.
        /// </summary>
        private int _quantity = 1;
        private int _buyQuantity = 1;
        private decimal _price;
        private decimal _price2;
        private decimal _scondPrice2;
        private decimal _scondPrice3;
        private decimal _price3;
        private DateTime _dtudExpiryDate = DateTime.Now;
        private string _sizeType;
        private string _barcode;
        private ItemGridRow _itemSelectedRow;
        private string _name;
        private string _country;
        private float _weightbox;
        private int _boxescontainer20;
        private int _boxescontainer40;
        private BitmapImage _image;
        private string _tariff;
        private ObservableCollection<ItemGridRow> _itemGridRow = new ObservableCollection<ItemGridRow>();
        /// <summary>
        /// Initial minimum stock quantity taken from the application settings; ClearAsync restores
        /// this same setting value.
        /// </summary>
        private int _minimumQuantity = IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.MinimumItemQuantity;
        private int _boxesBalaita;
        /// <summary>
        /// The form starts with a single measure unit; large_size switches on the second unit, its
        /// prices and its group box.
        /// </summary>
        private IxdaLor.ERP.Core.Models.Enum.SizeLevel _selectedSizelevel = IxdaLor.ERP.Core.Models.Enum.SizeLevel.small_size;
        private KeyValuePair _secondMeagurUnitSelectedRow;
        private KeyValuePair _firstMeagurUnitSelectedRow;
        private ObservableCollection<KeyValuePair> _farstMeaguerUnitRow = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _scondMeaguerUnitRow = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// Written by the grouBoxVisble setter, but the getter computes its value from
        /// SelectedSizelevel, so this field never decides what is displayed.
        /// </summary>
        private bool _grouBoxVisble;
        private bool _isBusy;
        private ObservableCollection<KeyValuePair> _secondCategoryRow = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _thirdCategoryRow = new ObservableCollection<KeyValuePair>();
        /// <summary>
        /// Initial alert-day count taken from the settings; ClearAsync restores it from the same
        /// setting.
        /// </summary>
        private int _numberAlarmDays = IxdaLorApp.ERPSettingProperty.NumberOfAlertDays;
        private KeyValuePair _secondCategorySelectedRow;
        private KeyValuePair _thirdCategorySelectedRow;
        private ObservableCollection<KeyValuePair> _farstCategoryRow = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _farstCategorySelectedRow;
        /// <summary>
        /// Sent to the server only in the edit model built by EditAsync; CreateAsync does not
        /// include it.
        /// </summary>
        private bool _isMovement = true;
        /// <summary>
        /// Shared current-user instance consulted by the CanCreate and related predicates that
        /// enable or disable the commands.
        /// </summary>
        private readonly ICurrentUser _currentUser = IxdaLor.ERP.Wpf.Service.WpfCurrentUser.Shared;
        /// <summary>
        /// True only while EditLoadAsync writes the stored unit prices. While it is set, the price
        /// setters do not overwrite companion prices with derived values, and
        /// ReapplyMarginOnCostChange does not apply the default margin.
        /// </summary>
        private bool fromEditLoade;
        private bool _bigSizeItemView;
        private string _LockerSeacrchValue;
        private string _BigLockerSeacrchValue;
        /// <summary>
        /// Pieces per pack. UnitCost is UnitPrice divided by this value, and the QuantityOfBox
        /// setter switches the form between one and two measure units.
        /// </summary>
        private int _quantityOfBox = 1;
        private ObservableCollection<ClotheProductGridRow> _productRows = new ObservableCollection<ClotheProductGridRow>();
        private ClotheProductGridRow _productSelectedRow;
        private ObservableCollection<KeyValuePair> _lockerRows = new ObservableCollection<KeyValuePair>();
        private ObservableCollection<KeyValuePair> _lockerRowsBig = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _lockerSelectedRow;
        private KeyValuePair _lockerSelectedRowBig;
        private string _OrigenNumberSeacrchValue;
        private ObservableCollection<KeyValuePair> _OrigenNumberRows = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _OrigenNumberSelectedRow;
        private int _itemNumber;
        private decimal _scondPrice;
        private int _quantityTwo;
        private string _sizeTypeTwo;
        private string _barcodeTwo;

        private decimal _unitPrice;
        /// <summary>
        /// Purchase price of one pack, or of one piece when QuantityOfBox is 1. It is stored as an
        /// absolute value rounded to four decimals: typing -120 stores 120. Every change also
        /// recomputes the per-piece UnitCost.
        /// </summary>
        public decimal UnitPrice
        {
            get => _unitPrice;
            set
            {
                _unitPrice = decimal.Round(System.Math.Abs(value), 4);
                // With QuantityOfBox 12, a UnitPrice of 120 gives UnitCost 10. Going through the
                // UnitCost setter means a changed purchase price can reprice the sale prices by
                // margin.
                UnitCost = UnitPrice / QuantityOfBox;
                OnPropertyChange(this, nameof(UnitPrice));
            }
        }

        private decimal _unitCost;
        /// <summary>
        /// Purchase cost of one piece, stored as an absolute value rounded to four decimals.
        /// Margins in the non-unit path are measured against this value.
        /// </summary>
        public decimal UnitCost
        {
            get => _unitCost;
            set
            {
                _unitCost = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(UnitCost));
                // Runs after the new cost is stored, because margin application reads UnitCost.
                // ProfitPercentage is notified last so the displayed margin reflects any price the
                // reapplication just wrote.
                ReapplyMarginOnCostChange();
                OnPropertyChange(this, nameof(ProfitPercentage));
            }
        }

        private decimal _profitPercentage;
        /// <summary>
        /// Re-entrancy guard. While a margin is being turned into prices, the Price and ScondPrice
        /// setters and NotifyProfitPercentage must not react, or they would overwrite the computed
        /// prices and drop the user's margin.
        /// </summary>
        private bool _isApplyingMargin;
        private bool _marginIsSource;   // true once user typed their own margin value

        /// <summary>
        /// The value has two sources. After the user types a margin, the stored value is returned
        /// unchanged. Otherwise it is computed each time from the current prices, so it follows
        /// price edits without being stored.
        /// </summary>
        public decimal ProfitPercentage
        {
            get
            {
                if (_marginIsSource)
                    return _profitPercentage;   // return what the user typed

                // Derive from current prices
                if (UsesUnitBasePricing)
                {
                    // Unit-base mode compares the pack sale price with the pack purchase price.
                    // UsesUnitBasePricing already requires UnitPrice > 0, so this division cannot
                    // be by zero. Example: ScondPrice 150 and UnitPrice 120 give (150-120)/120*100
                    // = 25.000.
                    return decimal.Round((ScondPrice - UnitPrice) / UnitPrice * 100, 3);
                }

                // With no per-piece cost, no margin can be computed, so 0 is shown instead of
                // dividing by zero.
                if (UnitCost <= 0)
                    return 0;

                // Example: Price 12.5 and UnitCost 10 give 25.000. A Price of 9 against the same
                // cost gives -10.000, so a negative value means selling below cost.
                return decimal.Round((Price - UnitCost) / UnitCost * 100, 3);
            }
            set
            {
                // The field is stored and the margin is marked as user-owned before prices are
                // computed, because ApplyMarginToSalePrice reads both.
                _profitPercentage = value;
                _marginIsSource = true;
                ApplyMarginToSalePrice();
                OnPropertyChange(this, nameof(ProfitPercentage));
            }
        }

        // 1 = column 1, 2 = column 2, determines Grid.Column in the box form XAML
        public int PieceSalePriceColumn => IxdaLorApp.Activity.PricesFromUnit ? 1 : 2;
        /// <summary>
        /// Both column properties read the same activity flag, so the piece and unit price fields
        /// always sit in opposite columns.
        /// </summary>
        public int UnitSalePriceColumn => IxdaLorApp.Activity.PricesFromUnit ? 2 : 1;

        // TabIndex follows the grid column (column 1 → 7, column 2 → 6)
        public int PieceSalePriceTabIndex => 8 - PieceSalePriceColumn;
        public int UnitSalePriceTabIndex => 8 - UnitSalePriceColumn;

        // True only when the unit price is set AND the conversion ratio is greater than 1.
        // When ratio = 1 (e.g. קרטון = pack) the unit behaves the same as the piece —
        // there is no conversion to apply, so the normal ProfitPercentage path must run.
        private bool UsesUnitBasePricing =>
            IxdaLorApp.Activity.PricesFromUnit && ScondQuantity > 1 && UnitPrice > 0;

        // Called when user picks a margin — calculates and sets Price
        private void ApplyMarginToSalePrice()
        {
            if (_isApplyingMargin) return;
            // A margin of 25 gives a multiplier of 1.25 and -10 gives 0.9. A margin below -100
            // gives a negative product, which Math.Max clamps to a price of 0.
            decimal marginMultiplier = 1 + (_profitPercentage / 100);
            // Set before any price is written. The finally block clears it even when the early
            // return below is taken.
            _isApplyingMargin = true;
            try
            {
                if (UsesUnitBasePricing)
                {
                    // Example: UnitPrice 120, ScondQuantity 12, margin 25 and rounding mode 0 give
                    // ScondPrice 150.000 and then Price 150/12 = 12.500. The piece price comes
                    // from the rounded pack price, not from UnitCost.
                    ScondPrice = RoundSalePrice(System.Math.Max(0, UnitPrice * marginMultiplier));
                    Price = RoundSalePrice(ScondPrice / ScondQuantity);
                }
                else
                {
                    // Without a piece cost there is nothing to mark up, so existing prices are
                    // left as they are.
                    if (UnitCost <= 0) return;
                    // Example: UnitCost 10 and margin 30 give Price 13.000 in the default rounding
                    // mode.
                    Price = RoundSalePrice(System.Math.Max(0, UnitCost * marginMultiplier));
                    // The pack price is derived only when a pack holds more than one piece;
                    // otherwise ScondPrice keeps its current value.
                    if (ScondQuantity > 1)
                        ScondPrice = RoundSalePrice(Price * ScondQuantity);
                }
            }
            finally
            {
                _isApplyingMargin = false;
            }
        }

        /// <summary>
        /// Called from the UnitCost setter. A typed, non-zero margin reprices at once. Otherwise a
        /// default margin may be applied, but never while EditLoadAsync is writing stored prices.
        /// </summary>
        private void ReapplyMarginOnCostChange()
        {
            // A typed margin of exactly 0 falls through to the default-margin path. That path then
            // returns early because _marginIsSource is true, so cost changes leave the prices
            // alone.
            if (_marginIsSource && _profitPercentage != 0)
            {
                ApplyMarginToSalePrice();
                return;
            }

            if (fromEditLoade) return;

            ApplyDefaultMarginIfNoSalePrice();
        }

        /// <summary>
        /// Fills in sale prices from the configured default margin, but only for an item that has
        /// no sale price yet. It is called after a cost change and at the end of EditLoadAsync.
        /// </summary>
        private void ApplyDefaultMarginIfNoSalePrice()
        {
            // Skips while a margin is already being applied, and whenever the user typed their own
            // margin.
            if (_isApplyingMargin || _marginIsSource) return;
            if (!IxdaLorApp.ERPSettingProperty.AutoSalePricingEnabled) return;
            if (IxdaLorApp.ERPSettingProperty.AutoSalePricingMarginPercent <= 0) return;

            // Any existing piece or pack sale price wins: the default margin never overwrites a
            // price.
            if (Price > 0 || ScondPrice > 0) return;

            // The non-unit path needs a positive piece cost to mark up. The unit-base path has its
            // own UnitPrice > 0 condition.
            if (!UsesUnitBasePricing && UnitCost <= 0) return;

            // Assigning through the property marks the margin as user-owned. Later cost changes
            // therefore keep reapplying this same default margin through
            // ReapplyMarginOnCostChange.
            ProfitPercentage = IxdaLorApp.ERPSettingProperty.AutoSalePricingMarginPercent;
        }

        /// <summary>
        /// Rounds a computed sale price in the mode chosen in the settings. Multiplying by 1.000m
        /// gives the result three decimal places, so 13 is shown as 13.000.
        /// </summary>
        private static decimal RoundSalePrice(decimal value)
        {
            // Mode 1 rounds to the nearest half: 12.3 becomes 24.6, rounds to 25 and halves to
            // 12.500. Mode 2 rounds to a whole number with halves going up, so 12.5 becomes
            // 13.000. Mode 3 always rounds up, so 12.01 becomes 13.000. Any other value rounds to
            // three decimals, so 12.3456 becomes 12.346.
            return IxdaLorApp.ERPSettingProperty.AutoSalePricingRounding switch
            {
                1 => decimal.Round(value * 2, 0, System.MidpointRounding.AwayFromZero) / 2 * 1.000m,
                2 => decimal.Round(value, 0, System.MidpointRounding.AwayFromZero) * 1.000m,
                3 => decimal.Ceiling(value) * 1.000m,
                _ => decimal.Round(value, 3),
            };
        }

        // Called when user types a Price directly — recalculates margin from scratch
        private void NotifyProfitPercentage()
        {
            // The Price setter calls this while a margin is being applied. Returning here keeps
            // the user's margin as the source instead of switching back to a derived one.
            if (_isApplyingMargin) return;
            // A price typed directly makes the margin a derived value again, so the next read of
            // ProfitPercentage recomputes it from the prices.
            _marginIsSource = false;
            OnPropertyChange(this, nameof(ProfitPercentage));
        }

        public int BuyQuantity
        {
            get => _buyQuantity;
            set
            {
                _buyQuantity = value;
                OnPropertyChange(this, nameof(BuyQuantity));
            }
        }

        public DateTime dtudExpiryDate
        {
            get => _dtudExpiryDate;
            set
            {
                _dtudExpiryDate = value;
                OnPropertyChange(this, nameof(dtudExpiryDate));
            }
        }

        public int FarstQuantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChange(this, nameof(FarstQuantity));
            }
        }
        public string FarstBarcode
        {
            get => _barcode;
            set
            {
                _barcode = value;
                OnPropertyChange(this, nameof(FarstBarcode));
            }
        }
        public string SizeType
        {
            get => _sizeType;
            set
            {
                _sizeType = value;
                OnPropertyChange(this, nameof(SizeType));
            }
        }

        /// <summary>
        /// Setting this switches the form between one and two measure units. The order of the
        /// writes below matters, because each of them triggers its own setter.
        /// </summary>
        public int QuantityOfBox
        {
            get => _quantityOfBox;
            set
            {
                _quantityOfBox = value;
                OnPropertyChange(this, nameof(QuantityOfBox));

                if (QuantityOfBox > 1)
                {
                    // Goes through the ScondQuantity setter, which derives pack prices from piece
                    // prices, or the reverse, depending on the view.
                    ScondQuantity = QuantityOfBox;
                    // The SelectedSizelevel setter removes the chosen first unit from the second
                    // unit list and shows the second unit group.
                    SelectedSizelevel = SizeLevel.large_size;
                    // QuantityOfBox is above 1 here, so the division is safe. Example: UnitPrice
                    // 60 with 6 per box gives UnitCost 10.
                    UnitCost = UnitPrice / QuantityOfBox;

                    // In box view with the strip setting, both unit selections are forced to fixed
                    // entries. The backing fields are written directly, so the selection setters'
                    // list-swapping does not run, and each change is then notified.
                    if (ItemViewType == ItemViewType.Box && IxdaLorApp.ERPSettingProperty.IsStrip)
                    {
                        _firstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc3631c-21f4-486e-923c-08d59ef29859")).FirstOrDefault();
                        OnPropertyChange(this, nameof(FirstMeagurUnitSelectedRow));
                        Task.Delay(100);
                        _secondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5641c-22f4-488e-912c-09d89ef29489")).FirstOrDefault();
                        OnPropertyChange(this, nameof(SecondMeagurUnitSelectedRow));
                    }
                }
                else
                {
                    // At 1 or less there is no pack: the pack price is cleared and the ratio is
                    // set to 1, so no pack price is derived later.
                    ScondPrice = 0;
                    ScondQuantity = 1;
                    // A QuantityOfBox of 0, as the purchase prefill path can set, leaves UnitCost
                    // unchanged instead of dividing by zero.
                    if (QuantityOfBox > 0) UnitCost = UnitPrice / QuantityOfBox;
                    SelectedSizelevel = SizeLevel.small_size;

                    // Box view with the strip setting restores a fixed first unit through the
                    // backing field. Every other view instead resets the second unit selection
                    // through its setter.
                    if (ItemViewType == ItemViewType.Box && IxdaLorApp.ERPSettingProperty.IsStrip)
                    {
                        _firstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5541c-96f4-488e-996c-08d89ef29810")).FirstOrDefault();
                        OnPropertyChange(this, nameof(FirstMeagurUnitSelectedRow));
                    }
                    else SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc0841c-66f4-218e-956c-08d14ef29855")).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Server id of the item loaded into the form. Default means a new item, so SaveAsync
        /// creates instead of editing. EditLoadAsync and EditAsync fill it, and the purchase
        /// prefill path resets it to default.
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// Ids of the existing measure-unit records. EditAsync puts them into its EditModel entries
        /// so each entry refers to the stored record it came from.
        /// </summary>
        public Guid FirstItemMeasureUnitId { get; set; }
        public Guid SecondItemMeasureUnitId { get; set; }

        private bool _alertInSales;
        public bool AlertInSales
        {
            get => _alertInSales;
            set
            {
                _alertInSales = value;
                OnPropertyChange(this, nameof(AlertInSales));
            }
        }

        private bool _isSizing;
        public bool IsSizing
        {
            get => _isSizing;
            set
            {
                _isSizing = value;
                OnPropertyChange(this, nameof(IsSizing));
            }
        }

        private bool _alertInPurchase;
        public bool AlertInPurchase
        {
            get => _alertInPurchase;
            set
            {
                _alertInPurchase = value;
                OnPropertyChange(this, nameof(AlertInPurchase));
            }
        }

        /// <summary>
        /// When two units are in use, the two unit lists are kept apart so one unit cannot be
        /// picked as both. Nothing is moved while the size level is small_size.
        /// </summary>
        public KeyValuePair FirstMeagurUnitSelectedRow
        {
            get => _firstMeagurUnitSelectedRow;
            set
            {
                _firstMeagurUnitSelectedRow = value;
                OnPropertyChange(this, nameof(FirstMeagurUnitSelectedRow));

                if (FirstMeagurUnitSelectedRow != null && SelectedSizelevel != SizeLevel.small_size)
                {
                    // The first entry of the first list that is missing from the second list is
                    // returned to the second list. Example: lists {Piece, Box, Pack} with Piece
                    // already chosen leave the second list as {Box, Pack}. Choosing Box as the
                    // first unit then adds Piece back and removes Box, leaving {Pack, Piece}.
                    var saveforRemove = FirstMeaguerUnitRow.Except(SecondMeaguerUnitRow).FirstOrDefault();
                    if (saveforRemove != null) { SecondMeaguerUnitRow.Add(saveforRemove); }

                    if (FirstMeagurUnitSelectedRow != null)
                    {
                        SecondMeaguerUnitRow.Remove(FirstMeagurUnitSelectedRow);
                    }
                    else
                        SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow);
                }
            }
        }

        /// <summary>
        /// Mirror of the first unit setter. It returns the entry missing from the first list and
        /// then removes the new second choice from the first list.
        /// </summary>
        public KeyValuePair SecondMeagurUnitSelectedRow
        {
            get => _secondMeagurUnitSelectedRow;
            set
            {
                _secondMeagurUnitSelectedRow = value;
                OnPropertyChange(this, nameof(SecondMeagurUnitSelectedRow));

                if (SecondMeagurUnitSelectedRow != null && SelectedSizelevel != SizeLevel.small_size)
                {
                    var saveforRemove = SecondMeaguerUnitRow.Except(FirstMeaguerUnitRow).FirstOrDefault();
                    if (saveforRemove != null) { FirstMeaguerUnitRow.Add(saveforRemove); }

                    if (SecondMeagurUnitSelectedRow != null)
                    {
                        FirstMeaguerUnitRow.Remove(SecondMeagurUnitSelectedRow);
                    }
                    else
                        FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow);
                }
            }
        }

        public ObservableCollection<KeyValuePair> FirstMeaguerUnitRow
        {
            get => _farstMeaguerUnitRow;
            set
            {
                _farstMeaguerUnitRow = value;
                OnPropertyChange(this, nameof(FirstMeaguerUnitRow));
            }
        }
        public ObservableCollection<KeyValuePair> SecondMeaguerUnitRow
        {
            get => _scondMeaguerUnitRow;
            set
            {
                _scondMeaguerUnitRow = value;
                OnPropertyChange(this, nameof(SecondMeaguerUnitRow));
            }
        }

        /// <summary>
        /// The getter returns true exactly when the size level is large_size. Setting it only
        /// stores the field and raises a notification, so views re-read the derived value.
        /// </summary>
        public bool grouBoxVisble
        {
            get
            {
                if (SelectedSizelevel == SizeLevel.large_size)
                {
                    return true;
                }
                return false;
            }
            set
            {
                _grouBoxVisble = value;
                OnPropertyChange(this, nameof(grouBoxVisble));
            }
        }

        public ItemGridRow ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                _itemSelectedRow = value;
                OnPropertyChange(this, nameof(ItemSelectedRow));
            }
        }
        public ObservableCollection<ItemGridRow> ItemGridRow
        {
            get => _itemGridRow;
            set
            {
                _itemGridRow = value;
                OnPropertyChange(this, nameof(ItemGridRow));
            }
        }

        /// <summary>
        /// Sale price of one piece, stored as an absolute value rounded to four decimals. The
        /// margin is reset to derived before the companion pack price is recomputed.
        /// </summary>
        public decimal Price
        {
            get => _price;
            set
            {
                _price = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(Price));
                NotifyProfitPercentage();

                // Only the small item view derives the pack price from the piece price. This is
                // skipped in unit-base pricing, while stored prices are loaded, and while a margin
                // is being applied, because those paths set both prices themselves.
                if (IsSmallItemView && !UsesUnitBasePricing && !fromEditLoade && !_isApplyingMargin)
                {
                    if (Price > 0 && ScondQuantity > 1)
                    {
                        // Rounds up to the next quarter. Example: Price 1.30 and 12 per pack give
                        // 15.6*4 = 62.4, rounded up to 63, divided by 4 = 15.75.
                        ScondPrice = decimal.Ceiling(Price * ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade) { ScondPrice = 0; }
                }
            }
        }
        /// <summary>
        /// Same quarter-rounding rule as Price, but for the second tier. It is not tied to the
        /// margin logic, so it only checks the view and the load flag.
        /// </summary>
        public decimal Price2
        {
            get => _price2;
            set
            {
                _price2 = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(Price2));

                if (IsSmallItemView && !fromEditLoade)
                {
                    if (Price2 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice2 = decimal.Ceiling(Price2 * ScondQuantity * 4) / 4;
                    }
                    else
                    {
                        if (!fromEditLoade) { ScondPrice2 = 0; }
                    }
                }
            }
        }
        /// <summary>
        /// Third-tier counterpart of Price2, deriving ScondPrice3 by the same rule.
        /// </summary>
        public decimal Price3
        {
            get => _price3;
            set
            {
                _price3 = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(Price3));

                if (IsSmallItemView && !fromEditLoade)
                {
                    if (Price3 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice3 = decimal.Ceiling(Price3 * ScondQuantity * 4) / 4;
                    }
                    else
                    {
                        if (!fromEditLoade) { ScondPrice3 = 0; }
                    }
                }
            }
        }

        /// <summary>
        /// Changing the pack ratio recomputes the prices on the side that is not the source. In the
        /// small view piece prices drive pack prices; otherwise pack prices drive piece prices.
        /// </summary>
        public int ScondQuantity
        {
            get => _quantityTwo;
            set
            {
                _quantityTwo = value;
                OnPropertyChange(this, nameof(ScondQuantity));

                if (IsSmallItemView)
                {
                    // Example: Price 2.10 and a new ratio of 6 give 12.6*4 = 50.4, rounded up to
                    // 51, divided by 4 = 12.75.
                    if (Price > 0 && ScondQuantity > 1)
                    {
                        ScondPrice = decimal.Ceiling(Price * ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    if (Price2 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice2 = decimal.Ceiling(Price2 * ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    if (Price3 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice3 = decimal.Ceiling(Price3 * ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    else
                    {
                        if (!fromEditLoade) { ScondPrice = 0; ScondPrice2 = 0; ScondPrice3 = 0; }
                    }
                    // Final cost refresh with a guarded division. QuantityOfBox 12 and UnitPrice
                    // 120 give 10; a QuantityOfBox of 1 or less uses UnitPrice unchanged.
                    UnitCost = (QuantityOfBox > 1) ? UnitPrice / QuantityOfBox : UnitPrice;
                }
                else
                {
                    if (!IsSmallItemView)
                    {
                        // Big view direction: each positive pack tier is divided by the ratio and
                        // rounded up to a quarter, giving the piece tier.
                        if (ScondPrice > 0 && ScondQuantity > 0)
                        {
                            // Example: ScondPrice 100 and a ratio of 12 give 8.333…*4 = 33.33,
                            // rounded up to 34, divided by 4 = 8.50.
                            Price = decimal.Ceiling((ScondPrice / ScondQuantity) * 4) / 4;
                            UnitCost = UnitPrice / QuantityOfBox;
                        }
                        if (ScondPrice2 > 0 && ScondQuantity > 0)
                        {
                            Price2 = decimal.Ceiling((ScondPrice2 / ScondQuantity) * 4) / 4;
                            UnitCost = UnitPrice / QuantityOfBox;
                        }
                        if (ScondPrice3 > 0 && ScondQuantity > 0)
                        {
                            Price3 = decimal.Ceiling((ScondPrice3 / ScondQuantity) * 4) / 4;
                            UnitCost = UnitPrice / QuantityOfBox;
                        }
                        if (!fromEditLoade) { Price = 0; Price2 = 0; Price3 = 0; UnitCost = (QuantityOfBox > 1) ? UnitPrice / QuantityOfBox : UnitPrice; }
                    }
                }
            }
        }
        /// <summary>
        /// Sale price of one pack, stored as an absolute value rounded to four decimals. In the big
        /// view, and in unit-base pricing, it drives the piece price.
        /// </summary>
        public decimal ScondPrice
        {
            get => _scondPrice;
            set
            {
                _scondPrice = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(ScondPrice));

                if (!IsSmallItemView || UsesUnitBasePricing)
                {
                    // Not while stored values are loaded or a margin is being applied, because
                    // those paths write Price themselves.
                    if (!fromEditLoade && !_isApplyingMargin)
                    {
                        if (ScondPrice > 0 && ScondQuantity > 0)
                        {
                            // Rounds the per-piece share up to a quarter. Example: 30 per pack of
                            // 4 gives 7.5*4 = 30, which stays 30, divided by 4 = 7.50.
                            Price = decimal.Ceiling((ScondPrice / ScondQuantity) * 4) / 4;
                        }
                        else
                        {
                            if (!fromEditLoade) { Price = 0; }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Second-tier pack price. It derives Price2 only in the big view and never in unit-base
        /// mode, unlike ScondPrice.
        /// </summary>
        public decimal ScondPrice2
        {
            get => _scondPrice2;
            set
            {
                _scondPrice2 = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(ScondPrice2));
                if (!IsSmallItemView && !fromEditLoade)
                {
                    if (ScondPrice2 > 0 && ScondQuantity > 0)
                    {
                        Price2 = decimal.Ceiling((ScondPrice2 / ScondQuantity) * 4) / 4;
                    }
                    else
                    {
                        if (!fromEditLoade) { Price2 = 0; }
                    }
                }
            }
        }
        /// <summary>
        /// Third-tier pack price, deriving Price3 by the same rule as ScondPrice2.
        /// </summary>
        public decimal ScondPrice3
        {
            get => _scondPrice3;
            set
            {
                _scondPrice3 = decimal.Round(System.Math.Abs(value), 4);
                OnPropertyChange(this, nameof(ScondPrice3));
                if (!IsSmallItemView && !fromEditLoade)
                {
                    if (ScondPrice3 > 0 && ScondQuantity > 0)
                    {
                        Price3 = decimal.Ceiling((ScondPrice3 / ScondQuantity) * 4) / 4;
                    }
                    else
                    {
                        if (!fromEditLoade) { Price3 = 0; }
                    }
                }
            }
        }
        public string SizeTypeTwo
        {
            get => _sizeTypeTwo;
            set
            {
                _sizeTypeTwo = value;
                OnPropertyChange(this, nameof(SizeTypeTwo));
            }
        }
        public string ScondBarcode
        {
            get => _barcodeTwo;
            set
            {
                _barcodeTwo = value;
                OnPropertyChange(this, nameof(ScondBarcode));
            }
        }
        public int NumberAlarmDays
        {
            get => _numberAlarmDays;
            set
            {
                _numberAlarmDays = value;
                OnPropertyChange(this, nameof(NumberAlarmDays));
            }
        }
        public bool IsMovement
        {
            get => _isMovement;
            set
            {
                _isMovement = value;
                OnPropertyChange(this, nameof(IsMovement));
            }
        }
        public ObservableCollection<KeyValuePair> LockerRowsBig
        {
            get => _lockerRowsBig;
            set
            {
                _lockerRowsBig = value;
                OnPropertyChange(this, nameof(LockerRowsBig));
            }
        }
        public ObservableCollection<KeyValuePair> LockerRows
        {
            get => _lockerRows;
            set
            {
                _lockerRows = value;
                OnPropertyChange(this, nameof(LockerRows));
            }
        }
        public KeyValuePair LockerSelectedRow
        {
            get => _lockerSelectedRow;
            set
            {
                _lockerSelectedRow = value;
                OnPropertyChange(this, nameof(LockerSelectedRow));
            }
        }
        public KeyValuePair LockerSelectedRowBig
        {
            get => _lockerSelectedRowBig;
            set
            {
                _lockerSelectedRowBig = value;
                OnPropertyChange(this, nameof(LockerSelectedRowBig));
            }
        }
        public ObservableCollection<KeyValuePair> OrigenNumberRows
        {
            get => _OrigenNumberRows;
            set
            {
                _OrigenNumberRows = value;
                OnPropertyChange(this, nameof(OrigenNumberRows));
            }
        }

        public KeyValuePair OrigenNumberSelectedRow
        {
            get => _OrigenNumberSelectedRow;
            set
            {
                _OrigenNumberSelectedRow = value;
                OnPropertyChange(this, nameof(OrigenNumberSelectedRow));
            }
        }

        public string OldImegePhat { get => _oldImegePhat; set => _oldImegePhat = value; }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        public int ItemNumber
        {
            get => _itemNumber;
            set
            {
                _itemNumber = value;
                OnPropertyChange(this, nameof(ItemNumber));
            }
        }

        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                OnPropertyChange(this, nameof(Country));
            }
        }
        public float Weightbox
        {
            get => _weightbox;
            set
            {
                _weightbox = value;
                OnPropertyChange(this, nameof(Weightbox));
            }
        }
        public int Boxescontainer20
        {
            get => _boxescontainer20;
            set
            {
                _boxescontainer20 = value;
                OnPropertyChange(this, nameof(Boxescontainer20));
            }
        }
        public int Boxescontainer40
        {
            get => _boxescontainer40;
            set
            {
                _boxescontainer40 = value;
                OnPropertyChange(this, nameof(Boxescontainer40));
            }
        }
        public BitmapImage Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChange(this, nameof(Image));
            }
        }
        public string Tariff
        {
            get => _tariff;
            set
            {
                _tariff = value;
                OnPropertyChange(this, nameof(Tariff));
            }
        }
        public int MinimumQuantity
        {
            get => _minimumQuantity;
            set
            {
                _minimumQuantity = value;
                OnPropertyChange(this, nameof(MinimumQuantity));
            }
        }
        public int BoxesBalaita
        {
            get => _boxesBalaita;
            set
            {
                _boxesBalaita = value;
                OnPropertyChange(this, nameof(BoxesBalaita));
            }
        }
        /// <summary>
        /// Switching to large_size hides the chosen first unit from the second list. Switching back
        /// returns that unit and clears the second selection. The notifications are raised only
        /// after the lists have been adjusted.
        /// </summary>
        public IxdaLor.ERP.Core.Models.Enum.SizeLevel SelectedSizelevel
        {
            get => _selectedSizelevel;
            set
            {
                _selectedSizelevel = value;

                if (SelectedSizelevel == IxdaLor.ERP.Core.Models.Enum.SizeLevel.large_size)
                {
                    if (FirstMeagurUnitSelectedRow != null)
                    {
                        // Looks the entry up by key in the second list, so the removal works by
                        // Key rather than by the selected object.
                        SecondMeaguerUnitRow.Remove(SecondMeaguerUnitRow.Where(s => s.Key == FirstMeagurUnitSelectedRow.Key).FirstOrDefault());
                    }
                    grouBoxVisble = true;
                }
                else
                {
                    // Expects at most one entry that the second list has and the first list lacks;
                    // SingleOrDefault throws if there are two or more.
                    var saveforRemove = SecondMeaguerUnitRow.Except(FirstMeaguerUnitRow).SingleOrDefault();
                    if (saveforRemove != null) { FirstMeaguerUnitRow.Add(saveforRemove); }
                    // A null selection makes the second unit setter skip its list-swapping, so
                    // only the selection is cleared.
                    SecondMeagurUnitSelectedRow = null;
                    grouBoxVisble = false;
                }

                // SelectedSizelevel and grouBoxVisble are notified together because the getter of
                // grouBoxVisble is computed from the size level.
                OnPropertyChange(this, nameof(SelectedSizelevel));
                OnPropertyChange(this, nameof(grouBoxVisble));
            }
        }
        public ObservableCollection<KeyValuePair> FarstCategoryRow
        {
            get => _farstCategoryRow;
            set
            {
                _farstCategoryRow = value;
                OnPropertyChange(this, nameof(FarstCategoryRow));
            }
        }
        public ObservableCollection<KeyValuePair> SecondCategoryRow
        {
            get => _secondCategoryRow;
            set
            {
                _secondCategoryRow = value;
                OnPropertyChange(this, nameof(SecondCategoryRow));
                OnPropertyChange(this, nameof(grouBoxVisble));
            }
        }
        public ObservableCollection<KeyValuePair> ThirdCategoryRow
        {
            get => _thirdCategoryRow;
            set
            {
                _thirdCategoryRow = value;
                OnPropertyChange(this, nameof(ThirdCategoryRow));
            }
        }
        /// <summary>
        /// A new top-level choice clears the third-level selection. Callers must therefore set this
        /// before ThirdCategorySelectedRow, or the third choice is wiped.
        /// </summary>
        public KeyValuePair FirstCategorySelectedRow
        {
            get => _farstCategorySelectedRow;
            set
            {
                _farstCategorySelectedRow = value;
                OnPropertyChange(this, nameof(FirstCategorySelectedRow));
                ThirdCategorySelectedRow = null;
            }
        }
        public KeyValuePair SecondCategorySelectedRow
        {
            get => _secondCategorySelectedRow;
            set
            {
                _secondCategorySelectedRow = value;
                OnPropertyChange(this, nameof(SecondCategorySelectedRow));
            }
        }
        public KeyValuePair ThirdCategorySelectedRow
        {
            get => _thirdCategorySelectedRow;
            set
            {
                _thirdCategorySelectedRow = value;
                OnPropertyChange(this, nameof(ThirdCategorySelectedRow));
            }
        }

        /// <summary>
        /// Each event starts with an empty delegate, so the On… helpers can raise them with no
        /// subscriber attached.
        /// </summary>
        public event Action<IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel> SuccessCreateItemInList = delegate { };
        public event Action<Guid> SuccessCreateItem = delegate { };
        public event Action<int> BarcodeGenerated = delegate { };
        public event Action<Guid> SuccessCreateProduct = delegate { };
        protected virtual void OnSuccessCreateItem(Guid itemId) => SuccessCreateItem(itemId);
        protected virtual void OnBarcodeGenerated(int sizeType) => BarcodeGenerated(sizeType);
        protected virtual void OnSuccessCreateProduct(Guid productId) => SuccessCreateProduct(productId);
        protected virtual void OnSuccessCreateItemInList(IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel outputModel) => SuccessCreateItemInList(outputModel);

        /// <summary>
        /// Constructor for creating items from the index screen. Each command's can-execute
        /// predicate is a permission check on the current user. GetBoxFormType runs last and sets
        /// the view flags that the price setters read.
        /// </summary>
        public BoxFormViewModel(IxdaLorApp.IWindow form, IndexViewModel IndexView)
        {
            _indexViewModel = IndexView;
            _services = new IxdaLorApp.ERPServices(form);
            ItemMeasureUnitsViewModel = new ItemMeasureUnitsViewModel(form);
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            RemoveItemFromListCommand = new RelayCommand(RemoveItemFromListAsync, CanCreate);
            RemoveAllItemFromListCommand = new RelayCommand(RemoveAllItemFromListAsync, CanCreate);
            CleareItemFromListCommand = new RelayCommand(CleareItemFromListAsync, CanCreate);
            SaveProductCommand = new RelayCommand(SafeSaveProductAsync, CanCreate);
            AddItemToListCommand = new RelayCommand(AddItemToClothesAsync, CanCreate);
            ShowDialogCommand = new RelayCommand(ShowDialogAsync, CanCreate);
            GenerateBarcodeCommand = new RelayCommand<int>(GenerateBarcodeCommandAsync, CanCreate);
            CreateLockerCommand = new RelayCommand(SafeCreateLockerAsync, CanCreateLocker);
            CreateThirdCategoryCommand = new RelayCommand(SafeCreateThirdCategoryAsync, CanCreateThirdCategory);

            GetBoxFormType();
        }

        /// <summary>
        /// Constructor for a form opened by item id. It sets Id but leaves _indexViewModel null,
        /// and does not create the remove and clear list commands, so those stay null.
        /// </summary>
        public BoxFormViewModel(IxdaLorApp.IWindow form, Guid id)
        {
            Id = id;
            _services = new IxdaLorApp.ERPServices(form);
            ItemMeasureUnitsViewModel = new ItemMeasureUnitsViewModel(form);
            SaveProductCommand = new RelayCommand(SafeSaveProductAsync, CanCreate);
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            AddItemToListCommand = new RelayCommand(AddItemToClothesAsync, CanCreate);
            ShowDialogCommand = new RelayCommand(ShowDialogAsync, CanCreate);
            GenerateBarcodeCommand = new RelayCommand<int>(GenerateBarcodeCommandAsync, CanCreate);
            CreateLockerCommand = new RelayCommand(SafeCreateLockerAsync, CanCreateLocker);
            CreateThirdCategoryCommand = new RelayCommand(SafeCreateThirdCategoryAsync, CanCreateThirdCategory);

            GetBoxFormType();
        }

        public RelayCommand CleareItemFromListCommand { get; }
        public RelayCommand RemoveAllItemFromListCommand { get; }
        public RelayCommand RemoveItemFromListCommand { get; }
        public RelayCommand SaveProductCommand { get; }
        public RelayCommand SaveCommand { get; }
        public RelayCommand AddItemToListCommand { get; }
        public RelayCommand ShowDialogCommand { get; }
        public RelayCommand<int> GenerateBarcodeCommand { get; }
        public RelayCommand CreateLockerCommand { get; }
        public RelayCommand CreateThirdCategoryCommand { get; }

        private ObservableCollection<ItemSize> _selectedSizes = new ObservableCollection<ItemSize>();

        /// <summary>
        /// Each field is on only when both the user setting and the activity's capability allow it.
        /// </summary>
        private bool showBarcodeInItem = IxdaLorApp.ERPSettingProperty.ShowBarcodeInItem && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.Barcode);
        private bool showQuantityOfBoxInItem = IxdaLorApp.ERPSettingProperty.ShowQuantityOfBoxInItem && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ShowQuantityOfBox);
        private bool showExpiryDateInItem = IxdaLorApp.ERPSettingProperty.ShowExpiryDateInItem && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ShowExpireDatesAndTrackStock);
        private bool showSecondItemPrice = IxdaLorApp.ERPSettingProperty.ShowSecondItemPrice && IxdaLorApp.Activity.Allows(Core.Models.Activity.Capability.ShowSecondItemPrice);
        /// <summary>
        /// The view type comes from a numeric setting cast to ItemViewType, and GetBoxFormType
        /// switches on it.
        /// </summary>
        private ItemViewType itemViewType = (ItemViewType)IxdaLorApp.ERPSettingProperty.ItemViewType;
        private ObservableCollection<ItemColor> _selectedColors = new ObservableCollection<ItemColor>();
        private string _lastUpdateText;
        private string _lastUpdateUserName;
        /// <summary>
        /// Public backing field of UnSmallSizeItemViewCategryAndCountry. Its getter overwrites this
        /// field each time it is read.
        /// </summary>
        public bool _unSmallSizeItemViewCategoryAndCountry = false;
        private ItemMeasureUnitsViewModel _itemMeasureUnitsViewModel;
        private bool _thirdCategoryCountryVisibility;
        private bool _smallSizeItemViewCategryAndCountry = false;
        private string _oldImegePhat;
        private bool isColorRed = false;
        private bool _isColorGreen = false;
        private bool _isSizeS = false;
        private bool _isSizeM = false;
        private bool _isSizeL = false;
        private bool _isSizeXL = false;
        private bool _isSizeXXL = false;
        private bool _isSizeXXXL = false;
        private bool _isColorBlue = false;
        private bool _isColorBlack = false;
        private bool _isColorGray = false;
        private bool _isColorWhite = false;
        private bool _isColorGold = false;
        private bool _isColorBrown = false;
        private bool _purchasePropVisibility;
        private bool _isSize38 = false;
        private bool _isSize40 = false;
        private bool _isSize42 = false;
        private bool _isSize44 = false;
        private bool _isSize46 = false;
        private bool _isSize48 = false;
        private bool _isSize50 = false;
        private bool _isSize52 = false;
        private bool _isSize54 = false;
        private bool _isSize56 = false;
        private bool _isSize58 = false;
        private bool _isSize60 = false;
        private bool _isSize14 = false;
        private bool _isSize145 = false;
        private bool _isSize15 = false;
        private bool _isSize155 = false;
        private bool _isSize16 = false;
        private bool _isSize165 = false;
        private bool _isSize17 = false;
        private bool _isSize175 = false;
        private bool _isSize18 = false;
        private bool _isColorOrange = false;

        public ItemMeasureUnitsViewModel ItemMeasureUnitsViewModel
        {
            get
            {
                return _itemMeasureUnitsViewModel;
            }
            set
            {
                _itemMeasureUnitsViewModel = value;
                OnPropertyChange(this, nameof(ItemMeasureUnitsViewModel));
            }
        }

        public string LastUpdateText
        {
            get => _lastUpdateText;
            set { _lastUpdateText = value; OnPropertyChange(this, nameof(LastUpdateText)); }
        }
        public string LastUpdateUserName
        {
            get => _lastUpdateUserName;
            set { _lastUpdateUserName = value; OnPropertyChange(this, nameof(LastUpdateUserName)); }
        }

        public bool ShowBarcodeInItem
        {
            get => showBarcodeInItem;
            set { showBarcodeInItem = value; OnPropertyChange(this, nameof(ShowBarcodeInItem)); }
        }

        public bool ShowQuantityOfBoxInItem
        {
            get => showQuantityOfBoxInItem;
            set { showQuantityOfBoxInItem = value; OnPropertyChange(this, nameof(ShowQuantityOfBoxInItem)); }
        }

        public bool ShowExpiryDateInItem
        {
            get => showExpiryDateInItem;
            set { showExpiryDateInItem = value; OnPropertyChange(this, nameof(ShowExpiryDateInItem)); }
        }

        public bool ShowSecondItemPrice
        {
            get => showSecondItemPrice;
            set { showSecondItemPrice = value; OnPropertyChange(this, nameof(ShowSecondItemPrice)); }
        }

        /// <summary>
        /// Queries the server only when the text changes, is not blank, and differs from the
        /// selected entry's Value, so text that matches the current selection does not start a
        /// search.
        /// </summary>
        public string LockerSeacrchValue
        {
            get { return _LockerSeacrchValue; }
            set
            {
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange(this, nameof(LockerSeacrchValue));

                    if (!string.IsNullOrWhiteSpace(LockerSeacrchValue))
                    {
                        // The filter task is started and not awaited, so LockerRows is replaced
                        // later, when the call completes.
                        if (LockerSelectedRow?.Value != value) { FilterLockerAsync().GetAwaiter(); }
                    }
                }
            }
        }

        public string BigLockerSeacrchValue
        {
            get { return _BigLockerSeacrchValue; }
            set
            {
                if (BigLockerSeacrchValue != value)
                {
                    _BigLockerSeacrchValue = value;
                    OnPropertyChange(this, nameof(BigLockerSeacrchValue));

                    if (!string.IsNullOrWhiteSpace(BigLockerSeacrchValue))
                    {
                        // Same rule as LockerSeacrchValue, but it filters the big-view locker list
                        // against the big selection.
                        if (LockerSelectedRowBig?.Value != value) { FilterBigLockerAsync().GetAwaiter(); }
                    }
                }
            }
        }

        public string OrigenNumberSeacrchValue
        {
            get { return _OrigenNumberSeacrchValue; }
            set
            {
                if (OrigenNumberSeacrchValue != value)
                {
                    _OrigenNumberSeacrchValue = value;
                    OnPropertyChange(this, nameof(OrigenNumberSeacrchValue));

                    if (!string.IsNullOrWhiteSpace(OrigenNumberSeacrchValue))
                    {
                        // Same rule for origin numbers, filling OrigenNumberRows.
                        if (OrigenNumberSelectedRow?.Value != value) { FilterOrigenNumberAsync().GetAwaiter(); }
                    }
                }
            }
        }

        /// <summary>
        /// Set by the opener. After a successful create, these decide whether SuccessCreateItem,
        /// SuccessCreateProduct or SuccessCreateItemInList is raised.
        /// </summary>
        public bool IsOppenedFromPurchase { get; set; }
        public bool IsOppenedFromImportPurchase { get; set; }

        public ItemViewType ItemViewType
        {
            get
            {
                return itemViewType;
            }
            set
            {
                itemViewType = value;
                OnPropertyChange(this, nameof(ItemViewType));
            }
        }

        public bool ThirdCategoryCountryVisibility
        {
            get => _thirdCategoryCountryVisibility;
            set
            {
                _thirdCategoryCountryVisibility = value;
                OnPropertyChange(this, nameof(ThirdCategoryCountryVisibility));
                OnPropertyChange(this, nameof(UnThirdCategoryCountryVisibility));
            }
        }
        public bool UnThirdCategoryCountryVisibility => !ThirdCategoryCountryVisibility;

        public bool SmallSizeItemViewCategryAndCountry
        {
            get => _smallSizeItemViewCategryAndCountry;
            set
            {
                _smallSizeItemViewCategryAndCountry = value;
                OnPropertyChange(this, nameof(SmallSizeItemViewCategryAndCountry));
                OnPropertyChange(this, nameof(UnSmallSizeItemViewCategryAndCountry));
            }
        }
        public bool UnSmallSizeItemViewCategryAndCountry
        {
            get
            {
                // In the big view this is always false. Otherwise it is the inverse of
                // SmallSizeItemViewCategryAndCountry, and each read stores the result in the
                // backing field.
                return (BigSizeItemView)
                                       ? _unSmallSizeItemViewCategoryAndCountry = false
                                       : _unSmallSizeItemViewCategoryAndCountry = !SmallSizeItemViewCategryAndCountry;
            }
            set
            {
                _unSmallSizeItemViewCategoryAndCountry = value;
                OnPropertyChange(this, nameof(UnSmallSizeItemViewCategryAndCountry));
            }
        }

        public bool BigSizeItemView
        {
            get => _bigSizeItemView;
            set
            {
                _bigSizeItemView = value;
                OnPropertyChange(this, nameof(BigSizeItemView));
                OnPropertyChange(this, nameof(UnBoxSizeItemView));
            }
        }
        public bool UnBoxSizeItemView => !BigSizeItemView;
        /// <summary>
        /// Direction switch for the price setters: true makes piece prices drive pack prices, false
        /// the reverse. Only GetBoxFormType sets it.
        /// </summary>
        public bool IsSmallItemView { get; set; }
        public bool IsMainClaimsMenusType { get; set; }
        public bool IsNotMainClaimsMenusType => !IsMainClaimsMenusType;
        /// <summary>
        /// Set only by the id constructor. IsNewItem and IsEditItem follow it, but SaveAsync
        /// decides between create and edit by ItemId instead.
        /// </summary>
        public Guid Id { get; }
        public bool IsNewItem => Id == Guid.Empty;
        public bool IsEditItem => Id != Guid.Empty;

        public ObservableCollection<ClotheProductGridRow> ProductRows
        {
            get => _productRows;
            set
            {
                _productRows = value;
                OnPropertyChange(this, nameof(ProductRows));
            }
        }

        public ClotheProductGridRow ProductSelectedRow
        {
            get => _productSelectedRow;
            set
            {
                _productSelectedRow = value;
                OnPropertyChange(this, nameof(ProductSelectedRow));
            }
        }
        public ObservableCollection<ItemColor> SelectedColors
        {
            get => _selectedColors;
            set
            {
                _selectedColors = value;
                OnPropertyChange(this, nameof(SelectedColors));
            }
        }
        public ObservableCollection<ItemSize> SelectedSizes
        {
            get => _selectedSizes;
            set
            {
                _selectedSizes = value;
                OnPropertyChange(this, nameof(SelectedSizes));
            }
        }

        public bool PurchasePropVisibility
        {
            get => _purchasePropVisibility;
            set
            {
                _purchasePropVisibility = value;
                OnPropertyChange(this, nameof(PurchasePropVisibility));
            }
        }
        /// <summary>
        /// Each color flag keeps SelectedColors in step: assigning true adds the color, and
        /// assigning false removes one occurrence. AddItemToClothesAsync reads that collection to
        /// build variants.
        /// </summary>
        public bool IsColorRed
        {
            get
            {
                return isColorRed;
            }
            set
            {
                isColorRed = value;
                OnPropertyChange(this, nameof(IsColorRed));

                if (value)
                {
                    SelectedColors.Add(ItemColor.Red);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Red);
                }
            }
        }
        public bool IsColorBlue
        {
            get => _isColorBlue;
            set
            {
                _isColorBlue = value;
                OnPropertyChange(this, nameof(IsColorBlue));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Blue);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Blue);
                }
            }
        }
        public bool IsColorGreen
        {
            get => _isColorGreen;
            set
            {
                _isColorGreen = value;
                OnPropertyChange(this, nameof(IsColorGreen));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Green);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Green);
                }
            }
        }

        public bool IsColorBlack
        {
            get => _isColorBlack;
            set
            {
                _isColorBlack = value;
                OnPropertyChange(this, nameof(IsColorBlack));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Black);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Black);
                }
            }
        }
        public bool IsColorGray
        {
            get => _isColorGray;
            set
            {
                _isColorGray = value;
                OnPropertyChange(this, nameof(IsColorGray));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Gray);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Gray);
                }
            }
        }
        public bool IsColorGold
        {
            get => _isColorGold;
            set
            {
                _isColorGold = value;
                OnPropertyChange(this, nameof(IsColorGold));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Gold);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Gold);
                }
            }
        }
        public bool IsColorBrown
        {
            get => _isColorBrown;
            set
            {
                _isColorBrown = value;
                OnPropertyChange(this, nameof(IsColorBrown));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Brown);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Brown);
                }
            }
        }
        public bool IsColorWhite
        {
            get => _isColorWhite;
            set
            {
                _isColorWhite = value;
                OnPropertyChange(this, nameof(IsColorWhite));
                if (value)
                {
                    SelectedColors.Add(ItemColor.White);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.White);
                }
            }
        }
        public bool IsColorOrange
        {
            get => _isColorOrange;
            set
            {
                _isColorOrange = value;
                OnPropertyChange(this, nameof(IsColorOrange));
                if (value)
                {
                    SelectedColors.Add(ItemColor.Orange);
                }
                else
                {
                    SelectedColors.Remove(ItemColor.Orange);
                }
            }
        }
        /// <summary>
        /// Each size flag keeps SelectedSizes in step in the same way: assigning true adds the size
        /// and assigning false removes one occurrence.
        /// </summary>
        public bool IsSizeS
        {
            get => _isSizeS;
            set
            {
                _isSizeS = value;
                OnPropertyChange(this, nameof(IsSizeS));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.S);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.S);
                }
            }
        }
        public bool IsSizeM
        {
            get => _isSizeM;
            set
            {
                _isSizeM = value;
                OnPropertyChange(this, nameof(IsSizeM));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.M);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.M);
                }
            }
        }
        public bool IsSizeL
        {
            get => _isSizeL;
            set
            {
                _isSizeL = value;
                OnPropertyChange(this, nameof(IsSizeL));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.L);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.L);
                }
            }
        }
        public bool IsSizeXL
        {
            get => _isSizeXL;
            set
            {
                _isSizeXL = value;
                OnPropertyChange(this, nameof(IsSizeXL));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.XL);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.XL);
                }
            }
        }
        public bool IsSizeXXL
        {
            get => _isSizeXXL;
            set
            {
                _isSizeXXL = value;
                OnPropertyChange(this, nameof(IsSizeXXL));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.XXL);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.XXL);
                }
            }
        }
        public bool IsSizeXXXL
        {
            get => _isSizeXXXL;
            set
            {
                _isSizeXXXL = value;
                OnPropertyChange(this, nameof(IsSizeXXXL));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.XXXL);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.XXXL);
                }
            }
        }
        /// <summary>
        /// Numeric sizes use the same add and remove pattern as the letter sizes.
        /// </summary>
        public bool IsSize38
        {
            get => _isSize38;
            set
            {
                _isSize38 = value;
                OnPropertyChange(this, nameof(IsSize38));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size38);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size38);
                }
            }
        }
        public bool IsSize40
        {
            get => _isSize40;
            set
            {
                _isSize40 = value;
                OnPropertyChange(this, nameof(IsSize40));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size40);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size40);
                }
            }
        }
        public bool IsSize42
        {
            get => _isSize42;
            set
            {
                _isSize42 = value;
                OnPropertyChange(this, nameof(IsSize42));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size42);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size42);
                }
            }
        }
        public bool IsSize44
        {
            get => _isSize44;
            set
            {
                _isSize44 = value;
                OnPropertyChange(this, nameof(IsSize44));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size44);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size44);
                }
            }
        }
        public bool IsSize46
        {
            get => _isSize46;
            set
            {
                _isSize46 = value;
                OnPropertyChange(this, nameof(IsSize46));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size46);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size46);
                }
            }
        }
        public bool IsSize48
        {
            get => _isSize48;
            set
            {
                _isSize48 = value;
                OnPropertyChange(this, nameof(IsSize48));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size48);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size48);
                }
            }
        }
        public bool IsSize50
        {
            get => _isSize50;
            set
            {
                _isSize50 = value;
                OnPropertyChange(this, nameof(IsSize50));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size50);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size50);
                }
            }
        }
        public bool IsSize52
        {
            get => _isSize52;
            set
            {
                _isSize52 = value;
                OnPropertyChange(this, nameof(IsSize52));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size52);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size52);
                }
            }
        }
        public bool IsSize54
        {
            get => _isSize54;
            set
            {
                _isSize54 = value;
                OnPropertyChange(this, nameof(IsSize54));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size54);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size54);
                }
            }
        }
        public bool IsSize56
        {
            get => _isSize56;
            set
            {
                _isSize56 = value;
                OnPropertyChange(this, nameof(IsSize56));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size56);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size56);
                }
            }
        }
        public bool IsSize58
        {
            get => _isSize58;
            set
            {
                _isSize58 = value;
                OnPropertyChange(this, nameof(IsSize58));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size58);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size58);
                }
            }
        }
        public bool IsSize60
        {
            get => _isSize60;
            set
            {
                _isSize60 = value;
                OnPropertyChange(this, nameof(IsSize60));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size60);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size60);
                }
            }
        }
        /// <summary>
        /// Half-step sizes follow the same pattern, and CleareItemFromListAsync resets all of them.
        /// </summary>
        public bool IsSize14
        {
            get => _isSize14;
            set
            {
                _isSize14 = value;
                OnPropertyChange(this, nameof(IsSize14));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size14);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size14);
                }
            }
        }
        public bool IsSize145
        {
            get => _isSize145;
            set
            {
                _isSize145 = value;
                OnPropertyChange(this, nameof(IsSize145));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size145);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size145);
                }
            }
        }
        public bool IsSize15
        {
            get => _isSize15;
            set
            {
                _isSize15 = value;
                OnPropertyChange(this, nameof(IsSize15));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size15);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size15);
                }
            }
        }
        public bool IsSize155
        {
            get => _isSize155;
            set
            {
                _isSize155 = value;
                OnPropertyChange(this, nameof(IsSize155));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size155);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size155);
                }
            }
        }
        public bool IsSize16
        {
            get => _isSize16;
            set
            {
                _isSize16 = value;
                OnPropertyChange(this, nameof(IsSize16));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size16);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size16);
                }
            }
        }
        public bool IsSize165
        {
            get => _isSize165;
            set
            {
                _isSize165 = value;
                OnPropertyChange(this, nameof(IsSize165));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size165);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size165);
                }
            }
        }
        public bool IsSize17
        {
            get => _isSize17;
            set
            {
                _isSize17 = value;
                OnPropertyChange(this, nameof(IsSize17));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size17);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size17);
                }
            }
        }
        public bool IsSize175
        {
            get => _isSize175;
            set
            {
                _isSize175 = value;
                OnPropertyChange(this, nameof(IsSize175));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size175);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size175);
                }
            }
        }
        public bool IsSize18
        {
            get => _isSize18;
            set
            {
                _isSize18 = value;
                OnPropertyChange(this, nameof(IsSize18));
                if (value)
                {
                    SelectedSizes.Add(ItemSize.Size18);
                }
                else
                {
                    SelectedSizes.Remove(ItemSize.Size18);
                }
            }
        }

        /// <summary>
        /// DEF | Obtenir le type du view
        /// </summary>
        private async void GetBoxFormType()
        {
            // Translates the configured view type into visibility flags and the price direction.
            // An unknown type leaves every flag at its default, which includes IsSmallItemView
            // false.
            switch (ItemViewType)
            {
                // Container view is the small view, where piece prices drive pack prices.
                case ItemViewType.Cointainer:
                    BigSizeItemView = false;
                    ThirdCategoryCountryVisibility = false;
                    SmallSizeItemViewCategryAndCountry = false;
                    IsSmallItemView = true;
                    break;
                // Box view is the big view, where pack prices drive piece prices.
                case ItemViewType.Box:
                    ThirdCategoryCountryVisibility = false;
                    SmallSizeItemViewCategryAndCountry = false;
                    UnSmallSizeItemViewCategryAndCountry = false;
                    BigSizeItemView = true;
                    IsSmallItemView = false;
                    break;
                // Same as the box view, but the purchase fields are also hidden.
                case ItemViewType.MainClaimsMenus:
                    ThirdCategoryCountryVisibility = false;
                    SmallSizeItemViewCategryAndCountry = false;
                    UnSmallSizeItemViewCategryAndCountry = false;
                    BigSizeItemView = true;
                    IsSmallItemView = false;
                    PurchasePropVisibility = false;
                    break;
                default:
                    break;
            }

            // Nothing here waits on real work, so the whole method completes synchronously inside
            // the constructor.
            await Task.CompletedTask;
        }

        /// <summary>
        /// DEF | فتح مربع حوار اختيار الصور
        /// </summary>
        /// <returns></returns>
        public async Task ShowDialogAsync()
        {
            // A null result, such as a cancelled dialog, keeps the current image.
            var image = _services.ShowImigeDiloge();
            if (image != null)
            {
                Image = image;
            }

            await Task.CompletedTask;
        }
        /// <summary>
        ///1 for sizeType 1
        ///2 for sizeType 2
        ///DEF | انشاء الباركود بشكل عشوائي
        /// </summary>
        /// <param name="sizeType"></param>
        /// <returns></returns>
        public async Task GenerateBarcodeCommandAsync(int sizeType)
        {
            // Tries random barcodes until the server reports one as unused. sizeType 1 fills the
            // first unit's barcode and any other value fills the second's. The loop gives up after
            // 999 attempts, and exceptions are only logged.
            try
            {
                int Count = 1;
                while (true)
                {
                    // Count starts at 1 and grows after each barcode already in use, so the limit
                    // is reached after 999 attempts. The targeted barcode is then cleared rather
                    // than left holding an old value.
                    if (Count >= 1000)
                    {
                        _services.DisplayMessage(Messages.PleaseTryAgainOrChangeNumberOfBarcode);
                        if (sizeType == 1) FarstBarcode = null;
                        else ScondBarcode = null;
                        return;
                    }

                    // A new ERPApp is opened and disposed for every attempt.
                    string barcode = _services.GenerateUniqueRandomNumbers();
                    using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                    {
                        var checkBarcode = await app.Item.IsBarcodeExistAsync(barcode);
                        // A failed existence check shows the server message and stops without
                        // changing either barcode.
                        if (!checkBarcode.IsValid)
                        {
                            _services.DisplayMessage(checkBarcode);
                            return;
                        }
                        else
                        {
                            // Model false means the barcode is not in use, so it is taken and the
                            // BarcodeGenerated event reports which unit received it.
                            if (!checkBarcode.Model)
                            {
                                if (sizeType == 1) FarstBarcode = barcode;
                                else ScondBarcode = barcode;
                                OnBarcodeGenerated(sizeType);
                                break;
                            }
                        }
                    }
                    Count++;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not shown, so on error the barcode fields keep
                // whatever they held before.
                _services.LogError("Item / GenerateBarcodeCommandAsync ", null, ex);
            }
        }
        /// <summary>
        ///DEF | تحميل القوائم عند فتح الواجهة بالاظافة
        /// </summary>
        /// <returns></returns>
        public async Task LoadAsync()
        {
            try
            {
                // Prepares the form for a new item. It loads the unit and category lists, sets the
                // default selections and proposes the next item number. The lists must be filled
                // before any unit or category is selected.
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var preloadResponse = await app.Item.PreloadAsync();
                    if (!preloadResponse.IsValid)
                    {
                        _services.DisplayMessage(preloadResponse);
                        return;
                    }
                    // Both unit lists get the same preload entries. Each is then given its default
                    // selection by a fixed key, through the setters so the lists are swapped when
                    // needed.
                    FirstMeaguerUnitRow.Replace(preloadResponse.Model.MeagureUnits);
                    FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5541c-96f4-488e-996c-08d89ef29810")).FirstOrDefault();

                    SecondMeaguerUnitRow.Replace(preloadResponse.Model.MeagureUnits);
                    SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc0841c-66f4-218e-956c-08d14ef29855")).FirstOrDefault();

                    // The category lists are added to rather than replaced, so each call appends
                    // the preload entries again.
                    FarstCategoryRow.Add(preloadResponse.Model.categoryIn.FirstCategory);
                    FirstCategorySelectedRow = FarstCategoryRow.Where(c => c.Key == new Guid("0dc0841c-96f4-488e-956c-08d86ef29810")).FirstOrDefault();

                    SecondCategoryRow.Add(preloadResponse.Model.categoryIn.ScondCategory);
                    SecondCategorySelectedRow = SecondCategoryRow.Where(c => c.Key == new Guid("0dc0841c-66f4-488e-956c-08d86ef29855")).FirstOrDefault();
                    // Loads the children of the preloaded second-level category into
                    // ThirdCategoryRow. The preload's own third category is added only when that
                    // lookup returns nothing.
                    await GetNexetChildCategoryAsync(preloadResponse.Model.categoryIn.ScondCategory.Key);
                    if (ThirdCategoryRow.Count == 0)
                        ThirdCategoryRow.Add(preloadResponse.Model.categoryIn.ThirdCategory);
                    ThirdCategorySelectedRow = ThirdCategoryRow.Where(c => c.Key == new Guid("0dc0841c-21f4-488e-956c-08d86ef29889")).FirstOrDefault();

                    // Proposes the next number after the highest one reported by the server.
                    // Example: LastItemNumber 57 gives 58.
                    int NewItemnumber =
                        preloadResponse.Model.LastItemNumber + 1;
                    ItemNumber = NewItemnumber;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / LoadAsync ", this.ItemGridRow, ex);
            }
        }
        /// <summary>
        ///DEF | تحميل القوائم عند فتح الواجهة للتعديل
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task EditLoadAsync(Guid id)
        {
            try
            {
                // An empty id means nothing to load, and the form is left untouched.
                if (id == Guid.Empty) return;

                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.FindAsync(id);

                    // An invalid response returns silently, with no message shown.
                    if (!response.IsValid) return;
                    else
                    {
                        ItemId = response.Model.Id;
                        IsSizing = response.Model.IsSizing;

                        this.BoxesBalaita = response.Model.BoxesBalaita;
                        this.Boxescontainer20 = response.Model.Boxescontainer20;
                        this.Boxescontainer40 = response.Model.Boxescontainer40;
                        this.Country = response.Model.Country;
                        this.Image = _services.ToImage(response.Model.Image);
                        this.MinimumQuantity = response.Model.MinimumQuantity;
                        this.Name = response.Model.Name;
                        this.SelectedSizelevel = response.Model.Sizelevel;
                        this.Tariff = response.Model.Tariff;
                        this.Weightbox = response.Model.Weightbox;
                        this.ItemNumber = response.Model.ItemNumber;
                        this.NumberAlarmDays = response.Model.NumberAlarmDays;
                        this.AlertInSales = response.Model.AlertInSales;
                        this.AlertInPurchase = response.Model.AlertInPurchase;

                        this.OrigenNumberRows.Add(response.Model.OrigenNumber);
                        this.OrigenNumberSelectedRow = OrigenNumberRows.FirstOrDefault();
                        this.LockerRows.Add(response.Model.Locker);
                        this.LockerRowsBig.Add(response.Model.Locker);
                        this.LockerSelectedRow = LockerRows.FirstOrDefault();
                        this.LockerSelectedRowBig = LockerRowsBig.FirstOrDefault();
                        // Each category choice below is set before its child list is loaded. The
                        // order matters: setting the top-level choice clears the third-level one,
                        // so the third level must be set last.
                        _isBusy = true;
                        // The top-level list is filled from the model's ThirdCategorys pair, and
                        // GetChildCategoryAsync then loads that entry's children into
                        // SecondCategoryRow.
                        FarstCategoryRow.Add(new KeyValuePair()
                        {
                            Key = response.Model.ThirdCategorys.Key,
                            Value = response.Model.ThirdCategorys.Value
                        });
                        FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.ThirdCategorys.Key).FirstOrDefault();
                        await GetChildCategoryAsync(response.Model.ThirdCategorys.Key);

                        SecondCategoryRow.Add(new KeyValuePair()
                        {
                            Key = response.Model.SecondCategorys.Key,
                            Value = response.Model.SecondCategorys.Value
                        });
                        SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.SecondCategorys.Key).FirstOrDefault();
                        await GetNexetChildCategoryAsync(response.Model.SecondCategorys.Key);

                        // The third-level list gets the model's FirstCategorys pair, which is then
                        // selected.
                        ThirdCategoryRow.Add(new KeyValuePair()
                        {
                            Key = response.Model.FirstCategorys.Key,
                            Value = response.Model.FirstCategorys.Value
                        });
                        ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.FirstCategorys.Key).FirstOrDefault();
                        _isBusy = false;
                        // From here until the flag is reset, the price setters keep the stored
                        // prices instead of deriving companions from them.
                        fromEditLoade = true;

                        // The separate measure-unit view model loads its own copy of this item's
                        // units.
                        if (ItemMeasureUnitsViewModel != null) { await ItemMeasureUnitsViewModel.LoadItemMeasureUnitsAsync(response.Model.Id); }

                        // One stored unit means a single-unit item. Setting QuantityOfBox to 1
                        // clears the pack fields, and the load flag stops that from zeroing the
                        // piece price that was just set.
                        if (response.Model.ItemMeasureUnits.Count == 1)
                        {
                            grouBoxVisble = false;
                            OnPropertyChange(this, nameof(grouBoxVisble));

                            var First = response.Model.ItemMeasureUnits[0];
                            FirstItemMeasureUnitId = First.Id;
                            FarstBarcode = First.Barcode;
                            FarstQuantity = First.Quantity;
                            Price = First.Price;
                            Price2 = First.SecondPrice;
                            Price3 = First.ThirdPrice;
                            QuantityOfBox = 1;
                            // Setting UnitPrice recomputes UnitCost. The load flag keeps
                            // ReapplyMarginOnCostChange from applying a default margin at this
                            // point.
                            UnitPrice = First.LastPurchasePrice;
                            FirstMeaguerUnitRow.Add(new KeyValuePair()
                            {
                                Key = First.MeasureUnitId,
                                Value = First.MeasureUnitName
                            });
                            // The stored unit is added to the list and then selected by name, so
                            // an entry with the same name that is already listed can be the one
                            // selected.
                            FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value == First.MeasureUnitName).FirstOrDefault();
                        }
                        else
                        {
                            grouBoxVisble = true;
                            OnPropertyChange(this, nameof(grouBoxVisble));

                            // The piece unit is the record with quantity 1 and the pack unit is
                            // the first record with a quantity above 1. Each lookup is assumed to
                            // find a record.
                            var first = response.Model.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
                            FirstItemMeasureUnitId = first.Id;
                            FarstBarcode = first.Barcode;
                            FarstQuantity = first.Quantity;
                            Price = first.Price;
                            Price2 = first.SecondPrice;
                            Price3 = first.ThirdPrice;

                            var second = response.Model.ItemMeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault();
                            SecondItemMeasureUnitId = second.Id;
                            ScondBarcode = second.Barcode;
                            // The ratio is set before QuantityOfBox, so QuantityOfBox sees a ratio
                            // that is already in place and switches to large_size.
                            ScondQuantity = second.Quantity;
                            QuantityOfBox = second.Quantity;
                            // A missing pack purchase price is rebuilt from the piece price.
                            // Example: a piece price of 2.5 and 12 per pack give 30.
                            UnitPrice = second.LastPurchasePrice > 0 ? second.LastPurchasePrice : first.LastPurchasePrice * second.Quantity;

                            // The stored pack prices are written after the ratio, so the derived
                            // values are replaced by what was saved.
                            ScondPrice = second.Price;
                            ScondPrice2 = second.SecondPrice;
                            ScondPrice3 = second.ThirdPrice;
                            FirstMeaguerUnitRow.Add(new KeyValuePair()
                            {
                                Key = first.MeasureUnitId,
                                Value = first.MeasureUnitName
                            });
                            // Units are matched by lower-cased name, so a case difference in names
                            // still selects the stored unit.
                            FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value.ToLower() == first.MeasureUnitName.ToLower()).FirstOrDefault();
                            SecondMeaguerUnitRow.Add(new KeyValuePair()
                            {
                                Key = second.MeasureUnitId,
                                Value = second.MeasureUnitName
                            });
                            SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(i => i.Value.ToLower() == second.MeasureUnitName.ToLower()).FirstOrDefault();
                        }

                        IsMovement = response.Model.IsMovement;
                        // Once the load flag is cleared, a default margin is applied only if the
                        // stored item has no sale price.
                        fromEditLoade = false;
                        ApplyDefaultMarginIfNoSalePrice();
                        // Last-update text and user are loaded on the same connection after all
                        // fields are set.
                        await LoadLastUpdateAsync(app, id);
                    }
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / EditLoadAsync ", this.ItemGridRow, ex);
            }
        }

        private async Task LoadLastUpdateAsync(IxdaLorApp.ERPApp app, Guid id)
        {
            // An invalid log response leaves the last-update fields as they were.
            var res = await app.UserLogs.GetLastEntityLogAsync(id);
            if (!res.IsValid) return;
            LastUpdateText = ToRelativeTime(res.Model.Date);
            LastUpdateUserName = res.Model.UserName;
        }

        private static string ToRelativeTime(DateTime date)
        {
            // Example: 45.5 minutes ago shows 45 minutes, 5 hours ago shows 5 hours, and 40 days
            // ago shows the date. A future date gives a negative difference and counts as just
            // now.
            var diff = DateTime.Now - date;
            if (diff.TotalMinutes < 1) return TranslationSource.Instance["RelativeTimeJustNow"];
            if (diff.TotalHours < 1) return string.Format(TranslationSource.Instance["RelativeTimeMinutesAgo"], (int)diff.TotalMinutes);
            if (diff.TotalDays < 1) return string.Format(TranslationSource.Instance["RelativeTimeHoursAgo"], (int)diff.TotalHours);
            if (diff.TotalDays < 30) return string.Format(TranslationSource.Instance["RelativeTimeDaysAgo"], (int)diff.TotalDays);
            return date.ToShortDateString();
        }

        private async Task SafeSaveAsync()
        {
            // Saving is routed through _services.SafeExcuteAsync rather than called directly.
            await _services.SafeExcuteAsync(SaveAsync);
        }

        /// <summary>
        /// A default ItemId means the form holds a new item; any other value edits that item.
        /// </summary>
        public async Task SaveAsync()
        {
            if (this.ItemId == default)
                await CreateAsync();
            else
                await EditAsync();
        }

        public async Task CreateAsync()
        {
            // A form that still holds a saved item must be cleared before creating another, so
            // duplicates are not created.
            if (this.ItemId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            var image = this.Image;

            List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel> itemMeasureUnitList = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel>();

            // A small-size item sends one measure unit; every other size level sends the piece
            // unit and the pack unit, in that order.
            if (this.SelectedSizelevel == SizeLevel.small_size)
            {
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                    {
                        Barcode = this.FarstBarcode,
                        Quantity = this.FarstQuantity,
                        Price = this.Price,
                        SecondPrice = this.Price2,
                        ThirdPrice = this.Price3,
                        MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                    }
                );
            }
            else
            {
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                    {
                        Barcode = this.FarstBarcode,
                        Quantity = this.FarstQuantity,
                        Price = this.Price,
                        SecondPrice = this.Price2,
                        ThirdPrice = this.Price3,
                        MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                    }
                );
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                    {
                        Barcode = this.ScondBarcode,
                        Quantity = this.ScondQuantity,
                        Price = this.ScondPrice,
                        SecondPrice = this.ScondPrice2,
                        ThirdPrice = this.ScondPrice3,
                        MeasureUnitId = this.SecondMeagurUnitSelectedRow?.Key ?? default,
                    }
                );
            }

            Guid LockerId;
            // Traced through the getter of UnSmallSizeItemViewCategryAndCountry: the small locker
            // list is used only when BigSizeItemView is false and
            // SmallSizeItemViewCategryAndCountry is true. Every other view, the container view
            // included, uses the big list.
            if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
            {
                LockerId = LockerSelectedRow?.Key ?? default;
            }
            else
            {
                LockerId = LockerSelectedRowBig?.Key ?? default;
            }

            // CategoryId is taken from the third-level selection only; missing selections are sent
            // as default ids.
            IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel model = new IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel()
            {
                BoxesBalaita = this.BoxesBalaita,
                Boxescontainer20 = this.Boxescontainer20,
                Boxescontainer40 = this.Boxescontainer40,
                CategoryId = this.ThirdCategorySelectedRow?.Key ?? default,
                Country = this.Country,
                Image = _services.BitmapImage2byte(image),
                MinimumQuantity = this.MinimumQuantity,
                Name = this.Name,
                Sizelevel = this.SelectedSizelevel,
                Tariff = this.Tariff,
                Weightbox = this.Weightbox,
                ItemMeasureUnits = itemMeasureUnitList,
                ItemNumber = this.ItemNumber,
                NumberAlarmDays = this.NumberAlarmDays,
                AlertInPurchase = this.AlertInPurchase,
                IsSizing = this.IsSizing,
                AlertInSales = this.AlertInSales,
                LockerId = LockerId,
                OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default,
            };

            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    // The server message is shown whether or not the create succeeded.
                    var response = await app.Item.CreateAsync(model);

                    _services.DisplayMessage(response);
                    if (!response.IsValid) return;

                    // The new item's grid row is added to the index list, so the index screen
                    // shows it without reloading.
                    _indexViewModel.ItemGridRow.Add(response.Model.Grid());

                    // LoadAsync below sets ItemNumber again from the server's last number.
                    ItemNumber += 1;

                    // The unit setters removed each selected unit from the other list. Adding them
                    // back keeps both lists complete before the form is cleared and reloaded.
                    if (FirstMeagurUnitSelectedRow != null) { SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow); }
                    if (SecondMeagurUnitSelectedRow != null) { FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow); }

                    // Clearing runs before LoadAsync so the defaults LoadAsync selects are not
                    // overwritten. The opener is notified only after the form is ready again.
                    await ClearAsync();
                    await LoadAsync();
                    if (IsOppenedFromPurchase)
                    {
                        OnSuccessCreateItem(response.Model.Id);
                    }
                    if (IsOppenedFromImportPurchase)
                    {
                        OnSuccessCreateItemInList(response.Model);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task EditAsync()
        {
            // Builds edit models in the same shape as CreateAsync, but each unit carries its
            // stored record id. After the server accepts the changes, the index row and this form
            // are refreshed from the response.
            var image = this.Image;
            List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel> itemMeasureUnitList = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel>();
            if (this.SelectedSizelevel == SizeLevel.small_size)
            {
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel()
                    {
                        Barcode = this.FarstBarcode,
                        Quantity = this.FarstQuantity,
                        Price = this.Price,
                        SecondPrice = this.Price2,
                        ThirdPrice = this.Price3,
                        MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                        Id = this.FirstItemMeasureUnitId
                    }
                );
            }
            else
            {
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel()
                    {
                        Barcode = this.FarstBarcode,
                        Quantity = this.FarstQuantity,
                        Price = this.Price,
                        SecondPrice = this.Price2,
                        ThirdPrice = this.Price3,
                        MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                        Id = this.FirstItemMeasureUnitId
                    }
                );
                itemMeasureUnitList.Add(
                    new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.EditModel()
                    {
                        Barcode = this.ScondBarcode,
                        Quantity = this.ScondQuantity,
                        Price = this.ScondPrice,
                        SecondPrice = this.ScondPrice2,
                        ThirdPrice = this.ScondPrice3,
                        MeasureUnitId = this.SecondMeagurUnitSelectedRow?.Key ?? default,
                        Id = this.SecondItemMeasureUnitId
                    }
                );
            }

            Guid LockerId;
            if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
            {
                LockerId = LockerSelectedRow?.Key ?? default;
            }
            else
            {
                LockerId = LockerSelectedRowBig?.Key ?? default;
            }

            IxdaLor.ERP.Core.Models.ItemComponent.Item.EditModel model = new IxdaLor.ERP.Core.Models.ItemComponent.Item.EditModel()
            {
                BoxesBalaita = this.BoxesBalaita,
                CategoryId = this.ThirdCategorySelectedRow?.Key ?? default,
                Boxescontainer20 = this.Boxescontainer20,
                Boxescontainer40 = this.Boxescontainer40,
                Country = this.Country,
                Image = _services.BitmapImage2byte(image),
                MinimumQuantity = this.MinimumQuantity,
                Name = this.Name,
                Sizelevel = this.SelectedSizelevel,
                Tariff = this.Tariff,
                Weightbox = this.Weightbox,
                ItemMeasureUnits = itemMeasureUnitList,
                ItemNumber = this.ItemNumber,
                IsMovement = this.IsMovement,
                NumberAlarmDays = this.NumberAlarmDays,
                AlertInPurchase = this.AlertInPurchase,
                IsSizing = this.IsSizing,
                AlertInSales = this.AlertInSales,
                LockerId = LockerId,
                OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default,
            };

            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.EditAsync(this.ItemId, model);

                    // Only a success message is shown; an invalid response returns without a
                    // message.
                    if (response.IsValid) _services.DisplayMessage(response);

                    if (!response.IsValid) return;
                    // Without an index view model, the form itself is not refreshed either; the
                    // whole refresh sits inside this check.
                    if (_indexViewModel != null)
                    {
                        _indexViewModel.ItemSelectedRow.BoxesBalaita = response.Model.BoxesBalaita;
                        _indexViewModel.ItemSelectedRow.Boxescontainer20 = response.Model.Boxescontainer20;
                        _indexViewModel.ItemSelectedRow.Boxescontainer40 = response.Model.Boxescontainer40;
                        _indexViewModel.ItemSelectedRow.CategoryName = response.Model.CategoryName;
                        _indexViewModel.ItemSelectedRow.Country = response.Model.Country;
                        _indexViewModel.ItemSelectedRow.Image = _services.ToImage(response.Model.Image);
                        _indexViewModel.ItemSelectedRow.ItemNumber = response.Model.ItemNumber;
                        _indexViewModel.ItemSelectedRow.MinimumQuantity = response.Model.MinimumQuantity;
                        _indexViewModel.ItemSelectedRow.Name = response.Model.Name;
                        _indexViewModel.ItemSelectedRow.Sizelevel = response.Model.Sizelevel;
                        _indexViewModel.ItemSelectedRow.Tariff = response.Model.Tariff;
                        _indexViewModel.ItemSelectedRow.Weightbox = response.Model.Weightbox;

                        ItemId = response.Model.Id;

                        BoxesBalaita = response.Model.BoxesBalaita;
                        Boxescontainer20 = response.Model.Boxescontainer20;
                        Boxescontainer40 = response.Model.Boxescontainer40;
                        Country = response.Model.Country;
                        Image = _services.ToImage(response.Model.Image);
                        MinimumQuantity = response.Model.MinimumQuantity;
                        Name = response.Model.Name;
                        SelectedSizelevel = response.Model.Sizelevel;
                        Tariff = response.Model.Tariff;
                        Weightbox = response.Model.Weightbox;
                        ItemNumber = response.Model.ItemNumber;

                        // Units are read back in the order the server returns them, and with two
                        // units the entry at index 0 is treated as the piece unit. The selection
                        // is matched by key here, unlike the name match used while loading.
                        if (response.Model.ItemMeasureUnits.Count == 1)
                        {
                            var First = response.Model.ItemMeasureUnits[0];
                            FirstItemMeasureUnitId = First.Id;
                            FarstBarcode = First.Barcode;
                            FarstQuantity = First.Quantity;
                            Price = First.Price;
                            Price2 = First.SecondPrice;
                            Price3 = First.ThirdPrice;
                            FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Key == First.MeasureUnitId).FirstOrDefault();
                        }
                        else
                        {
                            var first = response.Model.ItemMeasureUnits[0];
                            FirstItemMeasureUnitId = first.Id;
                            FarstBarcode = first.Barcode;
                            FarstQuantity = first.Quantity;
                            Price = first.Price;
                            Price2 = first.SecondPrice;
                            Price3 = first.ThirdPrice;
                            FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Key == first.MeasureUnitId).FirstOrDefault();

                            var second = response.Model.ItemMeasureUnits[1];
                            SecondItemMeasureUnitId = second.Id;
                            ScondBarcode = second.Barcode;
                            ScondQuantity = second.Quantity;
                            ScondPrice = second.Price;
                            ScondPrice2 = second.SecondPrice;
                            ScondPrice3 = second.ThirdPrice;
                            SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(i => i.Key == second.MeasureUnitId).FirstOrDefault();
                        }

                        // The category choices are restored top-down, each child list loaded
                        // before its selection. The third level is matched against the saved
                        // CategoryId.
                        _isBusy = true;
                        FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.ThirdCategorys.Key).FirstOrDefault();
                        await GetChildCategoryAsync(response.Model.ThirdCategorys.Key);
                        SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.SecondCategorys.Key).FirstOrDefault();
                        await GetNexetChildCategoryAsync(response.Model.SecondCategorys.Key);
                        ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.CategoryId).FirstOrDefault();

                        _isBusy = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the item fields, prices and unit selections to their defaults. UnitPrice, the
        /// category, locker and origin selections, and ProductRows are left as they are.
        /// </summary>
        public async Task ClearAsync()
        {
            Name = null;
            Country = null;
            Weightbox = 0;
            Boxescontainer20 = 0;
            Boxescontainer40 = 0;
            Image = null;
            Tariff = null;
            MinimumQuantity = IxdaLor.ERP.Wpf.IxdaLorApp.ERPSettingProperty.MinimumItemQuantity;
            BoxesBalaita = 0;
            _image = null;
            FarstBarcode = null;
            ScondBarcode = null;
            // Clearing the ratio and pack price first means the piece prices reset afterwards do
            // not derive new pack prices.
            ScondQuantity = 0;
            ScondPrice = 0;
            Price = 0;
            Price2 = 0;
            Price3 = 0;
            AlertInSales = false;
            AlertInPurchase = false;
            // The size level is reset before QuantityOfBox, so setting QuantityOfBox to 1 runs its
            // single-unit branch against a small-size form.
            SelectedSizelevel = SizeLevel.small_size;
            NumberAlarmDays = IxdaLorApp.ERPSettingProperty.NumberOfAlertDays;
            QuantityOfBox = 1;
            // Both unit selections are cleared last, after the size level change has already put
            // any hidden unit back into the lists.
            FirstMeagurUnitSelectedRow = null;
            SecondMeagurUnitSelectedRow = null;
            IsSizing = false;
            LastUpdateText = null;
            LastUpdateUserName = null;
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Fills SecondCategoryRow with the children of the given category. On an exception it logs
        /// the error and clears the form.
        /// </summary>
        private async Task GetChildCategoryAsync(Guid? id)
        {
            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.GetChildCategoryAsync(id);
                    if (!response.IsValid)
                        return;
                    SecondCategoryRow.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / GetChildCategoryAsync ", this.ItemGridRow, ex);
                await ClearAsync();
            }
        }

        /// <summary>
        /// Uses the same server lookup as GetChildCategoryAsync but fills ThirdCategoryRow, and on
        /// an exception it only logs.
        /// </summary>
        private async Task GetNexetChildCategoryAsync(Guid? id)
        {
            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.GetChildCategoryAsync(id);
                    if (!response.IsValid)
                        return;
                    ThirdCategoryRow.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / GetNexetChildCategoryAsync ", this.ItemGridRow, ex);
            }
        }

        /// <summary>
        /// Looks up a category's ancestors by its name and selects each level. It relies on the
        /// lists already containing those entries, and nothing is selected when FirstCategory is
        /// null.
        /// </summary>
        private async Task GetParntCategoryAsync(string thirdName)
        {
            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.GetParntCategoryAsync(thirdName);

                    if (!response.IsValid)
                        return;

                    if (response.Model.FirstCategory == null) return;

                    FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.FirstCategory.Key).FirstOrDefault();
                    SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.ScondCategory.Key).FirstOrDefault();
                    ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.ThirdCategory.Key).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / GetNexetChildCategoryAsync ", this.ItemGridRow, ex);
            }
        }

        /// <summary>
        /// Prefills a new-item form from a purchase invoice row. LoadAsync runs first so the lists
        /// and defaults exist, and ItemId is then reset so saving creates a new item.
        /// </summary>
        public async Task LoadAsync(IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.ItemGridRow itemGridRow)
        {
            int resulte = 2;
            try
            {
                await LoadAsync();

                ItemId = default;

                BoxesBalaita = itemGridRow.BoxesBalaita;
                Boxescontainer20 = itemGridRow.Boxescontainer20;
                Boxescontainer40 = itemGridRow.Boxescontainer40;
                Country = itemGridRow.Country;
                MinimumQuantity = itemGridRow.MinimumQuantity;
                Name = itemGridRow.Name;
                SelectedSizelevel = itemGridRow.Sizelevel;
                Tariff = itemGridRow.Tariff;
                Weightbox = itemGridRow.Weightbox;
                NumberAlarmDays = 100;
                AlertInPurchase = itemGridRow.AlertInPurchase;
                AlertInSales = itemGridRow.AlertInSales;

                _isBusy = true;
                // The parent lookup selects the top-level category, which clears the third-level
                // choice. That choice is then set again by name after the locker list is refreshed
                // with the current search text.
                await GetParntCategoryAsync(itemGridRow.CategoryName);
                await FilterLockerAsync();
                ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Value == itemGridRow.CategoryName).FirstOrDefault();
                _isBusy = false;

                // resulte is the pack threshold. A second quantity of 0 or 1 means a single unit.
                // A null quantity fails the comparison and takes the two-unit branch, where it
                // becomes 0.
                if (itemGridRow.SecondQuantity < resulte && itemGridRow.SecondQuantity != null)
                {
                    grouBoxVisble = false;
                    FarstBarcode = itemGridRow.FirstBarcode;
                    FarstQuantity = 1;
                    Price = 0;
                    Price2 = 0;
                    Price3 = 0;
                    // Example: a SecondQuantity of 1 gives QuantityOfBox 1, which clears the pack
                    // fields and keeps the small size level.
                    QuantityOfBox = (int)(itemGridRow.SecondQuantity != null ? itemGridRow.SecondQuantity : 1);
                }
                else
                {
                    grouBoxVisble = true;
                    FarstBarcode = itemGridRow.FirstBarcode;
                    FarstQuantity = 1;
                    Price = 0;
                    Price2 = 0;
                    Price3 = 0;
                    // Example: a SecondQuantity of 12 gives QuantityOfBox 12. That sets the ratio
                    // to 12 and switches to large_size before the units are matched by name.
                    QuantityOfBox = (int)(itemGridRow.SecondQuantity != null ? itemGridRow.SecondQuantity : 0);
                    // Unit names are compared lower-cased, and a null name from the invoice is
                    // replaced before the comparison so no exception is thrown.
                    FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value.ToLower() == (itemGridRow.FirstMeasureUnit == null ? "" : itemGridRow.FirstMeasureUnit.ToLower())).FirstOrDefault();

                    ScondBarcode = itemGridRow.SecondBarcode;
                    ScondQuantity = (int)(itemGridRow.SecondQuantity != null ? itemGridRow.SecondQuantity : 0);
                    ScondPrice = 0;
                    ScondPrice2 = 0;
                    ScondPrice3 = 0;
                    SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(i => i.Value.ToLower() == (itemGridRow.SecondMeasureUnit == null ? "" : itemGridRow.SecondMeasureUnit.ToLower())).FirstOrDefault();
                }
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                _services.LogError("Item / LoadAsync ", itemGridRow, ex);
            }
        }

        /// <summary>
        /// Filter locker
        /// </summary>
        /// <returns></returns>
        private async Task FilterLockerAsync()
        {
            // Replaces LockerRows with the server's matches for the current search text; an
            // invalid response shows its message and leaves the list unchanged.
            try
            {
                using (IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.FilterLockerAsync(LockerSeacrchValue);

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    LockerRows.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / FilterLockerAsync ", null, ex);
            }
        }
        /// <summary>
        /// Filter locker for Big item
        /// </summary>
        /// <returns></returns>
        private async Task FilterBigLockerAsync()
        {
            // Same as FilterLockerAsync, but searches with the big-view text and fills
            // LockerRowsBig.
            try
            {
                using (IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.FilterLockerAsync(BigLockerSeacrchValue);

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    LockerRowsBig.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / FilterBigLockerAsync ", null, ex);
            }
        }
        /// <summary>
        /// FilterOrigenNumberAsync
        /// </summary>
        /// <returns></returns>
        private async Task FilterOrigenNumberAsync()
        {
            // Same pattern for origin numbers, filling OrigenNumberRows.
            try
            {
                using (IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.FilterOrigenNumberAsync(OrigenNumberSeacrchValue);

                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }
                    OrigenNumberRows.Replace(response.Model);
                }
            }
            catch (Exception ex)
            {
                _services.LogError("Item / FilterOrigenNumberAsync ", null, ex);
            }
        }

        /// <summary>
        /// SelectOrigenNumber
        /// </summary>
        /// <returns></returns>
        public void SelectOrigenNumber(KeyValuePair e)
        {
            // Selects the list's first entry, which is the added pair only when the list was empty
            // beforehand.
            OrigenNumberRows.Add(e);
            OrigenNumberSelectedRow = OrigenNumberRows.FirstOrDefault();
        }

        /// <summary>
        /// Locker creation is routed through _services.SafeExcuteAsync.
        /// </summary>
        private async Task SafeCreateLockerAsync() => await _services.SafeExcuteAsync(CreateLockerAsync);

        /// <summary>
        /// Asks for a locker name in a modal dialog, creates the locker, and adds it to both locker
        /// lists with it selected in each, so the small and big views agree.
        /// </summary>
        private async Task CreateLockerAsync()
        {
            var dialog = new Wpf.View.Item.QuickCreateNameDialog(
                TranslationSource.Instance["CreateLockerDialogTitle"],
                TranslationSource.Instance["LockerNameLabel"]);
            // A cancelled or closed dialog returns null or false, and nothing is created.
            if (!(dialog.ShowDialog() ?? false)) return;

            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
            {
                var response = await app.Locker.CreateAsync(new IxdaLor.ERP.Core.Models.Lockers.InputModel { Name = dialog.EnteredName });
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                var display = new KeyValuePair { Key = response.Model.Id, Value = response.Model.Name };
                LockerRows.Add(display);
                LockerRowsBig.Add(display);
                LockerSelectedRow = display;
                LockerSelectedRowBig = display;
            }
        }

        private async Task SafeCreateThirdCategoryAsync() => await _services.SafeExcuteAsync(CreateThirdCategoryAsync);

        /// <summary>
        /// Creates a third-level category under the selected second-level one and selects it.
        /// Without a second-level selection there is no parent, so a message is shown instead.
        /// </summary>
        private async Task CreateThirdCategoryAsync()
        {
            if (SecondCategorySelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }
            var dialog = new Wpf.View.Item.QuickCreateNameDialog(
                TranslationSource.Instance["CreateThirdCategoryDialogTitle"],
                TranslationSource.Instance["ThirdCategoryNameLabel"]);
            if (!(dialog.ShowDialog() ?? false)) return;

            using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
            {
                // The parent is the current second-level selection and the level is fixed to
                // third.
                var response = await app.Category.CreateAsync(new Core.Models.ItemComponent.Categories.InputModel
                {
                    Name = dialog.EnteredName,
                    ParentId = SecondCategorySelectedRow.Key,
                    CategoryLevel = Core.Models.Enum.CategoryLevel.Thirdlevel
                });
                _services.DisplayMessage(response);
                if (!response.IsValid) return;

                var display = new KeyValuePair { Key = response.Model.Id, Value = response.Model.Name };
                ThirdCategoryRow.Add(display);
                ThirdCategorySelectedRow = display;
            }
        }

        /// <summary>
        /// Builds one variant row per checked color and size pair from the current form fields.
        /// Example: two colors and three sizes give six rows. The row name joins the item name, the
        /// color display name and the size display name.
        /// </summary>
        public async Task AddItemToClothesAsync()
        {
            await Task.CompletedTask;

            if (string.IsNullOrWhiteSpace(Name))
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterItemNameBeforeContinuingMessage"]);
                return;
            }

            if (!SelectedColors.Any())
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAtLeastOneColorMessage"]);
                return;
            }

            if (!SelectedSizes.Any())
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAtLeastOneSizeMessage"]);
                return;
            }

            // Validation inside the loop stops the whole run at the first failure. Rows already
            // added in this run stay in ProductRows, and the checkboxes are then not cleared.
            foreach (var color in SelectedColors)
            {
                foreach (var size in SelectedSizes)
                {
                    if (this.ItemId != default)
                    {
                        _services.DisplayMessage(Messages.ClearForm);
                        return;
                    }

                    var image = this.Image;

                    List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel> itemMeasureUnitList = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel>();

                    // A pair already in ProductRows counts as a duplicate, and the run stops
                    // there.
                    if (ProductRows.FirstOrDefault(c => c.ItemColor == color && c.ItemSize == size) != null)
                    {
                        _services.DisplayMessage(Messages.ItemIsExist);
                        return;
                    }

                    if (this.SelectedSizelevel == SizeLevel.small_size)
                    {
                        itemMeasureUnitList.Add(
                            new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                            {
                                Barcode = this.FarstBarcode,
                                Quantity = this.FarstQuantity,
                                Price = this.Price,
                                SecondPrice = this.Price2,
                                ThirdPrice = this.Price3,
                                MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                            }
                        );
                    }
                    else
                    {
                        itemMeasureUnitList.Add(
                            new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                            {
                                Barcode = this.FarstBarcode,
                                Quantity = this.FarstQuantity,
                                Price = this.Price,
                                SecondPrice = this.Price2,
                                ThirdPrice = this.Price3,
                                MeasureUnitId = this.FirstMeagurUnitSelectedRow?.Key ?? default,
                            }
                        );
                        itemMeasureUnitList.Add(
                            new IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.InputModel()
                            {
                                Barcode = this.ScondBarcode,
                                Quantity = this.ScondQuantity,
                                Price = this.ScondPrice,
                                SecondPrice = this.ScondPrice2,
                                ThirdPrice = this.ScondPrice3,
                                MeasureUnitId = this.SecondMeagurUnitSelectedRow?.Key ?? default,
                            }
                        );
                    }

                    Guid LockerId;
                    if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
                    {
                        LockerId = LockerSelectedRow?.Key ?? default;
                    }
                    else
                    {
                        LockerId = LockerSelectedRowBig?.Key ?? default;
                    }

                    // Every variant copies the same barcodes, prices and units from the form.
                    // UnitPrice serves both as the unit price and as the piece purchase price.
                    ClotheProductGridRow roductGrid = new ClotheProductGridRow()
                    {
                        BoxesBalaita = this.BoxesBalaita,
                        Boxescontainer20 = this.Boxescontainer20,
                        Boxescontainer40 = this.Boxescontainer40,
                        CategoryId = this.ThirdCategorySelectedRow?.Key ?? default,
                        Country = this.Country,
                        Image = _services.BitmapImage2byte(image),
                        MinimumQuantity = this.MinimumQuantity,
                        Name = $"{this.Name} {color.DisplayName()} {size.DisplayName()}",
                        Sizelevel = this.SelectedSizelevel,
                        Tariff = this.Tariff,
                        Weightbox = this.Weightbox,
                        ItemMeasureUnits = itemMeasureUnitList,
                        ItemNumber = this.ItemNumber,
                        NumberAlarmDays = this.NumberAlarmDays,
                        AlertInPurchase = this.AlertInPurchase,
                        IsSizing = this.IsSizing,
                        AlertInSales = this.AlertInSales,
                        LockerId = LockerId,
                        OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default,
                        ItemColor = color,
                        ItemSize = size,
                        ProductName = this.Name,
                        UnitPrice = UnitPrice,
                        BuyQuantity = BuyQuantity,
                        CategoryName = this.ThirdCategorySelectedRow?.Value,
                        PurchasePiecePrice = UnitPrice,
                        SalePiecePrice = Price,
                        SecondSalePiecePrice = Price2,
                        ThirdSalePiecePrice = Price3,
                    };

                    ProductRows.Add(roductGrid);
                }
            }

            // Only after every pair has been added are the color and size checkboxes unchecked,
            // which empties both selection collections.
            await CleareItemFromListAsync();
        }

        /// <summary>
        /// Saves the variant list as a product, and only for a new item; a loaded item makes this
        /// do nothing.
        /// </summary>
        public async Task SaveProductAsync()
        {
            if (this.ItemId == default)
                await CreateProductAsync();
        }

        /// <summary>
        /// With no selected row, a message is shown and the list is left unchanged.
        /// </summary>
        private async Task RemoveItemFromListAsync()
        {
            if (ProductSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            ProductRows.Remove(ProductSelectedRow);
        }

        private async Task RemoveAllItemFromListAsync()
        {
            ProductRows.Clear();
        }

        /// <summary>
        /// Each flag is set through its setter, so SelectedColors and SelectedSizes lose their
        /// entries along with the checkboxes.
        /// </summary>
        private async Task CleareItemFromListAsync()
        {
            await Task.CompletedTask;

            IsColorBlack = false;
            IsColorBlue = false;
            IsColorGreen = false;
            IsColorRed = false;
            IsColorBrown = false;
            IsColorGold = false;
            IsColorGray = false;
            IsColorWhite = false;
            IsColorOrange = false;

            IsSizeL = false;
            IsSizeM = false;
            IsSizeS = false;
            IsSizeXL = false;
            IsSizeXXL = false;
            IsSizeXXXL = false;

            IsSize38 = false;
            IsSize40 = false;
            IsSize42 = false;
            IsSize44 = false;
            IsSize46 = false;
            IsSize48 = false;
            IsSize50 = false;
            IsSize52 = false;
            IsSize54 = false;
            IsSize56 = false;
            IsSize58 = false;
            IsSize60 = false;

            IsSize14 = false;
            IsSize145 = false;
            IsSize15 = false;
            IsSize155 = false;
            IsSize16 = false;
            IsSize165 = false;
            IsSize17 = false;
            IsSize175 = false;
            IsSize18 = false;

        }

        /// <summary>
        /// Product saving is routed through _services.SafeExcuteAsync.
        /// </summary>
        private async Task SafeSaveProductAsync()
        {
            await _services.SafeExcuteAsync(SaveProductAsync);
        }

        /// <summary>
        /// Saves the accumulated variant rows as one product with shared name, barcode and prices.
        /// It needs a new form, a first barcode and at least one row, and after success it updates
        /// the index grid and resets the form.
        /// </summary>
        public async Task CreateProductAsync()
        {
            if (this.ItemId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            // The product barcode is the first unit's barcode, so it must be filled before saving.
            if (string.IsNullOrWhiteSpace(this.FarstBarcode))
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterBarcodeBeforeContinuingMessage"]);
                return;
            }

            if (ProductRows.Count == 0)
            {
                _services.DisplayMessage(Messages.CannotSaveTheListIsEmpty);
                return;
            }

            // The product carries the piece price tiers, and ProductRows.ToProductRows() supplies
            // its item rows.
            IxdaLor.ERP.Core.Models.ItemComponent.Products.InputModel model = new IxdaLor.ERP.Core.Models.ItemComponent.Products.InputModel()
            {
                Name = Name,
                Barcode = FarstBarcode,
                Price = Price,
                SecondPrice = Price2,
                ThirdPrice = Price3,
                ItemsRows = ProductRows.ToProductRows(),
            };

            try
            {
                using (IxdaLor.ERP.Wpf.IxdaLorApp.ERPApp app = await _services.InitializeAsync())
                {
                    var response = await app.Item.CreateAsync(model);

                    _services.DisplayMessage(response);
                    if (!response.IsValid) return;
                    {
                        // Each item the server created for the product gets its own row in the
                        // index grid.
                        foreach (var item in response.Model.Items.ToGrid())
                        {
                            _indexViewModel.ItemGridRow.Add(item);
                        }

                        ItemNumber += 1;

                        // As in CreateAsync, the selected units go back into the opposite lists
                        // before clearing, so both lists stay complete.
                        if (FirstMeagurUnitSelectedRow != null) { SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow); }
                        if (SecondMeagurUnitSelectedRow != null) { FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow); }

                        await ClearAsync();
                        await LoadAsync();
                        if (IsOppenedFromPurchase)
                        {
                            OnSuccessCreateProduct(response.Model.Id);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Overload taking the barcode command's parameter; it ignores the parameter and checks the
        /// same item-creation permission.
        /// </summary>
        private bool CanCreate(int sizeType) { return _currentUser.HasPermission(EnumPermission.CanCreate_Items); }

        /// <summary>
        /// Enables the quick locker creation command only for users allowed to create lockers.
        /// </summary>
        private bool CanCreateLocker() { return _currentUser.HasPermission(EnumPermission.CanCreate_Locker); }

        /// <summary>
        /// Enables the quick third-level category command only for users allowed to create
        /// categories.
        /// </summary>
        private bool CanCreateThirdCategory() { return _currentUser.HasPermission(EnumPermission.CanCreate_Category); }

        private bool CanCreate() { return _currentUser.HasPermission(EnumPermission.CanCreate_Items); }

        private bool CanEdit() { return _currentUser.HasPermission(EnumPermission.CanEdit_Items); }

        private bool CanDelete() { return _currentUser.HasPermission(EnumPermission.CanDelete_Items); }

        private bool CanView() { return _currentUser.HasPermission(EnumPermission.CanViewDetails_Items); }
    }
}
