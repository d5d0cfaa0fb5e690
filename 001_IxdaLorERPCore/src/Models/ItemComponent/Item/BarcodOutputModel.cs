/*
 * Holds an item's name, sizing flag and list of barcodes.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class BarcodOutputModel
{
    public string ItemName;
    public bool IsSizing { get; set; }
    public List<string> Barcodes = new List<string>();
}
