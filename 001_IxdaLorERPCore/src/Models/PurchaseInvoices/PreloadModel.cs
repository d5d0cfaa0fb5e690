using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Data loaded before the purchase invoice form opens.
    /// </summary>
    public class PreloadModel
    {
        public ICollection<KeyValuePair> Accounts { get; set; } = [];
        public IEnumerable<CustomModel> PaymentMethods { get; set; } = [];
        public ICollection<Currencies.OutputModel> Currencies { get; set; } = [];
        public ICollection<KeyValuePair> Inventorys { get; set; } = [];

        /// <summary>
        /// Highest invoice number already used, so the form can offer the next one.
        /// </summary>
        public int LastInvoiceNumber { get; set; }
    }
}
