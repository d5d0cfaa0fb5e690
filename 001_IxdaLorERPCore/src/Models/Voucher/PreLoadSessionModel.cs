/*
 * Adds value, credit and target account data; its TargetAccounts uses new to hide the base
 * property, so access through a PreLoadModel reference reaches the base one instead.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Voucher
{
    public class PreLoadSessionModel : PreLoadModel
    {
        public decimal Value { get; set; }

        public KeyValuePair targetAccount { get; set; }

        public decimal Credit { get; set; }

        public new IEnumerable<CustomModel> TargetAccounts { get; set; }

        public CustomModel targetAccounts;

    }
}
