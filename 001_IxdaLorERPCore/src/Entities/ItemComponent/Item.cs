/*
 * A stock item with its naming, shipping and customs data, alert settings, optional locker and
 * origin-number links, and the collections of measure units, inventory rows, movement lines,
 * damage lines, and group and menu entries that reference it. It can be built by a full
 * constructor or by a short one. The short one copies the name into ProductName and leaves most
 * other fields at their defaults. Two Modify overloads rewrite most fields at once; only one of
 * them also replaces the measure units and Sizelevel. The ModifyLastPurchasePrice overloads push a
 * purchase price to every measure unit, and the price each unit gets depends on whether it holds
 * one piece.
 */
using IxdaLor.ERP.Core.Domains.ItemComponent;
using IxdaLor.ERP.Core.Entities.FastMenusItems;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Entities.Lockers;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;

namespace IxdaLor.ERP.Core.Entities.ItemComponent
{
    public class Item : AggregateRoot
    {

        public ICollection<ItemMeasureUnit> ItemMeasureUnits { get; private set; } = new HashSet<ItemMeasureUnit>();
        /// <summary>
        /// Unlike the other collections, this one has a public setter, so callers may replace the
        /// whole set.
        /// </summary>
        public ICollection<InventoryDetail> InventoryDetails { get; set; } = new HashSet<InventoryDetail>();
        public ICollection<InventoryMovementDetail> InventoryMovementDetails { get; private set; } = new HashSet<InventoryMovementDetail>();
        public ICollection<ItemDamageDetail> ItemDamageDetails { get; private set; } = new HashSet<ItemDamageDetail>();

        public ICollection<ItemGroupItem> ItemGroupItems { get; private set; } = new HashSet<ItemGroupItem>();

        public ICollection<FastMenuItem> FastMenuItems { get; private set; } = new HashSet<FastMenuItem>();

        public ICollection<ItemIdentifier> ItemIds { get; private set; } = new HashSet<ItemIdentifier>();

        private Item()
        {

        }

        /// <summary>
        /// IsDeleted is set to false explicitly. When not passed, ItemColor, ItemSize and ItemType
        /// default to None and ItemStatus defaults to FinishedProduct. Id, CategoryId, LockerId and
        /// OrigenNumberId are not assigned; only the navigation objects are.
        /// </summary>
        public Item(string name, string productName, string country, float weightbox, int boxescontainer20, int boxescontainer40, byte[] image, string tariff, int minimumQuantity, int boxesBalaita, ICollection<ItemMeasureUnit> itemMeasureUnits, Category category, int itemNumber, int numberAlarmDays, Models.Enum.SizeLevel sizelevel, bool alertInPurchase, bool isSizing, bool alertInSales, Locker locker, OrigenNumber origenNumber, Models.Enum.Clothes.ItemColor itemColor = Models.Enum.Clothes.ItemColor.None, Models.Enum.Clothes.ItemSize itemSize = Models.Enum.Clothes.ItemSize.None, Models.Enum.ItemType itemType = Models.Enum.ItemType.None, Models.Enum.ItemStatus itemStatus = Models.Enum.ItemStatus.FinishedProduct)
        {
            // The passed collection becomes ItemMeasureUnits itself and replaces the empty
            // HashSet.
            ItemMeasureUnits = itemMeasureUnits;
            Name = name;
            ProductName = productName;
            Country = country;
            Weightbox = weightbox;
            Boxescontainer20 = boxescontainer20;
            Boxescontainer40 = boxescontainer40;
            Image = image;
            Tariff = tariff;
            MinimumQuantity = minimumQuantity;
            BoxesBalaita = boxesBalaita;
            Category = category;
            ItemNumber = itemNumber;
            NumberAlarmDays = numberAlarmDays;
            Sizelevel = sizelevel;
            IsDeleted = false;
            AlertInPurchase = alertInPurchase;
            IsSizing = isSizing;
            AlertInSales = alertInSales;
            Locker = locker;
            OrigenNumber = origenNumber;
            ItemColor = itemColor;
            ItemSize = itemSize;
            ItemType = itemType;
            ItemStatus = itemStatus;

        }

        /// <summary>
        /// ProductName is a copy of name. Country, Tariff, Image, the numbers and the flags stay at
        /// their type defaults. ItemStatus keeps its zero value rather than the FinishedProduct
        /// default of the full constructor.
        /// </summary>
        public Item(string name, Category category, int itemNumber, Models.Enum.SizeLevel sizelevel, ICollection<ItemMeasureUnit> itemMeasureUnits)
        {

            Name = name;
            ProductName = name;
            Category = category;
            ItemNumber = itemNumber;
            Sizelevel = sizelevel;
            ItemMeasureUnits = itemMeasureUnits;

        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string NameLower { get; private set; }
        public string ProductName { get; private set; }
        public string? EnglishName { get; private set; }
        /// <summary>
        /// Null or whitespace input clears EnglishName to null. Other input is stored trimmed, so "
        /// Rice " becomes "Rice".
        /// </summary>
        public void SetEnglishName(string? englishName)
        {
            EnglishName = string.IsNullOrWhiteSpace(englishName) ? null : englishName.Trim();
        }
        public string Country { get; private set; }
        public float Weightbox { get; private set; }
        public int Boxescontainer20 { get; private set; }
        public int Boxescontainer40 { get; private set; }
        public byte[]? Image { get; private set; }
        public string Tariff { get; private set; }
        public int MinimumQuantity { get; private set; }
        public int BoxesBalaita { get; private set; }
        public Models.Enum.SizeLevel Sizelevel { get; private set; }

        /// <summary>
        /// نمط الترقيم
        /// </summary>
        public int ItemNumber { get; private set; }
        public Guid CategoryId { get; private set; }
        public Category Category { get; private set; }
        /// <summary>
        /// عدد ايام التنبيه
        /// </summary>
        public int NumberAlarmDays { get; private set; }
        public bool AlertInPurchase { get; private set; }
        public bool AlertInSales { get; private set; }
        public bool IsSizing { get; private set; }

        public Guid? LockerId { get; private set; }
        public Locker? Locker { get; private set; }

        public Guid? OrigenNumberId { get; private set; }
        public OrigenNumber? OrigenNumber { get; private set; }
        /// <summary>
        /// ProductId, Product, ItemColor, ItemSize and ItemType have public setters, and no Modify
        /// overload writes them, so they change only through direct assignment.
        /// </summary>
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public Models.Enum.Clothes.ItemColor ItemColor { get; set; }
        public Models.Enum.Clothes.ItemSize ItemSize { get; set; }
        public Models.Enum.ItemType ItemType { get; set; }
        public Models.Enum.ItemStatus ItemStatus { get; private set; }
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// Replaces ItemMeasureUnits with the passed collection and overwrites Sizelevel. Neither
        /// overload touches ProductName. Because itemStatus falls back to FinishedProduct, a call
        /// that omits it resets the status.
        /// </summary>
        public void Modify(string name, string country, float weightbox, int boxescontainer20, int boxescontainer40, byte[] image, string tariff, int minimumQuantity, int boxesBalaita, ICollection<ItemMeasureUnit> itemMeasureUnits, Category category, int itemNumber, Models.Enum.SizeLevel sizelevel, int numberAlarmDays, bool alertInPurchase, bool isSizing, bool alertInSales, Locker locker, OrigenNumber origenNumber, Models.Enum.ItemStatus itemStatus = Models.Enum.ItemStatus.FinishedProduct)
        {
            ItemMeasureUnits = itemMeasureUnits;
            Name = name;
            Country = country;
            Weightbox = weightbox;
            Boxescontainer20 = boxescontainer20;
            Boxescontainer40 = boxescontainer40;
            Image = image;
            Tariff = tariff;
            MinimumQuantity = minimumQuantity;
            BoxesBalaita = boxesBalaita;
            Category = category;
            ItemNumber = itemNumber;
            Sizelevel = sizelevel;
            NumberAlarmDays = numberAlarmDays;
            AlertInPurchase = alertInPurchase;
            IsSizing = isSizing;
            AlertInSales = alertInSales;
            Locker = locker;
            OrigenNumber = origenNumber;
            ItemStatus = itemStatus;

        }

        /// <summary>
        /// Writes the same fields as the other overload, except the measure units and Sizelevel,
        /// which it keeps. The parameter named ItemStatus hides the property, so the assignment
        /// needs this.ItemStatus; a call without it resets the status to FinishedProduct.
        /// </summary>
        public void Modify(string name, string country, float weightbox, int boxescontainer20, int boxescontainer40, byte[] image, string tariff, int minimumQuantity, int boxesBalaita, Category category, int itemNumber, int numberAlarmDays, bool alertInPurchase, bool isSizing, bool alertInSales, Locker locker, OrigenNumber origenNumber, Models.Enum.ItemStatus ItemStatus = Models.Enum.ItemStatus.FinishedProduct)
        {
            Name = name;
            Country = country;
            Weightbox = weightbox;
            Boxescontainer20 = boxescontainer20;
            Boxescontainer40 = boxescontainer40;
            Image = image;
            Tariff = tariff;
            MinimumQuantity = minimumQuantity;
            BoxesBalaita = boxesBalaita;
            Category = category;
            ItemNumber = itemNumber;
            NumberAlarmDays = numberAlarmDays;
            AlertInPurchase = alertInPurchase;
            IsSizing = isSizing;
            AlertInSales = alertInSales;
            Locker = locker;
            OrigenNumber = origenNumber;
            this.ItemStatus = ItemStatus;

        }

        public void ModifyItemStatus(Models.Enum.ItemStatus ItemStatus)
        {
            this.ItemStatus = ItemStatus;
        }
        /// <summary>
        /// Only sets the flag. Item has no audit fields to stamp, and no method here clears it
        /// again.
        /// </summary>
        public void Delete()
        {
            IsDeleted = true;
        }

        /// <summary>
        /// A unit whose Quantity is 1 counts as a piece and gets PiesPurchasePrice. Every other
        /// unit gets BoxPurchasePrice unscaled, whatever its size. For example, with prices 2 and
        /// 20, units of 1, 12 and 6 end at 2, 20 and 20. An empty collection changes nothing.
        /// </summary>
        public void ModifyLastPurchasePrice(decimal BoxPurchasePrice, decimal PiesPurchasePrice)
        {
            foreach (var itemMeasureUnit in ItemMeasureUnits)
                if (itemMeasureUnit.Quantity == 1)
                {
                    itemMeasureUnit.ModifyLastPurchasePrice(PiesPurchasePrice);
                }
                else
                {
                    itemMeasureUnit.ModifyLastPurchasePrice(BoxPurchasePrice);
                }

        }
        /// <summary>
        /// Treats the argument as a per-piece price and multiplies it by each unit's Quantity. With
        /// 2.5, a unit of 1 gets 2.5, a unit of 12 gets 30, and a unit of 0 would get 0.
        /// </summary>
        public void ModifyLastPurchasePrice(decimal LastPurchasePrice)
        {
            foreach (var itemMeasureUnit in ItemMeasureUnits)
                if (itemMeasureUnit.Quantity == 1)
                {
                    itemMeasureUnit.ModifyLastPurchasePrice(LastPurchasePrice);
                }
                else
                {
                    itemMeasureUnit.ModifyLastPurchasePrice(LastPurchasePrice * itemMeasureUnit.Quantity);
                }

        }

    }
}
