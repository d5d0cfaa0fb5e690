/*
 * Represents one inventory lot of an item: its remaining quantity, per-unit cost figures, expiry
 * date and state, and the purchase, manufacturing, movement or damage line it is linked to. Four
 * constructors cover the origins: a general one with an explicit source, one tied to a
 * manufacturing detail, and two tied to a purchase invoice line, by object or by id. After
 * creation, quantity and cost change through simple setter-style methods. Only UpdatePurchasePrice
 * reaches outside the lot, into the linked item.
 */
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;

namespace IxdaLor.ERP.Core.Entities.InventoryDetails;

public class InventoryDetail
{
    public const int ItemNameMaxLength = 400;

   public Guid Id { get;  private set; }
   public Guid InventoryId { get;  private set; }
   public Inventory Inventory { get; private set; }
   public Guid ItemId { get;  private set; }
   public ItemComponent.Item Item { get; private set; }
   public string ItemName { get; private set; }
   /// <summary>
   /// Returns true exactly when SetItemName would cut the name: null or up to 400 characters gives
   /// false, and 401 or more gives true.
   /// </summary>
   public static bool IsSortKeyTruncated(string itemName) => itemName is not null && itemName.Length > ItemNameMaxLength;
   /// <summary>
   /// Names longer than ItemNameMaxLength are cut to their first 400 characters; a 450-character
   /// name, for example, is stored as characters 0 through 399. Null and shorter names are stored
   /// unchanged.
   /// </summary>
   public void SetItemName(string itemName) => ItemName = itemName is not null && itemName.Length > ItemNameMaxLength
       ? itemName.Substring(0, ItemNameMaxLength) : itemName;
   public decimal AvailableQuantity { get;  private set; }
   public decimal PurchasePrice { get;  private set; }
   public decimal PurchaseExpenses { get; private set; }
   public DateTime? ItemExpiryDate { get; private set; }
   public ItemState State { get; private set; }
   public Guid? PurchaseInvoicedetailId { get;  private set; }
   public PurchaseInvoices.PurchaseInvoicedetail PurchaseInvoicedetail { get; private set; }
   public Guid? ManufacturingDetailId { get;  private set; }
   public ManufacturingProcesses.ManufacturingDetail ManufacturingDetail { get; private set; }
   public Guid? InventoryMovementDetailId { get;  private set; }
   public InventoryMovementDetails.InventoryMovementDetail InventoryMovementDetail { get; private set; }
   public Guid? ItemDamageDetailId { get;  private set; }
   public ItemDamageDetails.ItemDamageDetail ItemDamageDetail { get; private set; }
   public InventorySource Source { get;  private set; }
   /// <summary>
   /// Only the first constructor sets this; the others leave it null.
   /// </summary>
   public decimal? OriginalCostBasis { get; private set; }
   public decimal PurchaseOutReduction { get; private set; }
   public byte[] RowVersion { get; private set; }

    /// <summary>
    /// Both collections start empty, so a new lot exposes no null collections.
    /// </summary>
    public ICollection<Core.Entities.SalesInvoices.SalesDetailLocation> SalesDetailLocations { get;  private set; } = new HashSet<SalesInvoices.SalesDetailLocation>();
    public ICollection<ManufacturingProcesses.ManufacturingDetailLocation> ManufacturingDetailLocations { get; private set; } = new HashSet<ManufacturingProcesses.ManufacturingDetailLocation>();

    private InventoryDetail() { }
    /// <summary>
    /// The general constructor: Source defaults to Purchase, and no purchase, manufacturing,
    /// movement or damage link is set, only the item id.
    /// </summary>
    public InventoryDetail(Inventory inventory, Guid itemId, decimal availableQuantity, decimal purchasePrice, decimal purchaseExpenses, DateTime? itemExpiryDate, ItemState state, decimal purchaseOutReduction, InventorySource source = InventorySource.Purchase, decimal? originalCostBasis = null)
    {
        Inventory = inventory;
        ItemId = itemId;
        AvailableQuantity = availableQuantity;
        PurchasePrice = purchasePrice;
        PurchaseExpenses = purchaseExpenses;
        ItemExpiryDate = itemExpiryDate;
        State = state;
        PurchaseOutReduction = purchaseOutReduction;
        Source = source;
        OriginalCostBasis = originalCostBasis;
    }
    public InventoryDetail(Inventory inventory, Guid itemId, decimal availableQuantity, decimal purchasePrice, decimal purchaseExpenses, DateTime? itemExpiryDate, ItemState state, decimal purchaseOutReduction, ManufacturingProcesses.ManufacturingDetail manufacturingDetail)
    {
        Inventory = inventory;
        ItemId = itemId;
        ManufacturingDetail = manufacturingDetail;
        // The id is copied from the detail when one is given. A null detail gives a null id, but
        // Source is still set to Manufacturing.
        ManufacturingDetailId = manufacturingDetail?.Id;
        AvailableQuantity = availableQuantity;
        PurchasePrice = purchasePrice;
        PurchaseExpenses = purchaseExpenses;
        ItemExpiryDate = itemExpiryDate;
        State = state;
        PurchaseOutReduction = purchaseOutReduction;
        Source = InventorySource.Manufacturing;
    }

    public InventoryDetail(Inventory inventory , Guid itemId, PurchaseInvoices.PurchaseInvoicedetail purchaseInvoicedetail, decimal availableQuantity, decimal purchasePrice, decimal purchaseExpenses, DateTime? itemExpiryDate, ItemState state, decimal purchaseOutReduction)
    {
        Inventory = inventory;
        ItemId = itemId;
        PurchaseInvoicedetail = purchaseInvoicedetail;
        // Works the same way as the manufacturing constructor: the id follows the passed line, and
        // Source is fixed to Purchase.
        PurchaseInvoicedetailId = purchaseInvoicedetail?.Id;
        AvailableQuantity = availableQuantity;
        PurchasePrice = purchasePrice;
        PurchaseExpenses = purchaseExpenses;
        ItemExpiryDate = itemExpiryDate;
        State = state;
        PurchaseOutReduction = purchaseOutReduction;
        Source = InventorySource.Purchase;
    }
    /// <summary>
    /// Links the purchase line by id only and leaves the navigation null. It does not assign
    /// Source, so Source keeps the enum's default value.
    /// </summary>
    public InventoryDetail(Inventory inventory, Guid itemId, Guid? purchaseInvoicedetailId, decimal availableQuantity, decimal purchasePrice, decimal purchaseExpenses, DateTime? itemExpiryDate, ItemState state, decimal purchaseOutReduction)
    {
        Inventory = inventory;
        ItemId = itemId;
        PurchaseInvoicedetailId = purchaseInvoicedetailId;
        AvailableQuantity = availableQuantity;
        PurchasePrice = purchasePrice;
        PurchaseExpenses = purchaseExpenses;
        ItemExpiryDate = itemExpiryDate;
        State = state;
        PurchaseOutReduction = purchaseOutReduction;
    }

    /// <summary>
    /// For example, with 10 available, DecrementQuantity(4) leaves 6, and InecrementQuantity(4)
    /// brings it back to 10.
    /// </summary>
    public void DecrementQuantity(decimal quantity)
    {
        AvailableQuantity -= quantity;
    }
    public void InecrementQuantity(decimal quantity) 
    {
        AvailableQuantity += quantity;
    }
    /// <summary>
    /// Besides updating this lot, it records the price on the linked Item through
    /// ModifyLastPurchasePrice, so Item must be loaded. ModifyCost changes only this lot.
    /// </summary>
    public void UpdatePurchasePrice(decimal newPrice)
    {
        PurchasePrice = newPrice;
        Item.ModifyLastPurchasePrice(newPrice);
    }
    /// <summary>
    /// Sets the quantity outright, like UpdateQuantity, instead of adjusting it as
    /// DecrementQuantity does.
    /// </summary>
    public void Modify(decimal availableQuantity)
    {
        AvailableQuantity = availableQuantity;
    }

    /// <summary>
    /// Accepts null, which clears the expiry date; ModifyExpiryDate takes a non-nullable date and
    /// cannot clear it.
    /// </summary>
    public void Modify(DateTime? dateTime)
    {
        ItemExpiryDate = dateTime;
    }
    public void ModifyCost(decimal newPrice)
    {
        PurchasePrice = newPrice;
    }

    /// <summary>
    /// Updates this lot's per-unit purchase cost and per-unit purchase-out reduction.
    /// Pure data write.
    /// </summary>
    public void UpdateCost(decimal purchasePrice, decimal purchaseOutReduction)
    {
        PurchasePrice = purchasePrice;
        PurchaseOutReduction = purchaseOutReduction;
    }

    /// <summary>
    /// Updates the current remaining quantity of this lot. Pure data write.
    /// </summary>
    public void UpdateQuantity(decimal quantity)
    {
        AvailableQuantity = quantity;
    }

    /// <summary>
    /// Re-points this lot's provenance to a new <see cref="InventorySource"/> without touching
    /// quantity or cost. Pure data write.
    /// </summary>
    public void UpdateSource(InventorySource source)
    {
        Source = source;
    }

    /// <summary>Links an existing ManufacturingDetail to this lot and marks it as manufactured.</summary>
    public void LinkToManufacturingDetail(ManufacturingProcesses.ManufacturingDetail manufacturingDetail)
    {
        ManufacturingDetail = manufacturingDetail;
        ManufacturingDetailId = manufacturingDetail?.Id;
        Source = InventorySource.Manufacturing;
    }

    /// <summary>
    /// Overwrites the inventory, item, quantity, price, expiry, state and reduction.
    /// PurchaseExpenses, Source, OriginalCostBasis and all origin links stay as they were.
    /// </summary>
    public void Modify(Inventory inventory ,Guid itemId, decimal availableQuantity, decimal purchasePrice, DateTime? itemExpiryDate, ItemState state, decimal purchaseOutReduction)
    {
        Inventory = inventory;
        ItemId = itemId;
        AvailableQuantity = availableQuantity;
        PurchasePrice = purchasePrice;
        ItemExpiryDate = itemExpiryDate;
        State = state;
        PurchaseOutReduction = purchaseOutReduction;

    }
    public void ModifyExpiryDate(DateTime newExpiryDate)
    {
        ItemExpiryDate = newExpiryDate;
    }

}
