/*
 * Provides one bindable grid row of inventory detail data with the same fields as the V2 row,
 * adding expiry flags and a fixed color string for the selected row. Each settable property stores
 * into its backing field and raises a property change. Setting ExpirationDate notifies the
 * formatted date, IsExpired and IsNearExpiry, which are all recomputed on read from that date and
 * the current day. RowColor depends on ItemAdjustment.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.InventoryAdjustments
{
    public class InventoryDetailGridRowV3 : NotifyPropertyChanged
    {

        private decimal _sizingPiece;
        private int _sizingBox;
        /// <summary>
        /// This starts as an empty list, so MeasureUnits is non-null until it is replaced.
        /// </summary>
        private ICollection<ItemMeasureUnitModel> _measureUnits = new List<ItemMeasureUnitModel>();
        private ItemDamageModel? _item;
        private DateTime? _expirationDate;
        private KeyValuePair? _inventory;

        public Guid InventoryDetailId { get; set; }
        public KeyValuePair? Inventory
        {
            get
            {
                return _inventory;
            }
            set
            {
                _inventory = value;
                OnPropertyChange(this, nameof(Inventory));
            }
        }
        public ICollection<ItemMeasureUnitModel> MeasureUnits
        {
            get
            {
                return _measureUnits;
            }
            set
            {
                _measureUnits = value;
                OnPropertyChange(this, nameof(MeasureUnits));
            }
        }
        public ItemDamageModel? Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                OnPropertyChange(this, nameof(Item));
            }
        }
        public decimal SizingPiece
        {
            get
            {
                // Each read passes the stored value through TrimDecimal; the setter keeps the raw
                // value.
                return _sizingPiece.TrimDecimal();
            }
            set
            {
                _sizingPiece = value;
                OnPropertyChange(this, nameof(SizingPiece));
            }
        }
        public int SizingBox
        {
            get
            {
                return _sizingBox;
            }
            set
            {
                _sizingBox = value;
                OnPropertyChange(this, nameof(SizingBox));
            }
        }
        public DateTime? ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
                // All three derived properties are notified because each one is computed from this
                // date.
                OnPropertyChange(this, nameof(StrExpirationDate));
                OnPropertyChange(this, nameof(IsExpired));
                OnPropertyChange(this, nameof(IsNearExpiry));
            }
        }
        /// <summary>
        /// For example, ItemAdjustment 2 gives #9CD291, while 0 or any negative value gives
        /// #FFFFFF.
        /// </summary>
        public string RowColor => ItemAdjustment > 0 ? "#9CD291" : "#FFFFFF";
        /// <summary>
        /// This returns the same constant for every row, whatever the row's data.
        /// </summary>
        public string SelectedRowColor => "#2ACCF9";

        public string StrExpirationDate
        {
            get
            {
                if (ExpirationDate.HasValue)
                {
                    return ExpirationDate.Value.ToShortDateString();
                }

                // Without a date, the text comes from the localization source under the key
                // NoneLabel.
                return TranslationSource.Instance["NoneLabel"];
            }
        }


        public bool IsExpired
        {
            get
            {
                // Only calendar days are compared, so a date of yesterday is expired, while
                // today's date is not, whatever the time of day.
                if (ExpirationDate.HasValue)
                    return ExpirationDate.Value.Date < DateTime.Now.Date;

                return false;
            }
        }

        public bool IsNearExpiry
        {
            get
            {
                // Expired dates are excluded first; from today up to 30 days ahead counts as near
                // expiry, so 30 days ahead gives true and 31 gives false.
                if (ExpirationDate.HasValue && !IsExpired)
                    return ExpirationDate.Value.Date <= DateTime.Now.Date.AddDays(30);

                // A missing date is never treated as near expiry.
                return false;
            }
        }

        /// <summary>
        /// This can be set only within the assembly, and RowColor reads it on every access.
        /// </summary>
        public int ItemAdjustment { get; internal set; }
    }
}
