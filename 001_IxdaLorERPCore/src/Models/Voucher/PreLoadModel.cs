/*
 * Highest number plus target accounts, payment accounts and banks. PaymentAccounts and Banks start
 * as empty HashSets; TargetAccounts has no initializer and starts null.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Voucher
{
    public class PreLoadModel
    {
        public int MaxNumber { get; set; }

        public IEnumerable<CustomModel> TargetAccounts { get; set; }

        public IEnumerable<CustomModel> PaymentAccounts { get; set; } = new HashSet<CustomModel>();

        public IEnumerable<KeyValuePair> Banks { get; set; } = new HashSet<KeyValuePair>();
    }
}
