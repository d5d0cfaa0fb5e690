/*
 * Returns a product's id, name, description and ProductId string, with its item output models held
 * in a public field.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Products;
public class OutputModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ProductId { get; set; }
    public List<ItemComponent.Item.OutputModel> Items = new List<ItemComponent.Item.OutputModel>(); 
}
