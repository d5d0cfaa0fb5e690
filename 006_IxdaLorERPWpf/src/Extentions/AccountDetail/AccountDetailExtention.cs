/*
 * Extension methods that map account-detail output models to grid rows and grid rows to report
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;

namespace IxdaLor.ERP.Wpf.Extentions.AccountDetail
{
    public static class AccountDetailExtention
    {
        /// <summary>
        /// Copies fields one to one; an OperationNumber of -1 shows the localized NoneLabelSpaced
        /// text, and any other value shows its string form.
        /// </summary>
        public static AccountDetailRow ToGrid(this OutputModel model)
        {
            return new AccountDetailRow()
            {
                Id = model.Id,
                Debtor = model.Debtor,
                Creditor = model.Creditor,
                Date = model.Date,
                OperationDate = model.OperationDate,
                Note = model.Note,
                Balance = model.Balance,
                OperationType = model.OperationType,
                OperationNumber = model.OperationNumber == -1 ? TranslationSource.Instance["NoneLabelSpaced"] : model.OperationNumber.ToString()

            };
        }
        public static IEnumerable<AccountDetailRow> ToGrids(this IEnumerable<OutputModel> models)
        {
            // Select is deferred, so each enumeration maps the models again and builds new row
            // objects.
            return models.Select(m => ToGrid(m));
        }
        public static AccountDetailReport Report(this AccountDetailRow model)
        {
            return new AccountDetailReport()
            {
                
            };
        }

        public static IEnumerable<AccountDetailReport> ToReport(this IEnumerable<AccountDetailRow> accounts)
        {
            // Also deferred; each row passes through Report when the sequence is enumerated.
            return accounts.Select(i => Report(i));
        }

    }

}
