/*
 * Holds one item movement row for a grid: the item, date, quantity with stock before and after,
 * unit, target account, operation number, movement type and value. Setters store the raw value and
 * raise a change notification, the decimal getters trim on read, and two read-only string
 * properties build display text from the date and the movement type.
 */
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Extension;
using System;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.ItemMovements
{
    public class ItemMovementGridRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        private int _itemNumber;
        public int ItemNumber
        {
            get { return _itemNumber; }
            set { _itemNumber = value; OnPropertyChange(this, "ItemNumber"); }
        }
        private string _itemName;
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; OnPropertyChange(this, "ItemName"); }
        }
        private DateTime _date;

        public DateTime Date
        {
            get { return _date; }
            // Raises the notification for StrDate rather than Date, so a column bound to StrDate
            // reformats whenever the date is set.
            set { _date = value; OnPropertyChange(this, nameof(StrDate)); }
        }
        /// <summary>
        /// Uses the current culture's short date pattern, so the text depends on the machine's
        /// regional settings.
        /// </summary>
        public string StrDate
        {
            get { return Date.ToShortDateString(); }
        }

        private decimal _quantity;
        public decimal Quantity
        {
            // The field keeps the value as assigned, and TrimDecimal is applied on every read.
            get { return _quantity.TrimDecimal(); }
            set { _quantity = value; OnPropertyChange(this, "Quantity"); }
        }
        private string _measureUnitName;
        public string MeasureUnitName
        {
            get { return _measureUnitName; }
            set { _measureUnitName = value; OnPropertyChange(this, "MeasureUnitName"); }
        }
        private string _targetAccountName;
        public string TargetAccountName
        {
            get { return _targetAccountName; }
            set { _targetAccountName = value; OnPropertyChange(this, "TargetAccountName"); }
        }
        private int _operationNumber;
        public int OperationNumber
        {
            get { return _operationNumber; }
            set { _operationNumber = value; OnPropertyChange(this, "OperationNumber"); }
        }

        private ItemMovementType _itemMovementType;
        public ItemMovementType ItemMovementType
        {
            get { return _itemMovementType; }
            set { _itemMovementType = value; OnPropertyChange(this, "ItemMovementType"); }
        }
        /// <summary>
        /// A type of None maps to Messages.EmptyString, and any other type maps to its
        /// DisplayName().
        /// </summary>
        public string StrItemMovementType
        {
            get
            {
                return _itemMovementType == ItemMovementType.None ? Core.Resources.Messages.EmptyString : ItemMovementType.DisplayName();
            }
        }

        private decimal _value;
        public decimal Value
        {
            // Like Quantity, the value is trimmed on read while the field keeps the value as
            // assigned.
            get { return _value.TrimDecimal(); }
            set { _value = value; OnPropertyChange(this, "Value"); }
        }

        private decimal? _quantityBefore;
        public decimal? QuantityBefore
        {
            // The null-conditional leaves a missing before-quantity as null instead of calling
            // TrimDecimal, so only a present value is trimmed.
            get { return _quantityBefore?.TrimDecimal(); }
            set { _quantityBefore = value; OnPropertyChange(this, "QuantityBefore"); }
        }
        private decimal? _quantityAfter;
        public decimal? QuantityAfter
        {
            // Same as QuantityBefore: null stays null, and a present after-quantity is trimmed on
            // read.
            get { return _quantityAfter?.TrimDecimal(); }
            set { _quantityAfter = value; OnPropertyChange(this, "QuantityAfter"); }
        }
    }
}
