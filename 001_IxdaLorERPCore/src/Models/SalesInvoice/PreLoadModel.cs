/*
 * Startup data for the sales invoice screen: inventories, the cash customer, a default payment
 * method, fast menus and payment accounts.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class PreLoadModel
{
    public IEnumerable<InvSalesModel> Inventories { get; set; } = new List<InvSalesModel>();

    /// <summary>
    /// CashCustomer and DefaultPaymentMethod are nullable, while the three collections start empty.
    /// </summary>
    public CustomerAccountModel? CashCustomer { get; set; }

    public KeyValuePair? DefaultPaymentMethod { get; set; }

    public List<FastMenus.OutputModel> FastMenus { get; set; } = new List<FastMenus.OutputModel>();

    public IEnumerable<CustomModel> PaymentAccounts { get; set; } = new List<CustomModel>();
 }
