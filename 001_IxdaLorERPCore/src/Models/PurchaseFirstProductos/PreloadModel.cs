/*
 * Supplies an accounts key-value pair, payment methods, currencies, inventories, items with
 * measure units and the last invoice number, with the collections starting empty.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseFirstProductos
{
    public class PreloadModel
    {
        /// <summary>
        /// Accounts is a single KeyValuePair, not a list, and it stays null until assigned despite
        /// the plural name.
        /// </summary>
        public KeyValuePair Accounts { get; set; } = null!;

        public IEnumerable<CustomModel> PaymentMethods { get; set; } = [];
        public ICollection<Currencies.OutputModel> Currencies { get; set; } = [];
        public ICollection<KeyValuePair> Inventorys { get; set; } = [];
        public ICollection<MeasureUnitWQuntityModel> Items { get; set; } = [];

        public int LastInvoiceNumber { get; set; }
    }
}
