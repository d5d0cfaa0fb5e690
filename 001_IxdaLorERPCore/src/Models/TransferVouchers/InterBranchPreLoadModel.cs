/*
 * Holds the highest number, source accounts as CustomModel entries, and available target
 * departments as KeyValuePairs; both collections start empty.
 */
using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.TransferVouchers
{
    /// <summary>
    /// Preload data for the inter-branch transfer form.
    /// </summary>
    public class InterBranchPreLoadModel
    {
        public int MaxNumber { get; set; }

        public IEnumerable<CustomModel> SourceAccounts { get; set; } = new List<CustomModel>();

        public List<KeyValuePair> AvailableTargetDepartments { get; set; } = new();
    }
}
