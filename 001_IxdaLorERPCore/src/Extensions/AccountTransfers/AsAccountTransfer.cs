/*
 * Projects an AccountTransfer into its OutputModel as an expression tree, so the same mapping can
 * be handed to a LINQ Select and run by the query source. Besides the transfer's own fields, it
 * reads names through the DebitAccount, CreditAccount and User navigations.
 */
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using System;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.AccountTransfers
{
    public static class AsAccountTransfer
    {
        public static Expression<Func<AccountTransfer, OutputModel>>
           Model
        {
            get
            {
                return t => new OutputModel()
                {
                    Id=t.Id,
                    Number=t.Number,
                    Date=t.Date,
                    Value=t.Value,
                    Note=t.Note,
                    DebitAccountId=t.DebitAccountId,
                    CreditAccountId=t.CreditAccountId,
                    DebitAccountName=t.DebitAccount.Name,
                    CreditAccountName=t.CreditAccount.Name,
                    UserId=t.UserId,
                    UserName=t.User.Name,
                    IsCancel=t.IsCancel
                };
            }
        }
    }
}
