/*
 * One payment toward a sales invoice: an account, the amount paid through it and an optional
 * wallet id. It is linked to the invoice by SalesInvoiceId and listed in SalesInvoice.Payments.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using System;

namespace IxdaLor.ERP.Core.Entities.SalesInvoices
{
    public class SalesInvoicePayment
    {
        private SalesInvoicePayment() { }

        /// <summary>
        /// Only the account and value are taken here. The wallet is set afterwards through
        /// SetWallet, which assigns the id alone.
        /// </summary>
        public SalesInvoicePayment(IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount, decimal value)
        {
            PaymentAccount = paymentAccount;
            Value = value;
        }
        public Guid Id { get; private set; }

        public Guid SalesInvoiceId { get; private set; }
        public SalesInvoice SalesInvoice { get; private set; }

        public Guid PaymentAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account PaymentAccount { get; private set; }
        public decimal Value { get; private set; }

        public Guid? PaymentWalletId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Wallet? PaymentWallet { get; private set; }
        public void SetWallet(Guid? paymentWalletId) => PaymentWalletId = paymentWalletId;
    }
}
