/*
 * Provides one bindable grid row of inventory detail data, made up of an inventory key pair,
 * measure units, an item, piece and box sizing, and an optional expiration date. Each settable
 * property stores into its backing field and raises a property change. StrExpirationDate and
 * RowColor are read-only values computed on every read, from the date and from ItemAdjustment.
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
    public class InventoryDetailGridRowV2 : NotifyPropertyChanged
    {

        private decimal _sizingPiece;
        private int _sizingBox;
        /// <summary>
        /// This starts as an empty list, so MeasureUnits is never null until a caller assigns one.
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
                // Each read passes the stored value through TrimDecimal, while the setter keeps
                // the raw value.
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
                // The change is raised for StrExpirationDate, the formatted text computed from
                // this field.
                OnPropertyChange(this, nameof(StrExpirationDate));
            }
        }
        /// <summary>
        /// A positive adjustment selects the first color string; for example, ItemAdjustment 3
        /// gives #9CD291, while 0 or -2 gives #FFFFFF.
        /// </summary>
        public string RowColor => ItemAdjustment > 0 ? "#9CD291" : "#FFFFFF";

        public string StrExpirationDate
        {
            get
            {
                if (ExpirationDate.HasValue)
                {
                    return ExpirationDate.Value.ToShortDateString();
                }

                // Without a date, the text comes from the localization source under the key
                // NoneText.
                return TranslationSource.Instance["NoneText"];
            }
        }

        /// <summary>
        /// This can be set only within the assembly, and RowColor reads it on each access.
        /// </summary>
        public int ItemAdjustment { get; internal set; }
    }
}
