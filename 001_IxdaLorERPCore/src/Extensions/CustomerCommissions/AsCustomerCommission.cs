/*
 * Shapes CustomerCommission rows for output and filters out those already paid.
 */
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.CustomerCommissions
{
    public static class AsCustomerCommission
    {
        public static Expression<Func<CustomerCommission, OutputModel>>
            Model
        {
            get
            {
                // Reads the invoice number and the account through navigations, nesting the
                // account's id and name in a KeyValuePair.
                return commission => new OutputModel
                {
                    Id = commission.Id,
                    SalesInvoiceNumber = commission.SalesInvoice.Number,
                    Account = new KeyValuePair
                    {
                        Key = commission.Account.Id,
                        Value = commission.Account.Name
                    },
                    CommissionValue = commission.Value,
                };
            }
        }

        public static Expression<Func<CustomerCommission, bool>> GetNotPaid
        {
            get
            {
                // Keeps commissions whose IsPaid is false, for use in a Where over commissions.
                return commission => !commission.IsPaid;
            }
        }

    }
}
