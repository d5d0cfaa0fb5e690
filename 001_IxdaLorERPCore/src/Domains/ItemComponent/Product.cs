/*
 * Plain product record with a name, barcode, price, brand and a set of items. Every property has a
 * public setter, and the parameterless constructor leaves the string properties null.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Domains.ItemComponent;

public class Product
{
    public Product()
    {
        
    }

    public Product(string name, string barcode, decimal price,string brand,List<Item> items)
    {
        Name = name;
        Barcode = barcode;
        Price = price;
        Brand = brand;
        // Replaces the default empty set with the caller's list reference.
        Items=items;
    }


    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Barcode { get; set; }
    public decimal Price { get; set; }
    public string Brand { get; set; }
    public ICollection<Item> Items { get; set; } = new HashSet<Item>();



}
