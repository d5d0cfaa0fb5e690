/*
 * Holds the summary fields of one item for a list, with the category given by name rather than by
 * id.
 */
using IxdaLor.ERP.Core.Models.Enum;
using System;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class IndexModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int Number { get; set; }
    public string Country { get; set; }
    public SizeLevel Sizelevel { get; set; }
    public string CategoryName { get; set; }
    public string Tariff { get; set; }
    public bool IsSizing {get;set;}
}
