/*
 * Carries a product's name, barcode, brand, description and three prices, together with its
 * clothing rows, each a full item input starting from an empty list.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Products
{
    public class InputModel
    {
        public string Name { get; set; }
        public string Barcode { get; set; }
        public string Brand { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public decimal ThirdPrice { get; set; }
        public decimal SecondPrice { get; set; }

        public List<ClotheInputModel> ItemsRows { get; set; } = new List<ClotheInputModel>();

    }
}
