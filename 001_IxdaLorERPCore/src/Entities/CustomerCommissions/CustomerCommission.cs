/*
 * Tracks a commission amount owed to an account for a sales invoice; it starts unpaid until Paid
 * marks it.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.SalesInvoices;

namespace IxdaLor.ERP.Core.Entities.CustomerCommissions;

public class CustomerCommission
{
    private CustomerCommission() { }
    public CustomerCommission(Account account, decimal value)
    {    
        Account = account;
        Value = value;
        IsPaid = false;
    }
    public Guid Id { get; private set; }
    public Guid SalesInvoiceId { get; private set; }
    public SalesInvoice SalesInvoice { get; private set; }
    public Guid AccountId { get; private set; }
    /// <summary>
    /// Unlike the other properties, Account has a public setter.
    /// </summary>
    public Account Account { get; set; }
    public decimal Value { get; private set; }
    public bool IsPaid { get; private set; }
    public byte[] RowVersion { get; private set; }

    /// <summary>
    /// Only sets the flag to true. Nothing in this class clears it, and Modify can still change
    /// Value afterwards.
    /// </summary>
    public void Paid() 
    {
        IsPaid = true;
    }
    public void Modify(decimal value) 
    {
        Value = value;
    }
}
