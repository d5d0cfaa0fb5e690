/*
 * Aggregate for a sales invoice. It holds the amounts, the payment type, the target, payment and
 * optional marketer accounts and wallets, an optional currency, ship, port and bank reference, and
 * collections of lines, commissions, returns and payments. A new invoice starts Active and is
 * certified by default; an uncertified invoice is a draft. Reverse moves a certified invoice to
 * Reversed once, while the Modify overloads either replace amounts and accounts or toggle
 * certification. Optional document and branch data are attached after construction through the Set
 * methods. MarkAsInternalBranchInvoice flags the invoice as an internal sale between branches and
 * links it to another invoice.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.SalesInvoices
{
    public class SalesInvoice : AggregateRoot
    {
        /// <summary>
        /// New invoices start Active, and only Reverse changes this, to Reversed.
        /// </summary>
        public SalesInvoiceStatus Status { get; private set; } = SalesInvoiceStatus.Active;
        /// <summary>
        /// Defaults to true. False marks a draft, which Reverse refuses to process.
        /// </summary>
        public bool IsCertified { get; private set; } = true;
        public System.Collections.Generic.ICollection<SalesInvoiceDetail> SalesInvoiceDetails { get; private set; } = new HashSet<SalesInvoiceDetail>();
        public System.Collections.Generic.ICollection<CustomerCommission> CustomerCommissions { get; private set; } = new HashSet<CustomerCommission>();
        /// <summary>
        /// Returns filed against this invoice, matching RecoveredSale.SalesInvoiceId.
        /// </summary>
        public System.Collections.Generic.ICollection<RecoveredSale> RecoveredSales { get; private set; } = new HashSet<RecoveredSale>();
        /// <summary>
        /// Individual payments for the invoice, each pairing one account with a value.
        /// </summary>
        public System.Collections.Generic.ICollection<SalesInvoicePayment> Payments { get; private set; } = new HashSet<SalesInvoicePayment>();
        
        /// <summary>
        /// Private, so only reflection-based tooling can build an instance without the
        /// constructor's values.
        /// </summary>
        private SalesInvoice() { }

        /// <summary>
        /// The details collection is stored as the same object the caller passed. A null
        /// customerCommissions becomes an empty set, so that property is never null after
        /// construction. Currency, ship, port, wallets, client request id and department are not
        /// taken here and are set afterwards.
        /// </summary>
        public SalesInvoice(
            int number,
            PaymentType type,
            decimal totalValue,
            decimal totalReduction,
            decimal netValue,
            decimal paidValue,
            DateTime date,
            string? note,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account targetAccount,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? marketerAccount,
            Inventory? inventory,
            User user,
            System.Collections.Generic.ICollection<SalesInvoiceDetail> salesInvoiceDetails,
            System.Collections.Generic.ICollection<CustomerCommission>? customerCommissions = null,
            bool isCertified = true)
        {
            Number = number;
            Type = type;
            TotalValue = totalValue;
            TotalReduction = totalReduction;
            NetValue = netValue;
            PaidValue = paidValue;
            Date = date;
            Note = note;
            TargetAccount = targetAccount;
            PaymentAccount = paymentAccount;
            MarketerAccount = marketerAccount;
            Inventory = inventory;
            User = user;
            SalesInvoiceDetails = salesInvoiceDetails;
            CustomerCommissions = customerCommissions ?? new HashSet<CustomerCommission>();
            Status = SalesInvoiceStatus.Active;
            IsCertified = isCertified;
        }
        public Guid Id { get; private set; }
        public int Number { get; private set; }
        public PaymentType Type { get; private set; }
        public decimal TotalValue { get; private set; }
        public decimal TotalReduction { get; private set; }
        public decimal NetValue { get; private set; }
        public decimal PaidValue { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? CreatedAt { get; private set; }

        /// <summary>يمنع معالجة نفس الطلب مرتين عند تعليق الطلبية (Idempotency).</summary>
        public string? ClientRequestId { get; private set; }

        /// <summary>
        /// Blank or whitespace input is stored as null, and any other input is trimmed, so " R-7 "
        /// becomes "R-7". Empty ids are therefore normalised to null.
        /// </summary>
        public void SetClientRequestId(string? clientRequestId) =>
            ClientRequestId = string.IsNullOrWhiteSpace(clientRequestId) ? null : clientRequestId.Trim();
        public string? Note { get; private set; }

        // ===== علاقات محاسبية =====

        public Guid TargetAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account TargetAccount { get; private set; }

        public Guid PaymentAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account PaymentAccount { get; private set; }

        /// <summary>حساب المسوّق — يُسنَد عبر شاشة العروض في سطح المكتب. الرابط من المندوب في موبايل الطلبيات يجب تمريره صراحةً.</summary>
        public Guid? MarketerAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? MarketerAccount { get; private set; }
        public Guid? TargetWalletId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Wallet? TargetWallet { get; private set; }
        public Guid? PaymentWalletId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Wallet? PaymentWallet { get; private set; }

        // ===== عملة الفاتورة (اختياري — للفواتير المقوّمة أونلاين) =====
        public Guid? CurrencyId { get; private set; }
        public Currency? Currency { get; private set; }
        /// <summary>
        /// Nullable and independent of CurrencyId. It is set by SetCurrency or SetExchangeRate.
        /// </summary>
        public decimal? ExchangeRate { get; private set; }

        /// <summary>المركب — أرقامه + رقم الحوالة البنكية (للعملات غير المحلية).</summary>
        public Guid? ShipId { get; private set; }
        public Ship? Ship { get; private set; }
        public string? BankReference { get; private set; }

        /// <summary>الميناء اللي خرج منه المركب من القطر (اختياري).</summary>
        public Guid? PortId { get; private set; }
        public Port? Port { get; private set; }

        /// <summary>
        /// Sets the currency id and object together from one argument. The exchange rate is set
        /// independently, so a null currency passed with a rate still keeps that rate.
        /// </summary>
        public void SetCurrency(Currency? currency, decimal? exchangeRate)
        {
            CurrencyId = currency?.Id;
            Currency = currency;
            ExchangeRate = exchangeRate;
        }

        /// <summary>
        /// Trims the reference but, unlike SetClientRequestId, keeps an all-blank value as an empty
        /// string. A null ship clears both ShipId and Ship.
        /// </summary>
        public void SetShipDocument(Ship? ship, string? bankReference)
        {
            ShipId = ship?.Id;
            Ship = ship;
            BankReference = bankReference?.Trim();
        }

        /// <summary>تحديث صرف الفاتورة في التعديل — حسب العملة المعروضة على الشاشة.</summary>
        public void SetExchangeRate(decimal? exchangeRate) => ExchangeRate = exchangeRate;

        /// <summary>رقم الحوالة البنكية في التعديل — للعملات غير المحلية.</summary>
        public void SetBankReference(string? bankReference) => BankReference = bankReference?.Trim();

        /// <summary>الميناة اللي خرج منها المركب — من ميناة الأونلاين.</summary>
        public void SetPort(Port? port)
        {
            PortId = port?.Id;
            Port = port;
        }

        // ===== المستخدم =====

        public Guid UserId { get; private set; }
        public User User { get; private set; }
        public Guid? InventoryId { get; private set; }
        public Inventory? Inventory { get; private set; }

        // ===== الفرع =====
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        /// <summary>
        /// Removes lines by their Id. SingleOrDefault throws when two lines share an id, and an
        /// unmatched id passes null to Remove, which the default HashSet ignores.
        /// </summary>
        public void RemoveSalesInvoiceDetails(IEnumerable<Guid> salesInvoiceDetailIds)
        {
            foreach (var salesInvoiceDetailId in salesInvoiceDetailIds)
            {
                var salesInvoiceDetail = SalesInvoiceDetails.SingleOrDefault(s => s.Id == salesInvoiceDetailId);
                SalesInvoiceDetails.Remove(salesInvoiceDetail);
            }
        }

        /// <summary>
        /// Replaces the amounts, note, payment type and both account objects. Certification,
        /// status, currency and wallets are left as they are, and SalesInvoiceDetails are edited
        /// separately.
        /// </summary>
        public void Modify(
            decimal totalValue,
            decimal totalReduction,
            decimal netValue,
            decimal paidValue,
            string? note,
            PaymentType type,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account targetAccount)
        {
            TotalValue = totalValue;
            TotalReduction = totalReduction;
            NetValue = netValue;
            PaidValue = paidValue;
            Note = note;
            Type = type;
            PaymentAccount = paymentAccount;
            TargetAccount = targetAccount;
        }

        public void Reverse()
        {
            // This check runs first, so an uncertified invoice always gets the draft error
            // whatever its status.
            if (!IsCertified)
                throw new InvalidOperationException("لا يمكن إلغاء مسوّدة — استخدم الحذف بدلاً.");
            // Reversing twice throws, so Reversed is reached at most once. No member here returns
            // the status to Active.
            if (Status == SalesInvoiceStatus.Reversed)
                throw new InvalidOperationException("الفاتورة ملغاة بالفعل.");
            Status = SalesInvoiceStatus.Reversed;
        }

        /// <summary>
        /// Changes only the certification flag and reads no other state.
        /// </summary>
        public void Modify(bool isCertified)
        {
            IsCertified = isCertified;
        }
        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        /// <summary>حفظ الصناديق في التعديل — فاتورة خارج دولة الإقامة نقل صافي CORE-92.</summary>
        public void SetWallets(Guid? targetWalletId, Guid? paymentWalletId)
        {
            // Both ids are overwritten together, so pass the current value for any wallet that
            // should stay unchanged; null clears it.
            TargetWalletId = targetWalletId;
            PaymentWalletId = paymentWalletId;
        }

        // ===== فروع الشركة — فاتورة بيع داخلية =====

        /// <summary>فاتورة بيع داخلي بين فروع الشركة (مش فاتورة عادية).</summary>
        public bool IsInternalBranchInvoice { get; private set; }

        /// <summary>فاتورة الشراء الداخلي المقابلة في فرع الشحن — رابط تدقيقي (classic lateral).</summary>
        public Guid? LinkedInvoiceId { get; private set; }

        /// <summary>
        /// Sets the flag and the link together. No member of this class clears either one
        /// afterwards.
        /// </summary>
        public void MarkAsInternalBranchInvoice(Guid linkedInvoiceId)
        {
            IsInternalBranchInvoice = true;
            LinkedInvoiceId = linkedInvoiceId;
        }

    }
}
