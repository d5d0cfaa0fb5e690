/*
 * Adds a decimal value and a target account KeyValuePair.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

public class PreLoadSessionModel : PreLoadModel
{
    public decimal Value { get; set; }

    public KeyValuePair targetAccount { get; set; }
}
