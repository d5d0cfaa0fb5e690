/*
 * Describes one line of a purchase invoice: an item measure unit with quantity, prices,
 * reductions, expenses and an optional expiry date, plus the inventory records tied to it. Values
 * are stored exactly as passed, with no checks and no derived totals. One constructor and the
 * first Modify handle the line values. The other constructor and Modify(List) also set the
 * inventory details, which otherwise start as an empty set.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.PurchaseInvoices;

public class PurchaseInvoicedetail
{
    public Guid Id { get; private set; }
    /// <summary>
    /// PurchaseInvoiceId is not set by the constructors; lines are attached through the invoice's
    /// PurchaseInvoicedetails collection.
    /// </summary>
    public Guid PurchaseInvoiceId { get; private set; }
    public PurchaseInvoice PurchaseInvoice { get; private set; } = default!;
    public Guid ItemMeasureUnitId { get; private set; }
    public ItemMeasureUnit ItemMeasureUnit { get; private set; } = default!;
    public decimal Quantity { get; private set; }
    public decimal TotelReduction { get; private set; }
    public decimal Reduction { get; private set; }
    public decimal TotalExpenses { get; private set; }
    public decimal Price { get; private set; }
    public decimal LibyPrice { get; private set; }
    /// <summary>
    /// ExpiryDate is null when the item has no expiry date.
    /// </summary>
    public DateTime? ExpiryDate { get; private set; }
    public ICollection<InventoryDetail> InventoryDetails { get; private set; }
    = new HashSet<InventoryDetail>();

    private PurchaseInvoicedetail() { }
    /// <summary>
    /// The parameter order differs from the property order: reduction and libyPrice come after
    /// expiryDate, so positional calls must follow this signature exactly.
    /// </summary>
    public PurchaseInvoicedetail(ItemMeasureUnit itemMeasureUnit, decimal quantity, decimal totelReduction, decimal totalExpenses,
                                 decimal price, DateTime? expiryDate, decimal reduction, decimal libyPrice)
    {
        this.ItemMeasureUnit = itemMeasureUnit;
        this.Quantity = quantity;
        this.TotelReduction = totelReduction;
        this.TotalExpenses = totalExpenses;
        this.Price = price;
        this.ExpiryDate = expiryDate;
        this.Reduction = reduction;
        this.LibyPrice = libyPrice;
    }
    public PurchaseInvoicedetail(ItemMeasureUnit itemMeasureUnit, decimal quantity, decimal totelReduction, decimal totalExpenses,
                                 decimal price, DateTime? expiryDate, decimal reduction, decimal libyPrice, List<InventoryDetail> inventoryDetails)
    {
        this.ItemMeasureUnit = itemMeasureUnit;
        this.Quantity = quantity;
        this.TotelReduction = totelReduction;
        this.TotalExpenses = totalExpenses;
        this.Price = price;
        this.ExpiryDate = expiryDate;
        this.Reduction = reduction;
        this.LibyPrice = libyPrice;
        this.InventoryDetails = inventoryDetails;
    }

    /// <summary>
    /// Rewrites the line values but keeps InventoryDetails, so inventory records stay linked after
    /// an edit.
    /// </summary>
    public void Modify(ItemMeasureUnit itemMeasureUnit, decimal quantity, decimal totelReduction, decimal totalExpenses,
                       decimal price, DateTime? expiryDate, decimal reduction, decimal libyPrice)
    {
        this.ItemMeasureUnit = itemMeasureUnit;
        this.Quantity = quantity;
        this.TotelReduction = totelReduction;
        this.TotalExpenses = totalExpenses;
        this.Price = price;
        this.ExpiryDate = expiryDate;
        this.Reduction = reduction;
        this.LibyPrice = libyPrice;
    }
    /// <summary>
    /// Replaces the whole inventory detail collection with the given list object.
    /// </summary>
    public void Modify(List<InventoryDetail> inventoryDetails)
    {
        this.InventoryDetails = inventoryDetails;
    }

}
