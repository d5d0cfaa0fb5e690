/*
 * Startup data for the recovered-sale form: the highest number and the payment account choices.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class PreloadModel
{
    public int MaxNumber { get; set; }

    /// <summary>
    /// Has no initializer, so it stays null until assigned.
    /// </summary>
    public IEnumerable<KeyValuePair> PaymentAccounts { get; set; }
}
