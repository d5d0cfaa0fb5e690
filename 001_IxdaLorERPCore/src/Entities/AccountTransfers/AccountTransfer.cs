/*
 * Records a money transfer from a debit account to a credit account. Each side can also carry an
 * optional wallet, and the transfer can carry a department and the user who entered it. The
 * constructor and the full Modify run the same checks before they write any field, so a failed
 * call leaves the object unchanged. The cancel flag controls editing: once Modify(true) sets it,
 * the full Modify throws until Modify(false) clears it.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.AccountTransfers;

public class AccountTransfer : AggregateRoot
{
    private AccountTransfer() { }
    public AccountTransfer( int number,DateTime date, decimal value,string note, Account debitAccount, Account creditAccount, User user)
    {
        if (debitAccount is null) throw new ArgumentNullException(nameof(debitAccount));
        if (creditAccount is null) throw new ArgumentNullException(nameof(creditAccount));
        if (user is null) throw new ArgumentNullException(nameof(user));
        // Accounts are compared by Id, not by reference, so two separately loaded instances of the
        // same account are also rejected.
        if (debitAccount.Id == creditAccount.Id) throw new ArgumentException("Debit and credit accounts must differ.", nameof(creditAccount));
        // Zero is rejected: a value of 0m throws, while 0.01m passes.
        if (value <= decimal.Zero) throw new ArgumentException("Transfer value must be positive.", nameof(value));

        Number = number;
        Date = date;
        Value = value;
        Note = note;
        DebitAccount = debitAccount;
        CreditAccount = creditAccount;
        User = user;
        IsCancel = false;

    }

    public Guid Id { get; private set; }
    public int Number { get;  private set; }
    public DateTime Date { get; private set; }
    public DateTime? CreatedAt { get; private set; }
    public decimal Value { get; private set; }
    public string Note { get; private set; }


    public Guid DebitAccountId { get; private set; }
    public Account DebitAccount { get; private set; }

    public Guid CreditAccountId { get; private set; }
    public Account CreditAccount { get; private set; }

    public Guid? DebitWalletId { get; private set; }
    public AccountingComponent.BonodAccount.Wallet DebitWallet { get; private set; }

    public Guid? CreditWalletId { get; private set; }
    public AccountingComponent.BonodAccount.Wallet CreditWallet { get; private set; }

    public Guid UserId { get; private set; }
    public User User { get; private set; }
    public bool IsCancel { get;  private set; }

    public Guid? DepartmentId { get; private set; }
    public Domains.Departments.Department Department { get; private set; }
    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

    /// <summary>
    /// Both wallet ids are overwritten together, so passing null for one side clears that side;
    /// pass the current value to keep it.
    /// </summary>
    public void SetWallets(Guid? debitWalletId, Guid? creditWalletId)
    {
        DebitWalletId = debitWalletId;
        CreditWalletId = creditWalletId;
    }

    /// <summary>
    /// The cancel check runs before the argument checks, so a cancelled transfer throws
    /// InvalidOperationException even when the input is invalid. Number is not a parameter and
    /// keeps the value set at creation.
    /// </summary>
    public void Modify(decimal value, string note, DateTime date, Account debitAccount, Account creditAccount,User user)
    {
        if (IsCancel) throw new InvalidOperationException("Cannot modify a cancelled transfer.");
        if (debitAccount is null) throw new ArgumentNullException(nameof(debitAccount));
        if (creditAccount is null) throw new ArgumentNullException(nameof(creditAccount));
        if (debitAccount.Id == creditAccount.Id) throw new ArgumentException("Debit and credit accounts must differ.", nameof(creditAccount));
        if (value <= decimal.Zero) throw new ArgumentException("Transfer value must be positive.", nameof(value));

        Value = value;
        Note = note;
        Date = date;
        DebitAccount = debitAccount;
        CreditAccount = creditAccount;
        User = user;
    }
    public void Modify(bool isCancel)
    {
        IsCancel = isCancel;
    }

}
