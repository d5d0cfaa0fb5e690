/*
 * Supplies a maximum number together with payment account and inventory pairs; neither collection
 * has an initializer, so both start null.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;

public class PreloadModel
{
    public int MaxNumber { get; set; }
    public IEnumerable<KeyValuePair> PaymentAccounts { get; set; }
    public ICollection<KeyValuePair> Inventories { get; set; }
}
