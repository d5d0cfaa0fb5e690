/*
 * Holds one editable grid row of a damage entry that compares a counted stock quantity with a
 * recorded old quantity, both split into boxes and pieces. The count is SizingBox boxes of
 * SizingBoxMeasureUnitQuantity pieces each plus SizingPiece loose pieces. Difference subtracts
 * OldQuantity from that count. The read-only Box and Piece properties split OldQuantity and
 * Difference back into whole boxes and leftover pieces. The derived values have no setters, so
 * each input setter raises a change notification for every derived value it feeds, which is how
 * bound cells refresh.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemDamages
{
    public class ItemDamageDetailGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// Item, Inventory and the id properties are plain auto-properties that raise no change
        /// notification, so assigning them after the row is bound does not by itself refresh the
        /// grid.
        /// </summary>
        public IxdaLor.ERP.Core.Shared.KeyValuePair Item { get; set; }
        public IxdaLor.ERP.Core.Shared.KeyValuePair Inventory { get; set; }
        public Guid InventoryId { get; set; }
        private decimal _sizingPiece;
        public decimal SizingPiece
        {
            get { return _sizingPiece.TrimDecimal(); }
            set
            {
                _sizingPiece = value;
                // The three Difference properties are raised because each is computed from this
                // value; OldQuantityBox and OldQuantityPiece do not read it, so they are not
                // raised.
                OnPropertyChange(this, nameof(SizingPiece));
                OnPropertyChange(this, nameof(Difference));
                OnPropertyChange(this, nameof(DifferenceBox));
                OnPropertyChange(this, nameof(DifferencePiece));
            }
        }
        private decimal _sizingBox;
        public decimal SizingBox
        {
            get { return _sizingBox.TrimDecimal(); }
            set
            {
                _sizingBox = value;
                OnPropertyChange(this, nameof(SizingBox));
                OnPropertyChange(this, nameof(Difference));
                OnPropertyChange(this, nameof(DifferenceBox));
                OnPropertyChange(this, nameof(DifferencePiece));
            }
        }
        private decimal _oldQuantity;
        public decimal OldQuantity
        {
            get { return _oldQuantity.TrimDecimal(); }
            set
            {
                // OldQuantity feeds both splits, so every Box and Piece property is raised along
                // with Difference.
                _oldQuantity = value;
                OnPropertyChange(this, nameof(OldQuantity));
                OnPropertyChange(this, nameof(Difference));
                OnPropertyChange(this, nameof(OldQuantityBox));
                OnPropertyChange(this, nameof(OldQuantityPiece));
                OnPropertyChange(this, nameof(DifferenceBox));
                OnPropertyChange(this, nameof(DifferencePiece));
            }
        }
        /// <summary>
        /// Pieces per box and the divisor of every box and piece split; unlike the other inputs,
        /// its getter does not pass the value through TrimDecimal.
        /// </summary>
        private decimal _sizingBoxMeasureUnitQuantity;
        public decimal SizingBoxMeasureUnitQuantity
        {
            get { return _sizingBoxMeasureUnitQuantity; }
            set
            {
                _sizingBoxMeasureUnitQuantity = value;
                OnPropertyChange(this, nameof(SizingBoxMeasureUnitQuantity));
                // Changing the box size changes both the count and both splits, so Difference and
                // all four Box and Piece properties are raised.
                OnPropertyChange(this, nameof(Difference));
                OnPropertyChange(this, nameof(OldQuantityBox));
                OnPropertyChange(this, nameof(OldQuantityPiece));
                OnPropertyChange(this, nameof(DifferenceBox));
                OnPropertyChange(this, nameof(DifferencePiece));
            }
        }
        public decimal Difference
        {
            get
            {
                // Example: 2 boxes of 12 plus 3 pieces counts 27, and with OldQuantity 20 the
                // difference is 7; a count below OldQuantity gives a negative difference.
                var iventoryQuantity = (SizingBox * SizingBoxMeasureUnitQuantity) + SizingPiece;
                return (iventoryQuantity - OldQuantity).TrimDecimal();
            }
        }

        public decimal OldQuantityBox
        {
            get
            {
                // A zero or negative box size means no box split is possible, so the box count is
                // 0 and OldQuantityPiece reports all of OldQuantity; the check also keeps the
                // division and remainder below from dividing by zero.
                if (SizingBoxMeasureUnitQuantity <= 0)
                {
                    return 0;
                }
                // Example: OldQuantity 20 at 12 per box gives Floor(1.66...) = 1 box, and
                // OldQuantityPiece gives 20 % 12 = 8 pieces, so 1 * 12 + 8 gives back 20.
                return Math.Floor(OldQuantity / SizingBoxMeasureUnitQuantity).TrimDecimal();
            }
        }
        public decimal OldQuantityPiece
        {
            get
            {
                if (SizingBoxMeasureUnitQuantity <= 0)
                {
                    return OldQuantity.TrimDecimal();
                }
                return (OldQuantity % SizingBoxMeasureUnitQuantity).TrimDecimal();
            }
        }
        /// <summary>
        /// Math.Truncate rounds toward zero, so a shortfall of -5 at 12 per box gives 0 boxes
        /// rather than -1.
        /// </summary>
        public decimal DifferenceBox
        {
            get
            {
                var difference = Difference;
                // With a zero difference this returns 0 early. Otherwise the same 0 would come
                // from Truncate anyway.
                if (SizingBoxMeasureUnitQuantity <= 0 || difference == 0)
                {
                    return 0;
                }
                // Example: a surplus of 27 at 12 per box gives Truncate(2.25) = 2 boxes, and
                // DifferencePiece gives 27 % 12 = 3 pieces.
                return Math.Truncate(difference / SizingBoxMeasureUnitQuantity).TrimDecimal();
            }
        }
        /// <summary>
        /// Decimal % keeps the sign of the dividend, so -5 at 12 per box gives -5. This pairs
        /// with the truncated box count of 0, because 0 * 12 + -5 is -5.
        /// </summary>
        public decimal DifferencePiece
        {
            get
            {
                var difference = Difference;
                // As in DifferenceBox, a non-positive box size sends the whole difference to
                // pieces, which matches the box count of 0 reported there.
                if (SizingBoxMeasureUnitQuantity <= 0)
                {
                    return difference.TrimDecimal();
                }
                return (difference % SizingBoxMeasureUnitQuantity).TrimDecimal();
            }
        }
        public Guid InventoryDetailId { get; set; }

        private bool isOneSize;
        public bool IsOneSize
        {
            get { return isOneSize; }
            set
            {
                isOneSize = value;
                OnPropertyChange(this, nameof(IsOneSize));
            }
        }
        /// <summary>
        /// Starts as an empty list, so code can enumerate it or add units without a null check
        /// unless a caller assigns null.
        /// </summary>
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    }
}
