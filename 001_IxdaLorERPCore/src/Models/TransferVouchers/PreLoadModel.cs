/*
 * Highest number plus payment accounts, which start as an empty HashSet of CustomModel.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

public class PreLoadModel
{
    public int MaxNumber { get; set; }

    public IEnumerable<CustomModel> PaymentAccounts { get; set; } = new HashSet<CustomModel>();
}
