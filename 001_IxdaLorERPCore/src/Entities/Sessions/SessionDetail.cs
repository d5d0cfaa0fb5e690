/*
 * Records one money operation inside a session: the payment account it used, the operation type, a
 * value and an operation number, with an optional wallet attached later through SetWallet.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.Sessions
{
    public class SessionDetail
    {
        /// <summary>
        /// This constructor leaves Id and Date at their defaults and sets only the foreign keys,
        /// not the Session or PaymentAccount navigations.
        /// </summary>
        public SessionDetail(Guid sessionId, Guid paymentAccountId, OperationType operationType, decimal value, int operationNumber)
        {
            SessionId = sessionId;
            PaymentAccountId = paymentAccountId;
            OperationType = operationType;
            Value = value;
            OperationNumber = operationNumber;
        }
        public Guid Id { get; private set; }
        public Guid SessionId { get; private set; }
        public Guid PaymentAccountId { get; private set; }
        /// <summary>
        /// OperationType and OperationNumber have public setters, unlike the other fields, so they
        /// can change after construction.
        /// </summary>
        public OperationType OperationType { get; set; }
        public int OperationNumber { get; set; }
        public decimal Value { get; private set; }
        public DateTime Date { get; private set; }
        public Session Session { get; private set; }
        public Account PaymentAccount { get; private set; }
        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; }

        /// <summary>
        /// Passing null clears the wallet link; only the id is set, not the PaymentWallet
        /// navigation.
        /// </summary>
        public void SetWallet(Guid? paymentWalletId) => PaymentWalletId = paymentWalletId;
    }
}
