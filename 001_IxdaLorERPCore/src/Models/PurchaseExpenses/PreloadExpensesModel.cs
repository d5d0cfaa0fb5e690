/*
 * Supplies currencies, payment methods and inventories as public fields, not properties, each
 * starting empty.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseExpenses
{
    public class PreloadExpensesModel
    { 
        public ICollection<Currencies.OutputModel> Currencies = [];
        public IEnumerable<CustomModel> PaymentMethods = [];
        public ICollection<KeyValuePair> Inventorys = [];
    }
}
