/*
 * One line of a sales invoice. It holds an item measure unit, quantity, unit price, line total,
 * its own reduction, an invoice percentage reduction value and a net value. It also carries a set
 * of SalesDetailLocation entries and an optional ForeignPrice. All amounts are stored as the
 * caller gives them, and none is recomputed here from the others.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities.SalesInvoices
{
    public class SalesInvoiceDetail
    {
        /// <summary>
        /// Unlike the other properties it has a public setter, and the constructor assigns the
        /// caller's collection object itself.
        /// </summary>
        public ICollection<SalesDetailLocation> SalesDetailLocations { get; set; } = new HashSet<SalesDetailLocation>();
        private SalesInvoiceDetail() { }

        public SalesInvoiceDetail(
            Guid itemMeasureUnitId,
            decimal quantity,
            decimal price,
            decimal totalPrice,
            decimal reduction,
            decimal invoicePercentageReduction,
            decimal netValue,
            ICollection<SalesDetailLocation> salesDetailLocations)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = quantity;
            Price = price;
            TotalPrice = totalPrice;
            Reduction = reduction;
            InvoicePercentageReduction = invoicePercentageReduction;
            NetValue = netValue;
            SalesDetailLocations = salesDetailLocations;
        }

        public Guid Id { get; private set; }
        public Guid SalesInvoiceId { get; private set; }
        public SalesInvoice SalesInvoice { get; private set; }
        public Guid ItemMeasureUnitId { get; private set; }
        public IxdaLor.ERP.Core.Entities.ItemComponent.ItemMeasureUnit ItemMeasureUnit { get; private set; }
        public decimal Quantity { get; private set; }
        public decimal Price { get; private set; }
        /// <summary>
        /// Optional and set only through SetForeignPrice; neither the constructor nor Modify
        /// touches it.
        /// </summary>
        public decimal? ForeignPrice { get; private set; }
        public void SetForeignPrice(decimal? foreignPrice) => ForeignPrice = foreignPrice;
        public decimal TotalPrice { get; private set; }
        public decimal Reduction { get; private set; }
        public decimal InvoicePercentageReduction { get; private set; }
        public decimal NetValue { get; private set; }

        /// <summary>
        /// Copies the edited amounts from the model and takes the unit id separately. ForeignPrice
        /// and SalesDetailLocations are left unchanged.
        /// </summary>
        public void Modify(EditModel model, Guid itemMeasureUnitId)
        {
            ItemMeasureUnitId = itemMeasureUnitId;
            Quantity = model.Quantity;
            Price = model.Price;
            TotalPrice = model.TotalPrice;
            Reduction = model.Reduction;
            InvoicePercentageReduction = model.InvoicePercentageReduction;
            NetValue = model.NetValue;
        }
    }
}
