/*
 * Bindable row for one purchase invoice detail line. It holds the item, the chosen measure unit
 * with its list of options, the quantity, the unit price and the totals, plus ids that link it to
 * the invoice and its detail record. Each setter stores the value and then raises a change
 * notification named with nameof, so renaming a property keeps its notification in step.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extension;
using System;
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases
{
    public class PurchaseDetailGridrow : NotifyPropertyChanged
    {
        public PurchaseDetailGridrow()
        {
        }

        /// <summary>
        /// A plain auto-property: unlike the other members, it raises no change notification when
        /// set.
        /// </summary>
        public Guid Id { get; set; }
        private Guid _purchaseInvoiceDetailId;
        public Guid PurchaseInvoiceDetailId
        {
            get => _purchaseInvoiceDetailId;
            set
            {
                _purchaseInvoiceDetailId = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceDetailId));
            }
        }
        private ItemMeasureUnitModel _measureUnit;
        /// <summary>
        /// Starts as an empty list, so a bound selector gets a non-null source before any units are
        /// assigned. Replacing the collection raises MeasureUnits, but adding items to the list
        /// raises nothing.
        /// </summary>
        private ICollection<ItemMeasureUnitModel> _measureUnits = new List<ItemMeasureUnitModel>();
        public ItemMeasureUnitModel MeasureUnit
        {
            get => _measureUnit;
            set
            {
                _measureUnit = value;
                OnPropertyChange(this, nameof(MeasureUnit));
            }
        }
        public ICollection<ItemMeasureUnitModel> MeasureUnits
        {
            get => _measureUnits; set
            {
                _measureUnits = value;
                OnPropertyChange(this, nameof(MeasureUnits));
            }
        }
        private KeyValuePair _item;
        public KeyValuePair Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChange(this, nameof(Item));
            }
        }
        private decimal _quantity;
        public decimal Quantity
        {
            // The getter passes the stored quantity through TrimDecimal on each read, while the
            // field keeps the value exactly as it was set.
            get => _quantity.TrimDecimal(); set
            {
                _quantity = value;
                OnPropertyChange(this, nameof(Quantity));
            }
        }
        private decimal _price;
        public decimal Price
        {
            get => _price; set
            {
                _price = value;
                OnPropertyChange(this, nameof(Price));
            }
        }
        /// <summary>
        /// Stored as given: this class does not derive it from Quantity and Price.
        /// </summary>
        private decimal _totelPrice;
        public decimal TotelPrice
        {
            get => _totelPrice; set
            {
                _totelPrice = value;
                OnPropertyChange(this, nameof(TotelPrice));
            }
        }
        private Guid _purchaseInvoicelId;
        public Guid PurchaseInvoiceId
        {
            get => _purchaseInvoicelId;
            set
            {
                _purchaseInvoicelId = value;
                OnPropertyChange(this, nameof(PurchaseInvoiceId));
            }
        }
        /// <summary>
        /// A second total, stored and notified in the same way as TotelPrice. Nothing in this class
        /// links the two.
        /// </summary>
        private decimal _totelPriceLiby;
        public decimal TotelPriceLiby
        {
            get => _totelPriceLiby;
            set
            {
                _totelPriceLiby = value;
                OnPropertyChange(this, nameof(TotelPriceLiby));
            }
        }
    }
}
