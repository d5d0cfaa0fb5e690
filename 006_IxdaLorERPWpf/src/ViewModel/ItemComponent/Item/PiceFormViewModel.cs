/*
 * Backs the WPF form that creates and edits a stock item with one or two measure units (a piece
 * and an optional box), three sale-price tiers, a purchase cost, barcodes, a three-level category,
 * a locker and an origin number, and also builds colour-by-size clothing product lists. The
 * property setters form a chain: purchase price feeds unit cost, cost feeds an optional margin
 * that writes sale prices, and piece and box prices derive from each other with quarter rounding.
 * The flags fromEditLoade and _isApplyingMargin hold that chain back while stored values are
 * loaded or a margin is written. LoadAsync or EditLoadAsync fill the pickers first; SaveAsync then
 * creates or edits through the application services.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item;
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
    /// Derives from NotifyPropertyChanged. Nearly every setter calls OnPropertyChange so bindings
    /// refresh, and many setters also write other properties, so the order of assignments inside a
    /// method changes the result.
    /// </summary>
    public class PiceFormViewModel : NotifyPropertyChanged
    {
        #region Propirtis

        /// <summary>
        /// Service wrapper built from the hosting window in both constructors. Every server call
        /// opens a fresh app context through InitializeAsync and disposes it with a using
        /// declaration.
        /// </summary>
        private ERPServices _services;
        /// <summary>
        /// Index list view model passed to the create-mode constructor. CreateAsync and EditAsync
        /// push their results into it only when it is not null, and it stays null with the Guid
        /// constructor.
        /// </summary>
        private IndexViewModel _indexViewModel;
        /// <summary>
        /// Set to true around the category reloads in EditLoadAsync, EditAsync and the purchase-row
        /// LoadAsync, and set back to false afterwards.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// The commands are built in the constructors with CanCreate, or the locker and category
        /// permission checks, as their can-execute predicates. The Guid constructor leaves the
        /// three list-removal commands unset.
        /// </summary>
        public RelayCommand CleareItemFromListCommand { get; }

        public RelayCommand RemoveAllItemFromListCommand { get; }

        public RelayCommand RemoveItemFromListCommand { get; }

        public RelayCommand SaveProductCommand { get; }

        public RelayCommand SaveCommand { get; }

        public RelayCommand AddItemToListCommand { get; }

        public RelayCommand ShowDialogCommand { get; }

        /// <summary>
        /// Its argument picks the barcode slot: 1 fills FarstBarcode, and any other value fills
        /// ScondBarcode.
        /// </summary>
        public RelayCommand<int> GenerateBarcodeCommand { get; }

        public RelayCommand CreateLockerCommand { get; }
        public RelayCommand CreateThirdCategoryCommand { get; }

        /// <summary>
        /// Relative age of the item's latest user-log entry. LoadLastUpdateAsync fills it, and
        /// ClearAsync resets it to null together with LastUpdateUserName.
        /// </summary>
        private string _lastUpdateText;
        public string LastUpdateText
        {
            get => _lastUpdateText;
            set
            {
                _lastUpdateText = value;
                OnPropertyChange(nameof(LastUpdateText));
            }
        }

        private string _lastUpdateUserName;
        public string LastUpdateUserName
        {
            get => _lastUpdateUserName;
            set
            {
                _lastUpdateUserName = value;
                OnPropertyChange(nameof(LastUpdateUserName));
            }
        }

        /// <summary>
        /// Record ids of the loaded piece and box measure units. EditAsync puts them in the Id
        /// field of each unit edit model, and both stay Guid.Empty on a new item.
        /// </summary>
        public Guid FirstItemMeasureUnitId { get; set; }

        public Guid SecondItemMeasureUnitId { get; set; }

        private decimal _unitPrice;
        public decimal UnitPrice
        {
            get => _unitPrice;
            set
            {
                // The value is stored as an absolute value rounded to four decimals and then
                // spread over the box to give the per-piece cost: 12 with QuantityOfBox 6 gives
                // UnitCost 2. QuantityOfBox must be non-zero here, or the division throws.
                _unitPrice = decimal.Round(Math.Abs(value), 4);
                UnitCost = UnitPrice / QuantityOfBox;
                OnPropertyChange(nameof(UnitPrice));
            }
        }

        private decimal _unitCost;
        public decimal UnitCost
        {
            get => _unitCost;
            set
            {
                // Negative input is turned positive and rounded to four decimals. Setting the cost
                // cascades: ReapplyMarginOnCostChange may rewrite Price and ScondPrice, and
                // ProfitPercentage is announced again because its getter reads the cost.
                _unitCost = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(UnitCost));
                ReapplyMarginOnCostChange();
                OnPropertyChange(nameof(ProfitPercentage));
            }
        }

        private decimal _profitPercentage;
        /// <summary>
        /// True only inside ApplyMarginToSalePrice. The Price and ScondPrice setters and
        /// NotifyProfitPercentage check it, so the prices the margin writes do not start their own
        /// cross-updates or clear the margin flag.
        /// </summary>
        private bool _isApplyingMargin;
        /// <summary>
        /// True once the user or the default-margin rule sets ProfitPercentage; the stored
        /// percentage is then shown as entered and reapplied on cost changes. A price set any other
        /// way turns it back to false, and the percentage is then derived from the prices.
        /// </summary>
        private bool _marginIsSource;

        public decimal ProfitPercentage
        {
            get
            {
                // While the margin is the source, the stored percentage is returned as entered,
                // even when the cost is zero.
                if (_marginIsSource)
                {
                    return _profitPercentage;
                }

                // Under unit-base pricing the margin compares the box sale price with the box
                // purchase price. UsesUnitBasePricing already requires UnitPrice above zero, so
                // this cannot divide by zero. Example: ScondPrice 15 and UnitPrice 12 give (3 /
                // 12) × 100 = 25.000.
                if (UsesUnitBasePricing)
                {
                    return decimal.Round(((ScondPrice - UnitPrice) / UnitPrice) * 100, 3);
                }

                // A zero cost has no margin to show, so 0 is returned rather than dividing by
                // zero.
                if (UnitCost <= 0)
                {
                    return 0;
                }

                // Piece margin: Price 2.5 over UnitCost 2 gives (0.5 / 2) × 100 = 25.000, rounded
                // to three decimals.
                return decimal.Round(((Price - UnitCost) / UnitCost) * 100, 3);
            }
            set
            {
                // Assigning stores the percentage and marks it as the source before applying it,
                // so later cost changes reapply it. ApplyMarginToSalePrice then writes the sale
                // prices, and the change notification goes out after that.
                _profitPercentage = value;
                _marginIsSource = true;
                ApplyMarginToSalePrice();
                OnPropertyChange(nameof(ProfitPercentage));
            }
        }

        /// <summary>
        /// Grid column of the piece sale price box: column 1 when prices convert from the unit,
        /// otherwise 2. UnitSalePriceColumn takes the other column, so the two fields swap places.
        /// </summary>
        public int PieceSalePriceColumn => Activity.PricesFromUnit
            ? 1
            : 2;

        public int UnitSalePriceColumn => Activity.PricesFromUnit
            ? 2
            : 1;

        /// <summary>
        /// Tab order follows the column: column 1 gives tab index 7 and column 2 gives 6, so the
        /// field placed in column 2 is reached first.
        /// </summary>
        public int PieceSalePriceTabIndex => 8 - PieceSalePriceColumn;

        public int UnitSalePriceTabIndex => 8 - UnitSalePriceColumn;

        /// <summary>
        /// When the convert-prices-from-unit setting is on and the packaging holds
        /// more than one piece, the unit is the sale base: the conversion direction
        /// flips so the unit sale price drives the piece price.
        /// </summary>
        private bool UsesUnitBasePricing => Activity.PricesFromUnit && ScondQuantity > 1 && UnitPrice > 0;

        /// <summary>
        /// Turns _profitPercentage into sale prices from whichever cost side drives pricing. When
        /// neither branch applies (no unit-base pricing and a cost of zero), the prices are left
        /// unchanged.
        /// </summary>
        private void ApplyMarginToSalePrice()
        {
            // Re-entry guard: a call that arrives while the prices are being written returns at
            // once.
            if (_isApplyingMargin)
            {
                return;
            }

            // A margin of 25 gives a multiplier of 1.25. A margin below -100 gives a negative
            // multiplier, and Math.Max below clamps the result to a price of zero.
            var multiplier = 1 + _profitPercentage / 100;
            _isApplyingMargin = true;

            try
            {
                // Unit-base example: UnitPrice 12, ScondQuantity 6 and a margin of 25 give
                // ScondPrice 15.000 and Price 15 / 6 = 2.500 with the default rounding mode.
                if (UsesUnitBasePricing)
                {
                    ScondPrice = RoundSalePrice(Math.Max(0, UnitPrice * multiplier));
                    Price = RoundSalePrice(ScondPrice / ScondQuantity);
                }
                else if (UnitCost > 0)
                {
                    // Piece-base example: UnitCost 2 and a margin of 25 give Price 2.500, and with
                    // ScondQuantity 6 the box price becomes 15.000. The box price is written only
                    // when a box of more than one piece exists.
                    Price = RoundSalePrice(Math.Max(0, UnitCost * multiplier));
                    if (ScondQuantity > 1)
                    {
                        ScondPrice = RoundSalePrice(Price * ScondQuantity);
                    }
                }
            }
            finally
            {
                // Reset in finally, so an exception inside a setter cannot leave the guard on. A
                // stuck guard would block every later margin and price cross-update.
                _isApplyingMargin = false;
            }
        }

        /// <summary>
        /// Runs on every UnitCost change. A non-zero margin set as the source is reapplied so the
        /// sale prices follow the new cost; otherwise, outside edit loading, the default margin may
        /// fill empty prices.
        /// </summary>
        private void ReapplyMarginOnCostChange()
        {
            if (_marginIsSource && _profitPercentage != 0)
            {
                ApplyMarginToSalePrice();
                return;
            }

            // During EditLoadAsync the stored prices are still being copied in, so no default
            // margin is applied yet. EditLoadAsync calls ApplyDefaultMarginIfNoSalePrice itself
            // once loading ends.
            if (fromEditLoade)
            {
                return;
            }

            ApplyDefaultMarginIfNoSalePrice();
        }

        /// <summary>
        /// Fills sale prices from the configured default margin only when auto pricing is on with a
        /// positive percent, no piece or box sale price exists yet, and there is a cost to apply
        /// the margin to.
        /// </summary>
        private void ApplyDefaultMarginIfNoSalePrice()
        {
            if (_isApplyingMargin || _marginIsSource)
            {
                return;
            }

            if (!ERPSettingProperty.AutoSalePricingEnabled
                || ERPSettingProperty.AutoSalePricingMarginPercent <= 0)
            {
                return;
            }

            // An existing sale price always wins: a saved or typed price is not overwritten by the
            // default margin.
            if (Price > 0 || ScondPrice > 0)
            {
                return;
            }

            // Without unit-base pricing the margin is applied to UnitCost, so a zero cost leaves
            // nothing to price.
            if (!UsesUnitBasePricing && UnitCost <= 0)
            {
                return;
            }

            // Goes through the property setter, which marks the margin as the source and writes
            // the prices.
            ProfitPercentage = ERPSettingProperty.AutoSalePricingMarginPercent;
        }

        /// <summary>
        /// Rounds a computed sale price according to the AutoSalePricingRounding setting. Mode 1
        /// rounds to the nearest half: 2.3 doubles to 4.6, rounds to 5 and halves to 2.5, while 2.2
        /// gives 2.0. Mode 2 rounds to a whole number with midpoints away from zero, so 2.5 gives
        /// 3. Mode 3 rounds up, so 2.01 gives 3. Any other value rounds to three decimals with
        /// decimal.Round's default to-even midpoint rule. Multiplying by 1.000m gives the results
        /// three decimal places of scale.
        /// </summary>
        private static decimal RoundSalePrice(decimal value)
        {
            return ERPSettingProperty.AutoSalePricingRounding switch
            {
                1 => decimal.Round(value * 2, 0, MidpointRounding.AwayFromZero) / 2 * 1.000m,
                2 => decimal.Round(value, 0, MidpointRounding.AwayFromZero) * 1.000m,
                3 => decimal.Ceiling(value) * 1.000m,
                _ => decimal.Round(value, 3),
            };
        }

        /// <summary>
        /// Flags a manually typed sale price as the margin source so it survives
        /// later cost changes instead of being recomputed from the margin.
        /// </summary>
        private void NotifyProfitPercentage()
        {
            // While a margin is being applied, the price change comes from the margin itself, so
            // the margin must stay the source.
            if (_isApplyingMargin)
            {
                return;
            }

            // A price set by any other path (typed, loaded, or derived from the box price) makes
            // the prices the source, and the getter then derives the percentage from them.
            _marginIsSource = false;
            OnPropertyChange(nameof(ProfitPercentage));
        }

        /// <summary>
        /// Copied into each clothing product row as its buy quantity.
        /// </summary>
        private int _buyQuantity = 1;
        public int BuyQuantity
        {
            get => _buyQuantity;
            set
            {
                _buyQuantity = value;
                OnPropertyChange(nameof(BuyQuantity));
            }
        }

        /// <summary>
        /// Starts at the moment the view model is created.
        /// </summary>
        private DateTime _dtudExpiryDate = DateTime.Now;
        public DateTime dtudExpiryDate
        {
            get => _dtudExpiryDate;
            set
            {
                _dtudExpiryDate = value;
                OnPropertyChange(nameof(dtudExpiryDate));
            }
        }

        private int _quantity = 1;
        /// <summary>
        /// Piece unit quantity, 1 by default. It is sent as the first measure unit's Quantity and
        /// set to 1 when the form is prefilled from a purchase row.
        /// </summary>
        public int FarstQuantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChange(nameof(FarstQuantity));
            }
        }

        /// <summary>
        /// Barcode of the piece unit, typed by hand or filled by GenerateBarcodeCommandAsync with
        /// size type 1. CreateProductAsync will not run without it.
        /// </summary>
        private string _barcode;
        public string FarstBarcode
        {
            get => _barcode;
            set
            {
                _barcode = value;
                OnPropertyChange(nameof(FarstBarcode));
            }
        }

        private string _sizeType;
        public string SizeType
        {
            get => _sizeType;
            set
            {
                _sizeType = value;
                OnPropertyChange(nameof(SizeType));
            }
        }

        /// <summary>
        /// Pieces per box, starting at 1. Its setter switches the form between the one-unit and the
        /// two-unit layout.
        /// </summary>
        private int _quantityOfBox = 1;
        public int QuantityOfBox
        {
            get => _quantityOfBox;
            set
            {
                _quantityOfBox = value;
                OnPropertyChange(nameof(QuantityOfBox));
                // More than one piece makes this a box item. ScondQuantity is synced (running its
                // price derivations), the size level becomes Big (showing the box group), and the
                // per-piece cost is recomputed, for example UnitPrice 12 / 6 = 2.
                if (QuantityOfBox > 1)
                {
                    ScondQuantity = QuantityOfBox;
                    SelectedSizelevel = SizeLevel.Big;
                    UnitCost = UnitPrice / QuantityOfBox;
                    if (ItemViewType == ItemViewType.Clothes && ERPSettingProperty.IsStrip)
                    {
                        // For clothes under the IsStrip setting, fixed unit entries are chosen by
                        // key. The backing fields are written directly, skipping the selected-row
                        // setters and their list swapping, and the change is announced by hand.
                        _firstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc3631c-21f4-486e-923c-08d59ef29859")).FirstOrDefault();
                        OnPropertyChange(nameof(FirstMeagurUnitSelectedRow));
                        Task.Delay(100);
                        _secondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5641c-22f4-488e-912c-09d89ef29489")).FirstOrDefault();
                        OnPropertyChange(nameof(SecondMeagurUnitSelectedRow));
                    }
                }
                else
                {
                    // One piece or fewer drops the box side: its price goes to 0, its quantity to
                    // 1, and the size level returns to Small.
                    ScondPrice = 0;
                    ScondQuantity = 1;
                    // A box size of zero is skipped here, since dividing by it would throw. The
                    // value 0 reaches this branch when a purchase row with no second quantity is
                    // prefilled.
                    if (QuantityOfBox > 0)
                    {
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    SelectedSizelevel = SizeLevel.Small;
                    // Default unit entries are chosen by fixed key. Only the clothes-with-IsStrip
                    // case writes the first unit's backing field directly; the other cases go
                    // through the second unit's setter.
                    if (ItemViewType == ItemViewType.Clothes)
                    {
                        if (ERPSettingProperty.IsStrip)
                        {
                            _firstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5541c-96f4-488e-996c-08d89ef29810")).FirstOrDefault();
                            OnPropertyChange(nameof(FirstMeagurUnitSelectedRow));
                        }
                        else
                        {
                            SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc0841c-66f4-218e-956c-08d14ef29855")).FirstOrDefault();
                        }
                    }
                    else
                    {
                        SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc0841c-66f4-218e-956c-08d14ef29855")).FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Id of the loaded item. Guid.Empty makes SaveAsync create, any other value makes it edit,
        /// and the create paths refuse to run while it is set.
        /// </summary>
        public Guid ItemId { get; set; }

        private bool _alertInSales;
        public bool AlertInSales
        {
            get => _alertInSales;
            set
            {
                _alertInSales = value;
                OnPropertyChange(nameof(AlertInSales));
            }
        }

        private bool _isSizing;

        public bool IsSizing
        {
            get { return _isSizing; }
            set 
            { 
                _isSizing = value;
                OnPropertyChange(nameof(IsSizing));
            }
        }

        private bool _alertInPurchase;
        public bool AlertInPurchase
        {
            get => _alertInPurchase;
            set
            {
                _alertInPurchase = value;
                OnPropertyChange(nameof(AlertInPurchase));
            }
        }

        /// <summary>
        /// Selected unit for the piece side. In the two-unit layout its setter keeps the two unit
        /// pickers from offering the same unit by moving entries between FirstMeaguerUnitRow and
        /// SecondMeaguerUnitRow.
        /// </summary>
        private KeyValuePair _firstMeagurUnitSelectedRow;
        public KeyValuePair FirstMeagurUnitSelectedRow
        {
            get => _firstMeagurUnitSelectedRow;
            set
            {
                _firstMeagurUnitSelectedRow = value;
                OnPropertyChange(nameof(FirstMeagurUnitSelectedRow));
                // Entries are swapped only in the two-unit layout; in the Small layout both
                // pickers keep their full lists.
                if (FirstMeagurUnitSelectedRow != null && SelectedSizelevel != SizeLevel.Small)
                {
                    // Finds the entry the piece list has but the box list lacks, compared by the
                    // element type's equality; that is the unit an earlier selection took out of
                    // the box list, and it is returned to it. Example: piece list {Piece, Box,
                    // Carton}, box list {Box, Carton}; choosing Box adds Piece back and removes
                    // Box, leaving {Carton, Piece}.
                    KeyValuePair SecondSize = FirstMeaguerUnitRow.Except(SecondMeaguerUnitRow).FirstOrDefault();
                    if (SecondSize != null)
                    {
                        SecondMeaguerUnitRow.Add(SecondSize);
                    }

                    if (FirstMeagurUnitSelectedRow != null)
                    {
                        SecondMeaguerUnitRow.Remove(FirstMeagurUnitSelectedRow);
                    }
                    else
                    {
                        SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow);
                    }
                }
            }
        }

        private KeyValuePair _secondMeagurUnitSelectedRow;
        public KeyValuePair SecondMeagurUnitSelectedRow
        {
            get => _secondMeagurUnitSelectedRow;
            set
            {
                _secondMeagurUnitSelectedRow = value;
                OnPropertyChange(nameof(SecondMeagurUnitSelectedRow));
                // Mirror of the piece-side setter: the unit the box list holds but the piece list
                // lacks is returned to the piece list, and the newly chosen box unit is taken out
                // of it.
                if (SecondMeagurUnitSelectedRow != null && SelectedSizelevel != SizeLevel.Small)
                {
                    KeyValuePair FirstSize = SecondMeaguerUnitRow.Except(FirstMeaguerUnitRow).FirstOrDefault();
                    if (FirstSize != null)
                    {
                        FirstMeaguerUnitRow.Add(FirstSize);
                    }

                    if (SecondMeagurUnitSelectedRow != null)
                    {
                        FirstMeaguerUnitRow.Remove(SecondMeagurUnitSelectedRow);
                    }
                    else
                    {
                        FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow);
                    }
                }
            }
        }

        /// <summary>
        /// Unit choices for the piece picker, filled by LoadAsync from the preload result. The box
        /// picker's list starts from the same units.
        /// </summary>
        private ObservableCollection<KeyValuePair> _farstMeaguerUnitRow = new();
        public ObservableCollection<KeyValuePair> FirstMeaguerUnitRow
        {
            get => _farstMeaguerUnitRow;
            set
            {
                _farstMeaguerUnitRow = value;
                OnPropertyChange(nameof(FirstMeaguerUnitRow));
            }
        }

        private ObservableCollection<KeyValuePair> _scondMeaguerUnitRow = new();
        public ObservableCollection<KeyValuePair> SecondMeaguerUnitRow
        {
            get => _scondMeaguerUnitRow;
            set
            {
                _scondMeaguerUnitRow = value;
                OnPropertyChange(nameof(SecondMeaguerUnitRow));
            }
        }

        private bool _grouBoxVisble;

        public bool grouBoxVisble
        {
            // The box group's visibility is read from SelectedSizelevel alone. Assigning the
            // property raises the change notification, so bindings read that derived value again.
            get
            {
                if (SelectedSizelevel == SizeLevel.Big)
                {
                    return true;
                }
                return false;
            }
            set
            {   
                _grouBoxVisble = value;
                OnPropertyChange(nameof(grouBoxVisble));
            }
        }
        
        
        private ItemGridRow _itemSelectedRow;
        public ItemGridRow ItemSelectedRow
        {
            get => _itemSelectedRow;
            set
            {
                _itemSelectedRow = value;
                OnPropertyChange(nameof(ItemSelectedRow));
            }
        }

        /// <summary>
        /// Passed to LogError as context by the load and category methods.
        /// </summary>
        private ObservableCollection<ItemGridRow> _itemGridRow = new ObservableCollection<ItemGridRow>();
        public ObservableCollection<ItemGridRow> ItemGridRow
        {
            get => _itemGridRow;
            set
            {
                _itemGridRow = value;
                OnPropertyChange(nameof(ItemGridRow));
            }
        }

        private decimal _price;
        public decimal Price
        {
            get => _price;
            set
            {
                // Piece sale price, stored as an absolute value rounded to four decimals.
                // NotifyProfitPercentage then makes the prices the margin source, unless a margin
                // is being applied.
                _price = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(Price));
                NotifyProfitPercentage();
                // In the piece-driven view the box price follows the piece price. It does not when
                // unit-base pricing is on (the box drives the piece), during edit loading (the
                // stored box price must survive), or while a margin writes both prices itself.
                if (IsSmallItemView && !UsesUnitBasePricing && !fromEditLoade && !_isApplyingMargin)
                {
                    if (Price > 0 && ScondQuantity > 1)
                    {
                        // The box price is the piece price times the box size, rounded up to the
                        // next quarter: 2.1 × 6 = 12.6, times 4 is 50.4, ceiling 51, divided by 4
                        // gives 12.75.
                        ScondPrice = decimal.Ceiling(Price * ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade)
                    {
                        // With no piece price, or no box, the box price is cleared.
                        ScondPrice = 0;
                    }
                }
            }
        }

        private decimal _price2;
        public decimal Price2
        {
            get => _price2;
            set
            {
                // Second price tier. It uses the same piece-to-box quarter rounding as Price,
                // without margin handling, and only outside edit loading.
                _price2 = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(Price2));

                if (IsSmallItemView && !fromEditLoade)
                {
                    if (Price2 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice2 = decimal.Ceiling(Price2 * ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade)
                    {
                        ScondPrice2 = 0;
                    }
                }
            }
        }
        private decimal _price3;
        public decimal Price3
        {
            get => _price3;
            set
            {
                // Third price tier, following the same rule as Price2 and feeding ScondPrice3.
                _price3 = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(Price3));

                if (IsSmallItemView && !fromEditLoade)
                {
                    if (Price3 > 0 && ScondQuantity > 1)
                    {
                        ScondPrice3 = decimal.Ceiling(Price3 * ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade)
                    {
                        ScondPrice3 = 0;
                    }
                }
            }
        }

        private int _quantityTwo;
        /// <summary>
        /// Pieces in the box unit. In the piece-driven view the three box prices are rebuilt from
        /// the piece prices and UnitCost is reset from UnitPrice; in the other view the piece
        /// prices are rebuilt from the box prices.
        /// </summary>
        public int ScondQuantity
        {
            get => _quantityTwo;
            set
            {
                _quantityTwo = value;
                OnPropertyChange(nameof(ScondQuantity));

                // GetBoxFormType sets IsSmallItemView to true in both constructors, so this branch
                // is the one taken unless it is changed later.
                if (IsSmallItemView)
                {
                    if (Price > 0 && ScondQuantity > 1)
                    {
                        // Example: Price 2.5 with a box of 6 gives 15, times 4 is 60, ceiling 60,
                        // divided by 4 gives 15.00.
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
                    else if (!fromEditLoade)
                    {
                        ScondPrice = 0;
                        ScondPrice2 = 0;
                        ScondPrice3 = 0;
                    }
                    // Final cost: UnitPrice divided by the box size, or UnitPrice itself for a box
                    // of one or less, which also keeps a zero box size out of the divisor.
                    UnitCost = QuantityOfBox > 1 ? UnitPrice / QuantityOfBox : UnitPrice;
                }
                else if (!IsSmallItemView)
                {
                    // Box-driven view: piece price = box price / quantity, rounded up to a
                    // quarter. Example: 14 / 6 = 2.333…, times 4 is 9.33, ceiling 10, divided by 4
                    // gives 2.50.
                    if (ScondPrice > 0 && ScondQuantity > 0)
                    {
                        Price = decimal.Ceiling(ScondPrice / ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    if (ScondPrice2 > 0 && ScondQuantity > 0)
                    {
                        Price2 = decimal.Ceiling(ScondPrice2 / ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    if (ScondPrice3 > 0 && ScondQuantity > 0)
                    {
                        Price3 = decimal.Ceiling(ScondPrice3 / ScondQuantity * 4) / 4;
                        UnitCost = UnitPrice / QuantityOfBox;
                    }
                    // Outside edit loading, the piece prices are then cleared and the cost is
                    // reset from UnitPrice.
                    if (!fromEditLoade)
                    {
                        Price = 0;
                        Price2 = 0;
                        Price3 = 0;
                        UnitCost = QuantityOfBox > 1 ? UnitPrice / QuantityOfBox : UnitPrice;
                    }
                }
            }
        }

        private decimal _scondPrice;
        public decimal ScondPrice
        {
            get => _scondPrice;
            set
            {
                // Box sale price, stored as an absolute value rounded to four decimals.
                _scondPrice = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(ScondPrice));

                // The box drives the piece price only in the box-driven view or under unit-base
                // pricing. This is the exact opposite of the Price setter's condition, so the two
                // setters never feed each other in a loop.
                if (!IsSmallItemView || UsesUnitBasePricing)
                {
                    if (!fromEditLoade && !_isApplyingMargin)
                    {
                        if (ScondPrice > 0 && ScondQuantity > 0)
                        {
                            // Example: 15 / 6 = 2.5, times 4 is 10, giving 2.50; 14 / 6 also
                            // rounds up to 2.50.
                            Price = decimal.Ceiling(ScondPrice / ScondQuantity * 4) / 4;
                        }
                        else if (!fromEditLoade)
                        {
                            // A zero box price or a zero quantity clears the piece price instead
                            // of dividing.
                            Price = 0;
                        }
                    }
                }

            }
        }

        private decimal _scondPrice2;
        public decimal ScondPrice2
        {
            get => _scondPrice2;
            set
            {
                // Second-tier box price. In the box-driven view, and outside edit loading, it sets
                // Price2 with the same quarter rounding.
                _scondPrice2 = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(ScondPrice2));

                if (!IsSmallItemView && !fromEditLoade)
                {
                    if (ScondPrice2 > 0 && ScondQuantity > 0)
                    {
                        Price2 = decimal.Ceiling(ScondPrice2 / ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade)
                    {
                        Price2 = 0;
                    }
                }
            }
        }
        private decimal _scondPrice3;
        public decimal ScondPrice3
        {
            get => _scondPrice3;
            set
            {
                // Third-tier box price, following the same rule as ScondPrice2 and setting Price3.
                _scondPrice3 = decimal.Round(Math.Abs(value), 4);
                OnPropertyChange(nameof(ScondPrice3));

                if (!IsSmallItemView && !fromEditLoade)
                {
                    if (ScondPrice3 > 0 && ScondQuantity > 0)
                    {
                        Price3 = decimal.Ceiling(ScondPrice3 / ScondQuantity * 4) / 4;
                    }
                    else if (!fromEditLoade)
                    {
                        Price3 = 0;
                    }
                }
            }
        }

        private string _sizeTypeTwo;
        public string SizeTypeTwo
        {
            get => _sizeTypeTwo;
            set
            {
                _sizeTypeTwo = value;
                OnPropertyChange(nameof(SizeTypeTwo));
            }
        }

        /// <summary>
        /// Barcode of the box unit, filled by GenerateBarcodeCommandAsync for any size type other
        /// than 1.
        /// </summary>
        private string _barcodeTwo;
        public string ScondBarcode
        {
            get => _barcodeTwo;
            set
            {
                _barcodeTwo = value;
                OnPropertyChange(nameof(ScondBarcode));
            }
        }

        /// <summary>
        /// Starts from the NumberOfAlertDays setting. ClearAsync restores it, and the purchase-row
        /// prefill sets it to 100.
        /// </summary>
        private int _numberAlarmDays = ERPSettingProperty.NumberOfAlertDays;
        public int NumberAlarmDays
        {
            get => _numberAlarmDays;
            set
            {
                _numberAlarmDays = value;
                OnPropertyChange(nameof(NumberAlarmDays));
            }
        }

        /// <summary>
        /// Defaults to true. Only EditAsync sends it; the create model does not carry it.
        /// </summary>
        private bool _isMovement = true;
        public bool IsMovement
        {
            get => _isMovement;
            set
            {
                _isMovement = value;
                OnPropertyChange(nameof(IsMovement));
            }
        }

        /// <summary>
        /// Shared signed-in user whose permissions back every command's can-execute check.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Child view model for the item's measure units. EditLoadAsync loads it with the item's
        /// id.
        /// </summary>
        private ItemMeasureUnitsViewModel _itemMeasureUnitsViewModel;
        public ItemMeasureUnitsViewModel ItemMeasureUnitsViewModel
        {
            get => _itemMeasureUnitsViewModel;
            set
            {
                _itemMeasureUnitsViewModel = value;
                OnPropertyChange(nameof(ItemMeasureUnitsViewModel));
            }
        }

        /// <summary>
        /// Create-mode constructor: it keeps the index view model so saves can update its grid, and
        /// it wires every command.
        /// </summary>
        public PiceFormViewModel(IWindow form, IndexViewModel IndexView)
        {
            _indexViewModel = IndexView;
            _services = new(form);
            ItemMeasureUnitsViewModel = new(form);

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
            // Sets IsSmallItemView to true, which chooses the piece-driven rules in the price
            // setters.
            GetBoxFormType();
        }

        /// <summary>
        /// Edit-mode constructor: it stores the item id behind IsEditItem and wires only the save,
        /// dialog, barcode and quick-create commands. _indexViewModel stays null.
        /// </summary>
        public PiceFormViewModel(IWindow form, Guid id)
        {
            Id = id;
            _services = new(form);
            ItemMeasureUnitsViewModel = new(form);

            SaveProductCommand = new RelayCommand(SafeSaveProductAsync, CanCreate);
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            AddItemToListCommand = new RelayCommand(AddItemToClothesAsync, CanCreate);
            ShowDialogCommand = new RelayCommand(ShowDialogAsync, CanCreate);
            GenerateBarcodeCommand = new RelayCommand<int>(GenerateBarcodeCommandAsync, CanCreate);
            CreateLockerCommand = new RelayCommand(SafeCreateLockerAsync, CanCreateLocker);
            CreateThirdCategoryCommand = new RelayCommand(SafeCreateThirdCategoryAsync, CanCreateThirdCategory);
            GetBoxFormType();
        }

        /// <summary>
        /// Defaults to the MinimumItemQuantity setting, and ClearAsync restores it.
        /// </summary>
        private int _minimumQuantity = ERPSettingProperty.MinimumItemQuantity;
        public int MinimumQuantity
        {
            get => _minimumQuantity;
            set
            {
                _minimumQuantity = value;
                OnPropertyChange(nameof(MinimumQuantity));
            }
        }

        /// <summary>
        /// Small means one measure unit and Big means a piece plus a box. The save paths send one
        /// or two units depending on this value.
        /// </summary>
        private SizeLevel _selectedSizelevel = SizeLevel.Small;
        public SizeLevel SelectedSizelevel
        {
            get => _selectedSizelevel;
            set
            {
                _selectedSizelevel = value;
                if (SelectedSizelevel == SizeLevel.Big)
                {
                    // Going Big: the piece unit is taken out of the box list so the same unit
                    // cannot be picked on both sides.
                    if (FirstMeagurUnitSelectedRow != null)
                    {
                        SecondMeaguerUnitRow.Remove(SecondMeaguerUnitRow.Where(s=>s.Key == FirstMeagurUnitSelectedRow.Key).FirstOrDefault());
                    }
                    grouBoxVisble = true;
                }
                else
                {
                    // Going Small: the entry missing from the piece list is returned to it.
                    // SingleOrDefault throws if more than one such entry exists.
                    KeyValuePair SecondSize = SecondMeaguerUnitRow.Except(FirstMeaguerUnitRow).SingleOrDefault();
                    if (SecondSize != null)
                    {
                        FirstMeaguerUnitRow.Add(SecondSize);
                    }
                    // Clearing the box unit also runs its setter, which does no swapping because
                    // the level is already Small.
                    SecondMeagurUnitSelectedRow = null;
                    grouBoxVisble = false;
                }
                // Both notifications go out after the field and the lists are settled, because
                // grouBoxVisble is derived from the level.
                OnPropertyChange(nameof(SelectedSizelevel));
                OnPropertyChange(nameof(grouBoxVisble));
            }
        }

        /// <summary>
        /// Three category levels: the first list is filled from preload or edit data, the second by
        /// GetChildCategoryAsync and the third by GetNexetChildCategoryAsync.
        /// </summary>
        private ObservableCollection<KeyValuePair> _farstCategoryRow = new();
        public ObservableCollection<KeyValuePair> FarstCategoryRow
        {
            get => _farstCategoryRow;
            set
            {
                _farstCategoryRow = value;
                OnPropertyChange(nameof(FarstCategoryRow));
            }
        }

        private ObservableCollection<KeyValuePair> _secondCategoryRow = new();
        public ObservableCollection<KeyValuePair> SecondCategoryRow
        {
            get => _secondCategoryRow;
            set
            {
                _secondCategoryRow = value;
                OnPropertyChange(nameof(SecondCategoryRow));
                OnPropertyChange(nameof(grouBoxVisble));
            }
        }

        private ObservableCollection<KeyValuePair> _thirdCategoryRow = new();
        public ObservableCollection<KeyValuePair> ThirdCategoryRow
        {
            get => _thirdCategoryRow;
            set
            {
                _thirdCategoryRow = value;
                OnPropertyChange(nameof(ThirdCategoryRow));
            }
        }

        private KeyValuePair _farstCategorySelectedRow;
        public KeyValuePair FirstCategorySelectedRow
        {
            get => _farstCategorySelectedRow;
            set
            {
                // A new first-level choice clears the third-level selection, which belonged to the
                // old branch.
                _farstCategorySelectedRow = value;
                OnPropertyChange(nameof(FirstCategorySelectedRow));
                ThirdCategorySelectedRow = null;
            }
        }

        private KeyValuePair _secondCategorySelectedRow;
        public KeyValuePair SecondCategorySelectedRow
        {
            get => _secondCategorySelectedRow;
            set
            {
                _secondCategorySelectedRow = value;
                OnPropertyChange(nameof(SecondCategorySelectedRow));
            }
        }

        /// <summary>
        /// The third-level key is the CategoryId sent on save and copied into product rows.
        /// </summary>
        private KeyValuePair _thirdCategorySelectedRow;
        public KeyValuePair ThirdCategorySelectedRow
        {
            get => _thirdCategorySelectedRow;
            set
            {
                _thirdCategorySelectedRow = value;
                OnPropertyChange(nameof(ThirdCategorySelectedRow));
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check when nobody
        /// has subscribed.
        /// </summary>
        public event Action<OutputModel> SuccessCreateItemInList = delegate { };
        public event Action<Guid> SuccessCreateItem = delegate { };
        public event Action<int> BarcodeGenerated = delegate { };
        public event Action<Guid> SuccessCreateProduct = delegate { };

        /// <summary>
        /// Raised after CreateAsync succeeds when the form was opened from a purchase.
        /// </summary>
        protected virtual void OnSuccessCreateItem(Guid itemId)
        {
            SuccessCreateItem(itemId);
        }
        protected virtual void OnBarcodeGenerated(int sizeType)
        {
            BarcodeGenerated(sizeType);
        }
        protected virtual void OnSuccessCreateProduct(Guid productId)
        {
            SuccessCreateProduct(productId);
        }
        /// <summary>
        /// Raised with the full created model when the form was opened from an import purchase.
        /// </summary>
        protected virtual void OnSuccessCreateItemInList(OutputModel outputModel)
        {
            SuccessCreateItemInList(outputModel);
        }

        /// <summary>
        /// Each Show flag combines a user setting with an Activity capability, and both must allow
        /// the field for it to show.
        /// </summary>
        private bool showBarcodeInItem = ERPSettingProperty.ShowBarcodeInItem && Activity.Allows(Capability.Barcode);
        public bool ShowBarcodeInItem
        {
            get => showBarcodeInItem;
            set
            {
                showBarcodeInItem = value;
                OnPropertyChange(nameof(ShowBarcodeInItem));
            }
        }

        private bool showQuantityOfBoxInItem = ERPSettingProperty.ShowQuantityOfBoxInItem && Activity.Allows(Capability.ShoesTrimmingGrammaticSorting);
        public bool ShowQuantityOfBoxInItem
        {
            get => showQuantityOfBoxInItem;
            set
            {
                showQuantityOfBoxInItem = value;
                OnPropertyChange(nameof(ShowQuantityOfBoxInItem));
            }
        }

        private bool showExpiryDateInItem = ERPSettingProperty.ShowExpiryDateInItem && Activity.Allows(Capability.ExpiryDateTracking);
        public bool ShowExpiryDateInItem
        {
            get => showExpiryDateInItem;
            set
            {
                showExpiryDateInItem = value;
                OnPropertyChange(nameof(ShowExpiryDateInItem));
            }
        }

        private bool showSecondItemPrice = ERPSettingProperty.ShowSecondItemPrice && Activity.Allows(Capability.TaxModule);
        public bool ShowSecondItemPrice
        {
            get => showSecondItemPrice;
            set
            {
                showSecondItemPrice = value;
                OnPropertyChange(nameof(ShowSecondItemPrice));
            }
        }

        /// <summary>
        /// Search text for the small-layout locker picker. A changed, non-blank text starts a
        /// server filter unless it equals the selected row's text, which is what the picker writes
        /// back after a selection.
        /// </summary>
        private string _LockerSeacrchValue;
        public string LockerSeacrchValue
        {
            get => _LockerSeacrchValue;
            set
            {
                if (LockerSeacrchValue != value)
                {
                    _LockerSeacrchValue = value;
                    OnPropertyChange(nameof(LockerSeacrchValue));
                    if (!string.IsNullOrWhiteSpace(LockerSeacrchValue))
                    {
                        if (LockerSelectedRow?.Value != value)
                        {
                            // The filter task starts without being awaited, so the setter returns
                            // at once and LockerRows is replaced when the server answers.
                            // FilterLockerAsync catches and logs its own errors.
                            FilterLockerAsync().GetAwaiter();
                        }
                    }
                }
            }
        }


        private string _BigLockerSeacrchValue;
        /// <summary>
        /// Works like LockerSeacrchValue for the box-layout picker, filling LockerRowsBig.
        /// </summary>
        public string BigLockerSeacrchValue
        {
            get => _BigLockerSeacrchValue;
            set
            {
                if (BigLockerSeacrchValue != value)
                {
                    _BigLockerSeacrchValue = value;
                    OnPropertyChange(nameof(BigLockerSeacrchValue));
                    if (!string.IsNullOrWhiteSpace(BigLockerSeacrchValue))
                    {
                        if (LockerSelectedRowBig?.Value != value)
                        {
                            FilterBigLockerAsync().GetAwaiter();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Row chosen in the clothing product grid; RemoveItemFromListAsync removes it.
        /// </summary>
        private ClotheProductGridRow _productSelectedRow;
        public ClotheProductGridRow ProductSelectedRow
        {
            get => _productSelectedRow;
            set
            {
                _productSelectedRow = value;
                OnPropertyChange(nameof(ProductSelectedRow));
            }
        }


        /// <summary>
        /// Locker used on save only when the small-layout flags are active; otherwise
        /// LockerSelectedRowBig is used.
        /// </summary>
        private KeyValuePair _lockerSelectedRow;
        public KeyValuePair LockerSelectedRow
        {
            get => _lockerSelectedRow;
            set
            {
                _lockerSelectedRow = value;
                OnPropertyChange(nameof(LockerSelectedRow));
            }
        }


        private KeyValuePair _lockerSelectedRowBig;
        public KeyValuePair LockerSelectedRowBig
        {
            get => _lockerSelectedRowBig;
            set
            {
                _lockerSelectedRowBig = value;
                OnPropertyChange(nameof(LockerSelectedRowBig));
            }
        }


        private string _OrigenNumberSeacrchValue;
        /// <summary>
        /// Search text for origin numbers, with the same change, blank and selected-text checks as
        /// the locker search.
        /// </summary>
        public string OrigenNumberSeacrchValue
        {
            get => _OrigenNumberSeacrchValue;
            set
            {
                if (OrigenNumberSeacrchValue != value)
                {
                    _OrigenNumberSeacrchValue = value;
                    OnPropertyChange(nameof(OrigenNumberSeacrchValue));
                    if (!string.IsNullOrWhiteSpace(OrigenNumberSeacrchValue))
                    {
                        if (OrigenNumberSelectedRow?.Value != value)
                        {
                            FilterOrigenNumberAsync().GetAwaiter();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Its key is sent as OrigenNumberId on every save and copied into product rows.
        /// </summary>
        private KeyValuePair _OrigenNumberSelectedRow;
        public KeyValuePair OrigenNumberSelectedRow
        {
            get => _OrigenNumberSelectedRow;
            set
            {
                _OrigenNumberSelectedRow = value;
                OnPropertyChange(nameof(OrigenNumberSelectedRow));
            }
        }
        /// <summary>
        /// Locker choices, replaced by each filter result. EditLoadAsync and CreateLockerAsync add
        /// entries to both locker lists.
        /// </summary>
        private ObservableCollection<KeyValuePair> _lockerRows = new();
        public ObservableCollection<KeyValuePair> LockerRows
        {
            get => _lockerRows ;
            set
            {
                _lockerRows = value;
                OnPropertyChange(nameof(LockerRows));
            }
        }
        private ObservableCollection<KeyValuePair> _lockerRowsBig = new();
        public ObservableCollection<KeyValuePair> LockerRowsBig
        {
            get => _lockerRowsBig ;
            set
            {
                _lockerRowsBig = value;
                OnPropertyChange(nameof(LockerRowsBig));
            }
        }
        private ObservableCollection<KeyValuePair> _OrigenNumberRows = new();
        public ObservableCollection<KeyValuePair> OrigenNumberRows
        {
            get => _OrigenNumberRows ;
            set
            {
                _OrigenNumberRows = value;
                OnPropertyChange(nameof(OrigenNumberRows));
            }
        }

        /// <summary>
        /// Set by the opening purchase screen. It decides whether CreateAsync and
        /// CreateProductAsync raise their success events.
        /// </summary>
        public bool IsOppenedFromPurchase { get; set; }

        public bool IsOppenedFromImportPurchase { get; set; }

        private string _oldImegePhat;
        public string OldImegePhat
        {
            get => _oldImegePhat;
            set => _oldImegePhat = value;
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChange(nameof(Name));
            }
        }

        private int _itemNumber;
        public int ItemNumber
        {
            get => _itemNumber;
            set
            {
                _itemNumber = value;
                OnPropertyChange(nameof(ItemNumber));
            }
        }

        private string _country;
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                OnPropertyChange(nameof(Country));
            }
        }

        private float _weightbox;
        public float Weightbox
        {
            get => _weightbox;
            set
            {
                _weightbox = value;
                OnPropertyChange(nameof(Weightbox));
            }
        }

        private int _boxescontainer20;
        public int Boxescontainer20
        {
            get => _boxescontainer20;
            set
            {
                _boxescontainer20 = value;
                OnPropertyChange(nameof(Boxescontainer20));
            }
        }

        private int _boxescontainer40;
        public int Boxescontainer40
        {
            get => _boxescontainer40;

            set
            {
                _boxescontainer40 = value;
                OnPropertyChange(nameof(Boxescontainer40));
            }
        }

        /// <summary>
        /// Shown image. It is converted to bytes with BitmapImage2byte on save and rebuilt with
        /// ToImage on load.
        /// </summary>
        private BitmapImage _image;
        public BitmapImage Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChange(nameof(Image));
            }
        }

        private string _tariff;
        public string Tariff
        {
            get => _tariff;
            set
            {
                _tariff = value;
                OnPropertyChange(nameof(Tariff));
            }
        }

        private int _boxesBalaita;
        public int BoxesBalaita
        {
            get => _boxesBalaita;
            set
            {
                _boxesBalaita = value;
                OnPropertyChange(nameof(BoxesBalaita));
            }
        }

        /// <summary>
        /// Set only by the Guid constructor. IsNewItem and IsEditItem are derived from it and do
        /// not depend on ItemId.
        /// </summary>
        public Guid Id { get; }

        public bool IsNewItem => Id == Guid.Empty;
        public bool IsEditItem => Id != Guid.Empty;

        /// <summary>
        /// Pending clothing variants built by AddItemToClothesAsync and sent together by
        /// CreateProductAsync.
        /// </summary>
        private ObservableCollection<ClotheProductGridRow> _productRows = new();
        public ObservableCollection<ClotheProductGridRow> ProductRows
        {
            get => _productRows;
            set
            {
                _productRows = value;
                OnPropertyChange(nameof(ProductRows));
            }
        }

        /// <summary>
        /// Filled by the colour flags below. AddItemToClothesAsync pairs every entry here with
        /// every entry of SelectedSizes.
        /// </summary>
        private ObservableCollection<ItemColor> _selectedColors = new();
        public ObservableCollection<ItemColor> SelectedColors
        {
            get => _selectedColors;
            set
            {
                _selectedColors = value;
                OnPropertyChange(nameof(SelectedColors));
            }
        }

        private ObservableCollection<ItemSize> _selectedSizes = new();
        public ObservableCollection<ItemSize> SelectedSizes
        {
            get => _selectedSizes;
            set
            {
                _selectedSizes = value;
                OnPropertyChange(nameof(SelectedSizes));
            }
        }

        private bool _purchasePropVisibility;
        public bool PurchasePropVisibility
        {
            get => _purchasePropVisibility;
            set
            {
                _purchasePropVisibility = value;
                OnPropertyChange(nameof(PurchasePropVisibility));
            }
        }

        private bool isColorRed;


        /// <summary>
        /// Each colour flag mirrors itself into SelectedColors: true adds the colour and false
        /// removes it. The other colour flags follow the same pattern.
        /// </summary>
        public bool IsColorRed
        {
            get => isColorRed;
            set
            {
                isColorRed = value;
                OnPropertyChange(nameof(IsColorRed));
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

        private bool _isColorBlue;
        public bool IsColorBlue
        {
            get => _isColorBlue;
            set
            {
                _isColorBlue = value;
                OnPropertyChange(nameof(IsColorBlue));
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

        private bool _isColorGreen;
        public bool IsColorGreen
        {
            get => _isColorGreen;
            set
            {
                _isColorGreen = value;
                OnPropertyChange(nameof(IsColorGreen));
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

        private bool _isColorBlack;
        public bool IsColorBlack
        {
            get => _isColorBlack;
            set
            {
                _isColorBlack = value;
                OnPropertyChange(nameof(IsColorBlack));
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

        private bool _isColorGray;
        public bool IsColorGray
        {
            get => _isColorGray;
            set
            {
                _isColorGray = value;
                OnPropertyChange(nameof(IsColorGray));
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

        private bool _isColorGold;
        public bool IsColorGold
        {
            get => _isColorGold;
            set
            {
                _isColorGold = value;
                OnPropertyChange(nameof(IsColorGold));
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

        private bool _isColorBrown;
        public bool IsColorBrown
        {
            get => _isColorBrown;
            set
            {
                _isColorBrown = value;
                OnPropertyChange(nameof(IsColorBrown));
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

        private bool _isColorWhite;
        public bool IsColorWhite
        {
            get => _isColorWhite;
            set
            {
                _isColorWhite = value;
                OnPropertyChange(nameof(IsColorWhite));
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

        private bool _isColorOrange;
        public bool IsColorOrange
        {
            get => _isColorOrange;
            set
            {
                _isColorOrange = value;
                OnPropertyChange(nameof(IsColorOrange));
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

        private bool _isSizeS;
        /// <summary>
        /// Each size flag adds or removes its ItemSize in SelectedSizes the same way, and the size
        /// flags that follow use the same pattern.
        /// </summary>
        public bool IsSizeS
        {
            get => _isSizeS;
            set
            {
                _isSizeS = value;
                OnPropertyChange(nameof(IsSizeS));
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

        private bool _isSizeM;
        public bool IsSizeM
        {
            get => _isSizeM;
            set
            {
                _isSizeM = value;
                OnPropertyChange(nameof(IsSizeM));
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

        private bool _isSizeL;
        public bool IsSizeL
        {
            get => _isSizeL;
            set
            {
                _isSizeL = value;
                OnPropertyChange(nameof(IsSizeL));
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

        private bool _isSizeXL;
        public bool IsSizeXL
        {
            get => _isSizeXL;
            set
            {
                _isSizeXL = value;
                OnPropertyChange(nameof(IsSizeXL));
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

        private bool _isSizeXXL;
        public bool IsSizeXXL
        {
            get => _isSizeXXL;
            set
            {
                _isSizeXXL = value;
                OnPropertyChange(nameof(IsSizeXXL));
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

        private bool _isSizeXXXL;
        public bool IsSizeXXXL
        {
            get => _isSizeXXXL;
            set
            {
                _isSizeXXXL = value;
                OnPropertyChange(nameof(IsSizeXXXL));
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

        private bool _isSize38;
        public bool IsSize38
        {
            get => _isSize38;
            set
            {
                _isSize38 = value;
                OnPropertyChange(nameof(IsSize38));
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

        private bool _isSize40;
        public bool IsSize40
        {
            get => _isSize40;
            set
            {
                _isSize40 = value;
                OnPropertyChange(nameof(IsSize40));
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

        private bool _isSize42;
        public bool IsSize42
        {
            get => _isSize42;
            set
            {
                _isSize42 = value;
                OnPropertyChange(nameof(IsSize42));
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

        private bool _isSize44;
        public bool IsSize44
        {
            get => _isSize44;
            set
            {
                _isSize44 = value;
                OnPropertyChange(nameof(IsSize44));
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

        private bool _isSize46;
        public bool IsSize46
        {
            get => _isSize46;
            set
            {
                _isSize46 = value;
                OnPropertyChange(nameof(IsSize46));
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

        private bool _isSize48;
        public bool IsSize48
        {
            get => _isSize48;
            set
            {
                _isSize48 = value;
                OnPropertyChange(nameof(IsSize48));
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

        private bool _isSize50;
        public bool IsSize50
        {
            get => _isSize50;
            set
            {
                _isSize50 = value;
                OnPropertyChange(nameof(IsSize50));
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

        private bool _isSize52;
        public bool IsSize52
        {
            get => _isSize52;
            set
            {
                _isSize52 = value;
                OnPropertyChange(nameof(IsSize52));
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

        private bool _isSize54;
        public bool IsSize54
        {
            get => _isSize54;
            set
            {
                _isSize54 = value;
                OnPropertyChange(nameof(IsSize54));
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

        private bool _isSize56;
        public bool IsSize56
        {
            get => _isSize56;
            set
            {
                _isSize56 = value;
                OnPropertyChange(nameof(IsSize56));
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

        private bool _isSize58;
        public bool IsSize58
        {
            get => _isSize58;
            set
            {
                _isSize58 = value;
                OnPropertyChange(nameof(IsSize58));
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

        private bool _isSize60;
        public bool IsSize60
        {
            get => _isSize60;
            set
            {
                _isSize60 = value;
                OnPropertyChange(nameof(IsSize60));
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

        private bool _isSize14;
        public bool IsSize14
        {
            get => _isSize14;
            set
            {
                _isSize14 = value;
                OnPropertyChange(nameof(IsSize14));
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

        private bool _isSize145;
        public bool IsSize145
        {
            get => _isSize145;
            set
            {
                _isSize145 = value;
                OnPropertyChange(nameof(IsSize145));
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

        private bool _isSize15;
        public bool IsSize15
        {
            get => _isSize15;
            set
            {
                _isSize15 = value;
                OnPropertyChange(nameof(IsSize15));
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

        private bool _isSize155;
        public bool IsSize155
        {
            get => _isSize155;
            set
            {
                _isSize155 = value;
                OnPropertyChange(nameof(IsSize155));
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

        private bool _isSize16;
        public bool IsSize16
        {
            get => _isSize16;
            set
            {
                _isSize16 = value;
                OnPropertyChange(nameof(IsSize16));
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

        private bool _isSize165;
        public bool IsSize165
        {
            get => _isSize165;
            set
            {
                _isSize165 = value;
                OnPropertyChange(nameof(IsSize165));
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

        private bool _isSize17;
        public bool IsSize17
        {
            get => _isSize17;
            set
            {
                _isSize17 = value;
                OnPropertyChange(nameof(IsSize17));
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

        private bool _isSize175;
        public bool IsSize175
        {
            get => _isSize175;
            set
            {
                _isSize175 = value;
                OnPropertyChange(nameof(IsSize175));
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

        private bool _isSize18;
        public bool IsSize18
        {
            get => _isSize18;
            set
            {
                _isSize18 = value;
                OnPropertyChange(nameof(IsSize18));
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

        #endregion

        #region pices dlevery type

        /// <summary>
        /// Sets the layout flags: the category/country and big-view flags off, and IsSmallItemView
        /// on. It awaits an already completed task, so it finishes synchronously inside the
        /// constructor.
        /// </summary>
        private async void GetBoxFormType()
        {
            ThirdCategoryCountryVisibility = false;
            SmallSizeItemViewCategryAndCountry = false;
            UnSmallSizeItemViewCategryAndCountry = false;
            BigSizeItemView = false;
            IsSmallItemView = true;
            await Task.CompletedTask;
        }

        private bool _thirdCategoryCountryVisibility;
        public bool ThirdCategoryCountryVisibility
        {
            get => _thirdCategoryCountryVisibility;
            set
            {
                _thirdCategoryCountryVisibility = value;
                OnPropertyChange(nameof(ThirdCategoryCountryVisibility));
                OnPropertyChange(nameof(UnThirdCategoryCountryVisibility));
            }
        }
        public bool UnThirdCategoryCountryVisibility => !ThirdCategoryCountryVisibility;


        private bool _smallSizeItemViewCategryAndCountry;
        public bool SmallSizeItemViewCategryAndCountry
        {
            get => _smallSizeItemViewCategryAndCountry;
            set
            {
                _smallSizeItemViewCategryAndCountry = value;
                OnPropertyChange(nameof(SmallSizeItemViewCategryAndCountry));
                OnPropertyChange(nameof(UnSmallSizeItemViewCategryAndCountry));

            }
        }

        public bool _unSmallSizeItemViewCategoryAndCountry;
        /// <summary>
        /// Derived: false while BigSizeItemView is on, otherwise the opposite of
        /// SmallSizeItemViewCategryAndCountry, and the getter also writes the result into the
        /// backing field. With both flags off, as GetBoxFormType leaves them, it reads true, so the
        /// save paths take the locker from LockerSelectedRowBig.
        /// </summary>
        public bool UnSmallSizeItemViewCategryAndCountry
        {
            get
            {
                if (BigSizeItemView)
                {
                    return _unSmallSizeItemViewCategoryAndCountry = false;
                }
                else
                {
                    return _unSmallSizeItemViewCategoryAndCountry = !SmallSizeItemViewCategryAndCountry;
                }
            }
            set
            {
                _unSmallSizeItemViewCategoryAndCountry = value;
                OnPropertyChange(nameof(UnSmallSizeItemViewCategryAndCountry));
            }
        }

        private bool _bigSizeItemView;
        public bool BigSizeItemView
        {
            get => _bigSizeItemView;
            set
            {
                _bigSizeItemView = value;
                OnPropertyChange(nameof(BigSizeItemView));
                OnPropertyChange(nameof(UnBoxSizeItemView));

            }
        }
        public bool UnBoxSizeItemView => !BigSizeItemView;

        /// <summary>
        /// Chooses the price direction: true makes piece prices drive box prices in the setters
        /// above, and false does the reverse.
        /// </summary>
        public bool IsSmallItemView { get; set; }
        public bool IsMainClaimsMenusType { get; set; }
        public bool IsNotMainClaimsMenusType => !IsMainClaimsMenusType;

        /// <summary>
        /// Starts from the ItemViewType setting cast to the enum. QuantityOfBox checks it for the
        /// clothes-specific unit defaults.
        /// </summary>
        private ItemViewType itemViewType = (ItemViewType)ERPSettingProperty.ItemViewType;
        public ItemViewType ItemViewType
        {
            get => itemViewType;
            set
            {
                itemViewType = value;
                OnPropertyChange(nameof(ItemViewType));
            }
        }

        #endregion

        #region Colored item

        /// <summary>
        /// Opens the image picker. When the dialog returns null, the current image is kept.
        /// </summary>
        public async Task ShowDialogAsync()
        {
            var bitmapImage = _services.ShowImigeDiloge();
            if (bitmapImage != null) Image = bitmapImage;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Draws random barcodes until the server reports one as unused, trying at most 999 times.
        /// </summary>
        public async Task GenerateBarcodeCommandAsync(int sizeType)
        {
            try
            {
                for (int Count = 1; Count < 1000; Count++)
                {
                    string barcode = _services.GenerateUniqueRandomNumbers();

                    #region see weteher it exist in db

                    // A new app context is opened and disposed on every attempt, because the using
                    // declaration is scoped to the loop body.
                    using var app = await _services.InitializeAsync();
                    var response = await app.Item.IsBarcodeExistAsync(barcode);
                    // A failed check shows the server's message and stops without assigning a
                    // barcode.
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return;
                    }

                    // A Model of false means the barcode is not in use yet, so it is taken and the
                    // loop ends.
                    if (!response.Model)
                    {
                        if (sizeType == 1)
                        {
                            FarstBarcode = barcode;
                        }
                        else
                        {
                            ScondBarcode = barcode;
                        }
                        OnBarcodeGenerated(sizeType);
                        break;
                    }

                    #endregion

                    // When the last attempt also fails, the user is asked to try again and the
                    // target barcode is cleared.
                    if (Count == 999)
                    {
                        _services.DisplayMessage(Messages.PleaseTryAgainOrChangeNumberOfBarcode);
                        if (sizeType == 1)
                        {
                            FarstBarcode = null;
                        }
                        else
                        {
                            ScondBarcode = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged without a message to the user.
                _services.LogError($"Item / {nameof(GenerateBarcodeCommandAsync)} ", null, ex);
            }
        }

        /// <summary>
        /// Prepares a blank form from the server preload: the unit lists, default units, the
        /// category chain and the next item number.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();
                var response = await app.Item.PreloadAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Both pickers start from the same unit list. When the level is Small, as after
                // ClearAsync, setting the selections here does not move entries between the lists.
                FirstMeaguerUnitRow.Replace(response.Model.MeagureUnits);
                // Default units are chosen by fixed keys; a key not found in the list leaves the
                // selection null.
                FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(c => c.Key == new Guid("0dc5541c-96f4-488e-996c-08d89ef29810")).FirstOrDefault();

                SecondMeaguerUnitRow.Replace(response.Model.MeagureUnits);
                SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(c => c.Key == new Guid("0dc0841c-66f4-218e-956c-08d14ef29855")).FirstOrDefault();

                // The first two category levels each get the preload's single entry, selected by a
                // fixed key.
                FarstCategoryRow.Add(response.Model.categoryIn.FirstCategory);
                FirstCategorySelectedRow = FarstCategoryRow.Where(c => c.Key == new Guid("0dc0841c-96f4-488e-956c-08d86ef29810")).FirstOrDefault();

                SecondCategoryRow.Add(response.Model.categoryIn.ScondCategory);
                SecondCategorySelectedRow = SecondCategoryRow.Where(c => c.Key == new Guid("0dc0841c-66f4-488e-956c-08d86ef29855")).FirstOrDefault();
                // Third-level choices come from the children of the second-level entry. If none
                // come back, the preload's third entry is added so the picker is not left empty.
                await GetNexetChildCategoryAsync(response.Model.categoryIn.ScondCategory.Key);
                if (ThirdCategoryRow.Count == 0)
                {
                    ThirdCategoryRow.Add(response.Model.categoryIn.ThirdCategory);
                }
                ThirdCategorySelectedRow = ThirdCategoryRow.Where(c => c.Key == new Guid("0dc0841c-21f4-488e-956c-08d86ef29889")).FirstOrDefault();

                // Next free number: a last item number of 41 shows 42.
                int lastItemNumber = response.Model.LastItemNumber + 1;

                ItemNumber = lastItemNumber;
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(LoadAsync)} ", ItemGridRow, ex);
            }
        }

        /// <summary>
        /// True while EditLoadAsync copies the stored units and prices. The setters then keep the
        /// loaded values instead of deriving prices, and the default margin waits until loading
        /// ends.
        /// </summary>
        private bool fromEditLoade;
        public async Task EditLoadAsync(Guid id)
        {
            try
            {
                // An empty id or an invalid find result returns quietly and leaves the form
                // unchanged.
                if (id == Guid.Empty)
                {
                    return;
                }

                using var app = await _services.InitializeAsync();

                var response = await app.Item.FindAsync(id);
                if (!response.IsValid)
                {
                    return;
                }

                ItemId = response.Model.Id;
                IsSizing = response.Model.IsSizing;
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
                NumberAlarmDays = response.Model.NumberAlarmDays;
                AlertInSales = response.Model.AlertInSales;
                AlertInPurchase = response.Model.AlertInPurchase;

                // The origin and locker lists hold only the item's own entry until a search
                // replaces them. The locker goes into the lists of both layouts.
                OrigenNumberRows.Add(response.Model.OrigenNumber);
                OrigenNumberSelectedRow = OrigenNumberRows.FirstOrDefault();

                LockerRows.Add(response.Model.Locker);
                LockerRowsBig.Add(response.Model.Locker);
                LockerSelectedRow = LockerRows.FirstOrDefault();
                LockerSelectedRowBig = LockerRowsBig.FirstOrDefault();

                _isBusy = true;

                // The model's ThirdCategorys value fills the first-level picker and FirstCategorys
                // the third-level one. Order matters: each child load replaces the next list, so
                // every level is selected before its children load, and the third level comes last
                // because selecting the first level clears it.
                FarstCategoryRow.Add(new KeyValuePair() { Key = response.Model.ThirdCategorys.Key, Value = response.Model.ThirdCategorys.Value });
                FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.ThirdCategorys.Key).FirstOrDefault();
                await GetChildCategoryAsync(response.Model.ThirdCategorys.Key);

                SecondCategoryRow.Add(new KeyValuePair() { Key = response.Model.SecondCategorys.Key, Value = response.Model.SecondCategorys.Value });
                SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.SecondCategorys.Key).FirstOrDefault();
                await GetNexetChildCategoryAsync(response.Model.SecondCategorys.Key);

                ThirdCategoryRow.Add(new KeyValuePair() { Key = response.Model.FirstCategorys.Key, Value = response.Model.FirstCategorys.Value });
                ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.FirstCategorys.Key).FirstOrDefault();

                _isBusy = false;
                // Set only now, before the measure units, so the category loading above ran
                // normally and the price setters below keep the stored values.
                fromEditLoade = true;
                if (ItemMeasureUnitsViewModel != null)
                {
                    await ItemMeasureUnitsViewModel.LoadItemMeasureUnitsAsync(response.Model.Id);
                }
                // One stored unit means the piece-only layout. The prices go in before
                // QuantityOfBox = 1, whose setter clears the box side and sets the Small level;
                // UnitPrice then gives UnitCost = purchase price / 1.
                if (response.Model.ItemMeasureUnits.Count == 1)
                {
                    grouBoxVisble = false;
                    OnPropertyChange(nameof(grouBoxVisble));

                    var First = response.Model.ItemMeasureUnits[0];
                    FirstItemMeasureUnitId = First.Id;
                    FarstBarcode = First.Barcode;
                    FarstQuantity = First.Quantity;
                    Price = First.Price;
                    Price2 = First.SecondPrice;
                    Price3 = First.ThirdPrice;
                    QuantityOfBox = 1;
                    UnitPrice = First.LastPurchasePrice;
                    FirstMeaguerUnitRow.Add(new() { Key = First.MeasureUnitId, Value = First.MeasureUnitName });
                    FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value == First.MeasureUnitName).FirstOrDefault();
                }
                else
                {
                    grouBoxVisble = true;
                    OnPropertyChange(nameof(grouBoxVisble));

                    // Two units: the piece is the unit with quantity 1 and the box is the first
                    // unit with a quantity above 1. If either is missing, the null access throws
                    // and the catch below logs it.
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
                    // ScondQuantity is set before QuantityOfBox. QuantityOfBox's setter assigns
                    // the same value again, switches to the Big level and recomputes the cost.
                    ScondQuantity = second.Quantity;
                    QuantityOfBox = second.Quantity;
                    // The box purchase price falls back to the piece's purchase price times the
                    // box size: a piece at 2 in a box of 6 gives 12, so UnitCost becomes 2.
                    UnitPrice = second.LastPurchasePrice > 0
                        ? second.LastPurchasePrice
                        : first.LastPurchasePrice * second.Quantity;
                    ScondPrice = second.Price;
                    ScondPrice2 = second.SecondPrice;
                    ScondPrice3 = second.ThirdPrice;

                    FirstMeaguerUnitRow.Add(new() { Key = first.MeasureUnitId, Value = first.MeasureUnitName });
                    // Unit rows are matched by name, ignoring case.
                    FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value.ToLower() == first.MeasureUnitName.ToLower()).FirstOrDefault();

                    SecondMeaguerUnitRow.Add(new() { Key = second.MeasureUnitId, Value = second.MeasureUnitName });
                    SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(i => i.Value.ToLower() == second.MeasureUnitName.ToLower()).FirstOrDefault();
                }
                IsMovement = response.Model.IsMovement;
                fromEditLoade = false;

                // A loaded item with a zero sale price gets the default margin
                // applied from its unit cost; a saved non-zero price is left as-is.
                ApplyDefaultMarginIfNoSalePrice();

                // Reuses the same app context for the last-update lookup.
                await LoadLastUpdateAsync(app, id);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(EditLoadAsync)} ", ItemGridRow, ex);

            }
        }

        /// <summary>
        /// Fills the last-update caption and user name from the item's newest user-log entry. An
        /// invalid response leaves both unchanged.
        /// </summary>
        private async Task LoadLastUpdateAsync(IxdaLorApp.ERPApp app, Guid id)
        {
            var lastLog = await app.UserLogs.GetLastEntityLogAsync(id);
            if (!lastLog.IsValid)
            {
                return;
            }

            LastUpdateText = ToRelativeTime(lastLog.Model.Date);
            LastUpdateUserName = lastLog.Model.UserName;
        }

        /// <summary>
        /// Example: 90 minutes ago gives TotalHours 1.5, which is not under an hour but is under a
        /// day, so the hours text shows 1. Ages of 30 days or more print the short date. A future
        /// date has a negative age and reads as just now.
        /// </summary>
        private static string ToRelativeTime(DateTime date)
        {
            var age = DateTime.Now - date;
            if (age.TotalMinutes < 1)
            {
                return TranslationSource.Instance["RelativeTimeJustNow"];
            }

            if (age.TotalHours < 1)
            {
                // Counts are truncated, not rounded: 59.9 minutes prints 59.
                return string.Format(TranslationSource.Instance["RelativeTimeMinutesAgo"], (int)age.TotalMinutes);
            }

            if (age.TotalDays < 1)
            {
                return string.Format(TranslationSource.Instance["RelativeTimeHoursAgo"], (int)age.TotalHours);
            }

            if (age.TotalDays < 30)
            {
                return string.Format(TranslationSource.Instance["RelativeTimeDaysAgo"], (int)age.TotalDays);
            }

            return date.ToShortDateString();
        }

        /// <summary>
        /// Runs SaveAsync through the services' SafeExcuteAsync wrapper; CreateAsync rethrows its
        /// exceptions to it.
        /// </summary>
        private async Task SafeSaveAsync()
        {
            await _services.SafeExcuteAsync(SaveAsync);
        }

        /// <summary>
        /// ItemId decides between create and edit. Only EditLoadAsync and a successful EditAsync
        /// set it to a real id.
        /// </summary>
        public async Task SaveAsync()
        {
            if (ItemId == default)
            {
                await CreateAsync();
            }
            else
            {
                await EditAsync();
            }
        }

        public async Task CreateAsync()
        {
            // The name is required, and ItemId must be empty; otherwise the user is told to clear
            // the form first.
            if (string.IsNullOrWhiteSpace(Name))
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterItemNameBeforeContinuing"]);
                return;
            }

            if (ItemId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            var image = Image;

            List<Core.Models.ItemComponent.ItemMeasureUnit.InputModel> measureUnits = new();
            // The Small level sends only the piece unit; Big sends the piece and the box, each
            // with its three price tiers. A missing unit selection sends Guid.Empty.
            if (SelectedSizelevel == SizeLevel.Small)
            {
                measureUnits.Add(new()
                {
                    Barcode = FarstBarcode,
                    Quantity = FarstQuantity,
                    Price = Price,
                    SecondPrice = Price2,
                    ThirdPrice = Price3,
                    MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default
                });
            }
            else
            {
                measureUnits.Add(new()
                {
                    Barcode = FarstBarcode,
                    Quantity = FarstQuantity,
                    Price = Price,
                    SecondPrice = Price2,
                    ThirdPrice = Price3,
                    MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default
                }); ;
                measureUnits.Add(new()
                {
                    Barcode = ScondBarcode,
                    Quantity = ScondQuantity,
                    Price = ScondPrice,
                    SecondPrice = ScondPrice2,
                    ThirdPrice = ScondPrice3,
                    MeasureUnitId = SecondMeagurUnitSelectedRow?.Key ?? default
                });
            }
            Guid lockerId;
            // The locker source depends on the layout flags; with the flags GetBoxFormType sets,
            // LockerSelectedRowBig is used.
            if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
            {
                lockerId = LockerSelectedRow?.Key ?? default;
            }
            else
            {
                lockerId = LockerSelectedRowBig?.Key ?? default;
            }

            InputModel inputmodel = new()
            {
                BoxesBalaita = BoxesBalaita,
                Boxescontainer20 = Boxescontainer20,
                Boxescontainer40 = Boxescontainer40,
                CategoryId = ThirdCategorySelectedRow?.Key ?? default,
                Country = Country,
                Image = _services.BitmapImage2byte(image),
                MinimumQuantity = MinimumQuantity,
                Name = Name,
                Sizelevel = SelectedSizelevel,
                Tariff = Tariff,
                Weightbox = Weightbox,
                ItemMeasureUnits = measureUnits,
                ItemNumber = ItemNumber,
                NumberAlarmDays = NumberAlarmDays,
                AlertInPurchase = AlertInPurchase,
                IsSizing = IsSizing,
                AlertInSales = AlertInSales,
                LockerId = lockerId,
                OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default
            };

            try
            {

                using var app = await _services.InitializeAsync();
                var response = await app.Item.CreateAsync(inputmodel);
                // The server's message is shown for success and failure alike.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }

                if (_indexViewModel != null)
                {
                    // The new row is added to the index grid only when the form was opened from
                    // it.
                    _indexViewModel.ItemGridRow.Add(response.Model.Grid());
                }

                // LoadAsync below overwrites this increment with the latest number read from the
                // server.
                ItemNumber = ItemNumber + 1;

                // The selected units are put back into the opposite lists before ClearAsync nulls
                // the selections, undoing the removals done by the selection setters.
                if (FirstMeagurUnitSelectedRow != null)
                {
                    SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow);
                }
                if (SecondMeagurUnitSelectedRow != null)
                {
                    FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow);
                }

                // ClearAsync resets the fields, then LoadAsync restores the default units,
                // categories and next number. The success events are raised only after the form is
                // ready again.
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
            catch (Exception)
            {
                // Exceptions pass on to the caller, which is SafeExcuteAsync when the save runs
                // through SaveCommand.
                throw;
            }
        }

        /// <summary>
        /// Sends the edited item with the stored measure-unit ids, then copies the server's result
        /// into the index row and back into this form.
        /// </summary>
        public async Task EditAsync()
        {
            var image = Image;

            List<Core.Models.ItemComponent.ItemMeasureUnit.EditModel> measureUnits = new();
            if (SelectedSizelevel == SizeLevel.Small)
            {
                measureUnits.Add(new()
                {
                    Barcode = FarstBarcode,
                    Quantity = FarstQuantity,
                    Price = Price,
                    SecondPrice = Price2,
                    ThirdPrice = Price3,
                    MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default,
                    Id = FirstItemMeasureUnitId
                });
            }
            else
            {
                measureUnits.Add(new()
                {
                    Barcode = FarstBarcode,
                    Quantity = FarstQuantity,
                    Price = Price,
                    SecondPrice = Price2,
                    ThirdPrice = Price3,
                    MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default,
                    Id = FirstItemMeasureUnitId
                });
                measureUnits.Add(new()
                {
                    Barcode = ScondBarcode,
                    Quantity = ScondQuantity,
                    Price = ScondPrice,
                    SecondPrice = ScondPrice2,
                    ThirdPrice = ScondPrice3,
                    MeasureUnitId = SecondMeagurUnitSelectedRow?.Key ?? default,
                    Id = SecondItemMeasureUnitId
                });
            }
            Guid lockerId;
            if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
            {
                lockerId = LockerSelectedRow?.Key ?? default;
            }
            else
            {
                lockerId = LockerSelectedRowBig?.Key ?? default;
            }
            EditModel editmodel = new()
            {
                BoxesBalaita = BoxesBalaita,
                Boxescontainer20 = Boxescontainer20,
                Boxescontainer40 = Boxescontainer40,
                CategoryId = ThirdCategorySelectedRow?.Key ?? default,
                Country = Country,
                Image = _services.BitmapImage2byte(image),
                MinimumQuantity = MinimumQuantity,
                Name = Name,
                Sizelevel = SelectedSizelevel,
                Tariff = Tariff,
                Weightbox = Weightbox,
                ItemMeasureUnits = measureUnits,
                ItemNumber = ItemNumber,
                IsMovement = IsMovement,
                NumberAlarmDays = NumberAlarmDays,
                AlertInPurchase = AlertInPurchase,
                IsSizing = IsSizing,
                AlertInSales = AlertInSales,
                LockerId = lockerId,
                OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default
            };

            try
            {

                using var app = await _services.InitializeAsync();
                var response = await app.Item.EditAsync(ItemId, editmodel);
                // A message is shown only on success; a rejected edit leaves the form as it was,
                // with no message.
                if (response.IsValid)
                {
                    _services.DisplayMessage(response);
                }

                if (response.IsValid && _indexViewModel != null)
                {
                    // The index grid's selected row gets the new values field by field.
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

                    // Here the two units are taken by position, [0] as the piece and [1] as the
                    // box, whereas EditLoadAsync picks them by quantity. fromEditLoade is false,
                    // so each price assignment still runs its cross-updates, and the later box
                    // price assignments overwrite what the piece prices derived.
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
                    // Category selections are rebuilt top-down, with each list reloaded from the
                    // chosen parent before the next level is selected. The third level is matched
                    // by the saved CategoryId.
                    _isBusy = true;

                    FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.ThirdCategorys.Key).FirstOrDefault();

                    await GetChildCategoryAsync(response.Model.ThirdCategorys.Key);

                    SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.SecondCategorys.Key).FirstOrDefault();

                    await GetNexetChildCategoryAsync(response.Model.SecondCategorys.Key);

                    ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.CategoryId).FirstOrDefault();

                    _isBusy = false;
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(EditLoadAsync)} ", ItemGridRow, ex);

            }
        }

        /// <summary>
        /// Resets the form to a blank new item. It does not touch ItemId, categories, lockers, the
        /// origin number or the product list.
        /// </summary>
        public async Task ClearAsync()
        {
            //property
            Name = null;
            Country = null;
            Weightbox = 0;
            Boxescontainer20 = 0;
            Boxescontainer40 = 0;
            Image = null;
            Tariff = null;
            MinimumQuantity = ERPSettingProperty.MinimumItemQuantity;
            BoxesBalaita = 0;
            _image = null;
            FarstBarcode = null;
            ScondBarcode = null;
            // Setting ScondQuantity to 0 runs its setter, which clears the box prices in the
            // piece-driven view.
            ScondQuantity = 0;
            ScondPrice = 0;
            Price = 0;
            Price2 = 0;
            Price3 = 0;
            AlertInSales = false;
            AlertInPurchase = false;
            SelectedSizelevel = SizeLevel.Small;
            NumberAlarmDays = ERPSettingProperty.NumberOfAlertDays;
            // QuantityOfBox = 1 comes last: its setter drops the box side, returns to Small and
            // picks the default units.
            QuantityOfBox = 1;

            //object
            FirstMeagurUnitSelectedRow = null;
            // The selections are nulled once the level is Small, so their setters do no list
            // swapping.
            SecondMeagurUnitSelectedRow = null;
            IsSizing = false;

            LastUpdateText = null;
            LastUpdateUserName = null;

            _services.ClearErrors();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Loads the child categories of the selected category in the user
        /// interface.
        /// </summary>
        /// <param name="id">The Id of the parent category.</param>
        /// <returns>A task</returns>
        private async Task GetChildCategoryAsync(Guid? id)
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.GetChildCategoryAsync(id);
                if (!response.IsValid)
                {
                    return;
                }

                // The result replaces the second-level list; choosing a selection is left to the
                // caller.
                SecondCategoryRow.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(GetChildCategoryAsync)} ", ItemGridRow, ex);
                // A failed load also resets the whole form through ClearAsync.
                await ClearAsync();
            }
        }

        /// <summary>
        /// Loads the children of a second-level category into the third-level list; errors are only
        /// logged.
        /// </summary>
        private async Task GetNexetChildCategoryAsync(Guid? id)
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.GetChildCategoryAsync(id);
                if (!response.IsValid)
                {
                    return;
                }

                ThirdCategoryRow.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(GetNexetChildCategoryAsync)} ", ItemGridRow, ex);
            }
        }

        /// <summary>
        /// Looks up the category chain for a third-level name and selects each level in the lists
        /// already loaded. An entry not present leaves that selection null, and a missing first
        /// level ends the lookup.
        /// </summary>
        private async Task GetParntCategoryAsync(string thirdName)
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.GetParntCategoryAsync(thirdName);
                if (!response.IsValid)
                {
                    return;
                }

                if (response.Model.FirstCategory == null)
                {
                    return;
                }

                // Selecting the first level clears the third, so the third is chosen last.
                FirstCategorySelectedRow = FarstCategoryRow.Where(i => i.Key == response.Model.FirstCategory.Key).FirstOrDefault();
                SecondCategorySelectedRow = SecondCategoryRow.Where(i => i.Key == response.Model.ScondCategory.Key).FirstOrDefault();
                ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Key == response.Model.ThirdCategory.Key).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(GetNexetChildCategoryAsync)} ", ItemGridRow, ex);
            }
        }

        /// <summary>
        /// Prefills a new item from a purchase-invoice row: it loads blank defaults, copies the
        /// row's fields and clears ItemId so saving creates a new item.
        /// </summary>
        public async Task LoadAsync(PurchaseInvoices.ItemGridRow itemGridRow)
        {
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
                // Alarm days are fixed at 100 for items made from a purchase row.
                NumberAlarmDays = 100;
                AlertInPurchase = itemGridRow.AlertInPurchase;
                AlertInSales = itemGridRow.AlertInSales;

                _isBusy = true;
                if (!string.IsNullOrWhiteSpace(itemGridRow.CategoryName))
                {
                    await GetParntCategoryAsync(itemGridRow.CategoryName);
                }

                // The third level is then matched by the row's category name; no match leaves it
                // null.
                ThirdCategorySelectedRow = ThirdCategoryRow.Where(i => i.Value == itemGridRow.CategoryName).FirstOrDefault();
                _isBusy = false;

                // A second quantity below 2 means one unit; null, or 2 and above, takes the box
                // branch. Sale prices start at zero in both branches.
                if (itemGridRow.SecondQuantity != null && itemGridRow.SecondQuantity < 2)
                {
                    grouBoxVisble = false;

                    FarstBarcode = itemGridRow.FirstBarcode;
                    FarstQuantity = 1;
                    Price = 0;
                    Price2 = 0;
                    Price3 = 0;
                    // The box size takes the row's second quantity, which is under 2 here, so
                    // QuantityOfBox's one-unit branch runs.
                    QuantityOfBox = (int)(itemGridRow.SecondQuantity ?? 1);
                }
                else
                {
                    grouBoxVisble = true;

                    FarstBarcode = itemGridRow.FirstBarcode;
                    FarstQuantity = 1;
                    Price = 0;
                    Price2 = 0;
                    Price3 = 0;
                    // A null second quantity becomes 0. QuantityOfBox then takes its one-unit
                    // branch, which skips the cost division for 0, and ScondQuantity below is also
                    // 0.
                    QuantityOfBox = (int)(itemGridRow.SecondQuantity ?? 0);

                    // Unit rows are matched by name ignoring case; a null unit name is lowered as
                    // empty text instead of throwing.
                    FirstMeagurUnitSelectedRow = FirstMeaguerUnitRow.Where(i => i.Value.ToLower() == (itemGridRow.FirstMeasureUnit == null ? "" : itemGridRow.FirstMeasureUnit.ToLower())).FirstOrDefault();

                    ScondBarcode = itemGridRow.SecondBarcode;
                    ScondQuantity = (int)(itemGridRow.SecondQuantity ?? 0);
                    ScondPrice = 0;
                    ScondPrice2 = 0;
                    ScondPrice3 = 0;

                    SecondMeagurUnitSelectedRow = SecondMeaguerUnitRow.Where(i => i.Value.ToLower() == (itemGridRow.SecondMeasureUnit == null ? "" : itemGridRow.SecondMeasureUnit.ToLower())).FirstOrDefault();
                }
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(LoadAsync)} ", itemGridRow, ex);
            }
        }

        /// <summary>
        /// Replaces the small-layout locker list with the server's matches for the current search
        /// text. A failed request shows its message and keeps the old list.
        /// </summary>
        private async Task FilterLockerAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.FilterLockerAsync(LockerSeacrchValue);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }


                LockerRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(FilterLockerAsync)} ", null, ex);
            }
        }

        /// <summary>
        /// Same as FilterLockerAsync, using the box-layout search text and replacing LockerRowsBig.
        /// </summary>
        private async Task FilterBigLockerAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.FilterLockerAsync(BigLockerSeacrchValue);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }


                LockerRowsBig.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(FilterBigLockerAsync)} ", null, ex);
            }
        }
        /// <summary>
        /// Same pattern for origin numbers, replacing OrigenNumberRows with the matches for
        /// OrigenNumberSeacrchValue.
        /// </summary>
        private async Task FilterOrigenNumberAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync();

                var response = await app.Item.FilterOrigenNumberAsync(OrigenNumberSeacrchValue);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }


                OrigenNumberRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError($"Item / {nameof(FilterOrigenNumberAsync)} ", null, ex);
            }
        }

        /// <summary>
        /// Adds the chosen origin number and selects the list's first row, which is this entry only
        /// when the list was empty before.
        /// </summary>
        public void SelectOrigenNumber(KeyValuePair e)
        {
            OrigenNumberRows.Add(e);
            OrigenNumberSelectedRow = OrigenNumberRows.FirstOrDefault();
        }

        private async Task SafeCreateLockerAsync()
        {
            await _services.SafeExcuteAsync(CreateLockerAsync);
        }

        /// <summary>
        /// Asks for a name, creates the locker on the server and selects it in both locker pickers,
        /// so either layout's save picks it up. Cancelling the dialog creates nothing.
        /// </summary>
        private async Task CreateLockerAsync()
        {
            var dialog = new QuickCreateNameDialog(TranslationSource.Instance["CreateLockerDialogTitle"],
                TranslationSource.Instance["LockerNameLabel"]);

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            using var app = await _services.InitializeAsync();
            var response = await app.Locker.CreateAsync(new Core.Models.Lockers.InputModel()
            {
                Name = dialog.EnteredName
            });

            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }

            var createdLocker = new KeyValuePair
            {
                Key = response.Model.Id,
                Value = response.Model.Name
            };

            LockerRows.Add(createdLocker);
            LockerRowsBig.Add(createdLocker);
            LockerSelectedRow = createdLocker;
            LockerSelectedRowBig = createdLocker;
        }

        private async Task SafeCreateThirdCategoryAsync()
        {
            await _services.SafeExcuteAsync(CreateThirdCategoryAsync);
        }

        /// <summary>
        /// Quick-creates a third-level category (item category) under the category
        /// chosen on the second level, then selects it.
        /// </summary>
        private async Task CreateThirdCategoryAsync()
        {
            // A second-level parent is required; the new category is created under it as a
            // third-level category.
            if (SecondCategorySelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectCategory);
                return;
            }

            var dialog = new QuickCreateNameDialog(TranslationSource.Instance["CreateThirdCategoryDialogTitle"],
                TranslationSource.Instance["ThirdCategoryNameLabel"]);

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            using var app = await _services.InitializeAsync();
            var response = await app.Category.CreateAsync(new Core.Models.ItemComponent.Categories.InputModel()
            {
                Name = dialog.EnteredName,
                ParentId = SecondCategorySelectedRow.Key,
                CategoryLevel = Core.Models.Enum.CategoryLevel.Thirdlevel
            });

            _services.DisplayMessage(response);
            if (!response.IsValid)
            {
                return;
            }

            var createdCategory = new KeyValuePair
            {
                Key = response.Model.Id,
                Value = response.Model.Name
            };

            // The new entry is appended to the current third-level list and selected without
            // reloading it.
            ThirdCategoryRow.Add(createdCategory);
            ThirdCategorySelectedRow = createdCategory;
        }

        /// <summary>
        /// Can-execute check for the quick-create locker command.
        /// </summary>
        private bool CanCreateLocker()
        {
            return _currentUser.HasPermission(EnumPermission.LockerCreate);
        }

        private bool CanCreateThirdCategory()
        {
            return _currentUser.HasPermission(EnumPermission.CategoryCreate);
        }

        #endregion;

        #region Products

        /// <summary>
        /// Builds one pending product row for each colour and size pair from the current form; two
        /// colours and three sizes give six rows.
        /// </summary>
        public async Task AddItemToClothesAsync()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterItemNameBeforeContinuing"]);
                return;
            }

            if (!SelectedColors.Any())
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAtLeastOneColorBeforeContinuing"]);
                return;
            }

            if (!SelectedSizes.Any())
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAtLeastOneSizeBeforeContinuing"]);
                return;
            }

            foreach (ItemColor color in SelectedColors)
            {
                foreach (ItemSize size in SelectedSizes)
                {
                    // Checked for every pair: a loaded existing item blocks building variants.
                    if (ItemId != default)
                    {
                        _services.DisplayMessage(Messages.ClearForm);
                        return;
                    }

                    var image = Image;

                    List<Core.Models.ItemComponent.ItemMeasureUnit.InputModel> measureUnits = new();
                    // A pair already in ProductRows stops the whole loop. Rows added earlier in
                    // the same call stay in the list, and the checkboxes are not cleared.
                    if (ProductRows.FirstOrDefault(c => c.ItemColor == color && c.ItemSize == size) != null)
                    {
                        _services.DisplayMessage(Messages.ItemIsExist);
                        return;
                    }

                    if (SelectedSizelevel == SizeLevel.Small)
                    {
                        measureUnits.Add(new()
                        {
                            Barcode = FarstBarcode,
                            Quantity = FarstQuantity,
                            Price = Price,
                            SecondPrice = Price2,
                            ThirdPrice = Price3,
                            MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default
                        });
                    }
                    else
                    {
                        measureUnits.Add(new()
                        {
                            Barcode = FarstBarcode,
                            Quantity = FarstQuantity,
                            Price = Price,
                            SecondPrice = Price2,
                            ThirdPrice = Price3,
                            MeasureUnitId = FirstMeagurUnitSelectedRow?.Key ?? default
                        }); ;
                        measureUnits.Add(new()
                        {
                            Barcode = ScondBarcode,
                            Quantity = ScondQuantity,
                            Price = ScondPrice,
                            SecondPrice = ScondPrice2,
                            ThirdPrice = ScondPrice3,
                            MeasureUnitId = SecondMeagurUnitSelectedRow?.Key ?? default
                        });
                    }
                    Guid lockerId;
                    if (!UnSmallSizeItemViewCategryAndCountry && !BigSizeItemView)
                    {
                        lockerId = LockerSelectedRow?.Key ?? default;
                    }
                    else
                    {
                        lockerId = LockerSelectedRowBig?.Key ?? default;
                    }

                    // The row name is the form's name followed by the colour's and size's
                    // DisplayName. The plain name goes to ProductName, and the piece prices go to
                    // the sale price fields.
                    ClotheProductGridRow gridRow = new ClotheProductGridRow
                    {
                        BoxesBalaita = BoxesBalaita,
                        Boxescontainer20 = Boxescontainer20,
                        Boxescontainer40 = Boxescontainer40,
                        CategoryId = ThirdCategorySelectedRow?.Key ?? default,
                        Country = Country,
                        Image = _services.BitmapImage2byte(image),
                        MinimumQuantity = MinimumQuantity,
                        Name = $"{Name} {color.DisplayName()} {size.DisplayName()}",
                        Sizelevel = SelectedSizelevel,
                        Tariff = Tariff,
                        Weightbox = Weightbox,
                        ItemMeasureUnits = measureUnits,
                        ItemNumber = ItemNumber,
                        NumberAlarmDays = NumberAlarmDays,
                        AlertInPurchase = AlertInPurchase,
                        IsSizing = IsSizing,
                        AlertInSales = AlertInSales,
                        LockerId = lockerId,
                        OrigenNumberId = OrigenNumberSelectedRow?.Key ?? default,
                        ItemColor = color,
                        ItemSize = size,
                        ProductName = Name,
                        UnitPrice = UnitPrice,
                        BuyQuantity = BuyQuantity,
                        CategoryName = ThirdCategorySelectedRow?.Value,
                        PurchasePiecePrice = UnitPrice,
                        SalePiecePrice = Price,
                        SecondSalePiecePrice = Price2,
                        ThirdSalePiecePrice = Price3
                    };

                    ProductRows.Add(gridRow);
                }
            }

            // The checkboxes are cleared only after the loops, because each false assignment
            // removes an entry from SelectedColors or SelectedSizes, which must not change while
            // they are being enumerated.
            await CleareItemFromListAsync();
        }

        /// <summary>
        /// Only new products are saved; with ItemId set, nothing happens.
        /// </summary>
        public async Task SaveProductAsync()
        {
            if (ItemId == default)
            {
                await CreateProductAsync();
            }
        }

        /// <summary>
        /// Requires a selected row; without one the user is asked to select an item.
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

        /// <summary>
        /// Empties the pending list without asking for confirmation.
        /// </summary>
        private async Task RemoveAllItemFromListAsync()
        {
            ProductRows.Clear();
        }

        /// <summary>
        /// Unchecks every colour and size, which through their setters also empties SelectedColors
        /// and SelectedSizes.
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

        private async Task SafeSaveProductAsync()
        {
            await _services.SafeExcuteAsync(SaveProductAsync);
        }

        /// <summary>
        /// Sends the pending rows as one product with the form's name, piece barcode and prices. It
        /// requires an empty ItemId, a piece barcode and at least one row.
        /// </summary>
        public async Task CreateProductAsync()
        {
            if (ItemId != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }

            if (string.IsNullOrWhiteSpace(FarstBarcode))
            {
                _services.DisplayMessage(TranslationSource.Instance["EnterBarcodeBeforeContinuing"]);
                return;
            }

            if (ProductRows.Count == 0)
            {
                _services.DisplayMessage(Messages.CannotSaveTheListIsEmpty);
                return;
            }

            Core.Models.ItemComponent.Products.InputModel model = new()
            {
                Name = Name,
                Barcode = FarstBarcode,
                Price = Price,
                SecondPrice = Price2,
                ThirdPrice = Price3,
                ItemsRows = ProductRows.ToProductRows()
            };
            try
            {

                using var app = await _services.InitializeAsync();
                var response = await app.Item.CreateAsync(model);
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    return;
                }

                // Each created item is added to the index grid as its own row.
                foreach (var item in response.Model.Items.ToGrid())
                {
                    _indexViewModel.ItemGridRow.Add(item);
                }

                ItemNumber += 1;

                // Follows the same restore, clear and reload sequence as CreateAsync.
                if (FirstMeagurUnitSelectedRow != null)
                {
                    SecondMeaguerUnitRow.Add(FirstMeagurUnitSelectedRow);
                }
                if (SecondMeagurUnitSelectedRow != null)
                {
                    FirstMeaguerUnitRow.Add(SecondMeagurUnitSelectedRow);
                }

                await ClearAsync();
                await LoadAsync();


                // Only the purchase flag raises an event on this path; the import-purchase flag is
                // not checked here.
                if (IsOppenedFromPurchase)
                {
                    OnSuccessCreateProduct(response.Model.Id);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Overload matching RelayCommand&lt;int&gt;; the size type argument does not affect the
        /// check.
        /// </summary>
        private bool CanCreate(int sizeType)
        {
            return _currentUser.HasPermission(EnumPermission.ItemCreate);
        }

        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.ItemCreate);
        }

        /// <summary>
        /// Each of these checks one item permission of the current user.
        /// </summary>
        private bool CanEdit()
        {
            return _currentUser.HasPermission(EnumPermission.ItemEdit);
        }

        private bool CanDelete()
        {
            return _currentUser.HasPermission(EnumPermission.ItemRemove);
        }

        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.ItemView);
        }

        #endregion

    }
}
