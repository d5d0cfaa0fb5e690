/*
 * Maps an AccountDetail entity to its created-event payload field by field, reading the entity's
 * values at call time.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountDetails.V1
{
    public static class AccountDetailDtoExtensions
    {
        /// <summary>
        /// OperationType is cast to int and the other fields are copied unchanged, so the payload
        /// reflects the entity's state when this runs. CurrencyId is null whenever ad.Wallet is
        /// null, even if WalletId holds a value.
        /// </summary>
        public static AccountDetailCreatedDto ToCreatedDto(this AccountDetail ad) => new()
        {
            Id               = ad.Id,
            Number           = ad.Number,
            Year             = ad.Year,
            Debtor           = ad.Debtor,
            Creditor         = ad.Creditor,
            Date             = ad.Date,
            OperationDate    = ad.OperationDate,
            Note             = ad.Note,
            OperationType    = (int)ad.OperationType,
            OperationNumber  = ad.OperationNumber,
            Balance          = ad.Balance,
            AccountId        = ad.AccountId,
            UserId           = ad.UserId,
            DepartmentId     = ad.DepartmentId,
            WalletId         = ad.WalletId,
            // The currency is taken from the line's wallet.
            CurrencyId       = ad.Wallet?.CurrencyId,
            ForeignDebtor    = ad.ForeignDebtor,
            ForeignCreditor  = ad.ForeignCreditor,
            ExchangeRate     = ad.ExchangeRate,
            ForeignBalance   = ad.ForeignBalance,
        };
    }
}
