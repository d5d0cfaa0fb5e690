/*
 * Models a customer tied to an accounting account, with credit terms, contact data, a price level
 * and audit fields. The constructor and Modify both check the number and the price level before
 * writing anything. Remove performs a soft delete: it sets IsDeleted and records who made the
 * change. After that, both Modify and a second Remove throw. A customer can also be linked to an
 * internal department, which turns IsInternalBranch on.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Entities.Customers;

public class Customer : AggregateRoot
{   // Price level 1..3. Defaults to 1.
    public byte PriceLevel { get; private set; } = 1;
    private Customer() { }
    public Customer(Account account, CustomerType type, decimal allowedValue, int maximumPaymentPeriod, int number, string phoneNumber, bool isVIP, bool isCompletedData, string email, string note, DateTime startDate, Guid createdBy, string secondPhoneNumber = null, PaymentType? defaultSaleType = null, byte priceLevel = 1)
    {
        if (account == null) throw new ArgumentNullException(nameof(account));
        if (number <= 0) throw new ArgumentException("Customer number must be positive.", nameof(number));
        // For example, priceLevel 0 or 4 throws, while 1, 2 and 3 pass; the byte type already
        // rules out negative values.
        if (priceLevel < 1 || priceLevel > 3) throw new ArgumentException("Price level must be 1, 2 or 3.", nameof(priceLevel));
        // The Id is generated here, so it is known as soon as the object exists.
        Id = Guid.NewGuid();
        Account = account;
        Type = type;
        AllowedValue = allowedValue;
        MaximumPaymentPeriod = maximumPaymentPeriod;
        Number = number;
        PhoneNumber = phoneNumber;
        SecondPhoneNumber = secondPhoneNumber;
        IsVIP = isVIP;
        IsCompletedData = isCompletedData;
        Email = email;
        Note = note;
        StartDate = startDate;
        DefaultSaleType = defaultSaleType;
        PriceLevel = priceLevel;
        IsDeleted = false;
        CreatedBy = createdBy;
        // CreatedAt uses local time from DateTime.Now, not UTC.
        CreatedAt = DateTime.Now;
    }
    public Guid Id { get; private set; }
    public Guid AccountId { get; private set; }
    public Account Account { get; private set; }
    public CustomerType Type { get; private set; }
    public decimal AllowedValue { get; private set; }
    public int MaximumPaymentPeriod { get; private set; }
    public int Number { get; private set; }
    public string PhoneNumber { get; private set; }
    public string SecondPhoneNumber { get; private set; }
    public bool IsVIP { get; private set; }
    public bool IsCompletedData { get; private set; }
    public string Email { get; private set; }
    public string Note { get; private set; }
    public DateTime StartDate { get; private set; }
    public PaymentType? DefaultSaleType { get; private set; }
    public DocumentLanguage? InvoiceLanguage { get; private set; }

    /// <summary>
    /// Accepts null, which clears the chosen invoice language.
    /// </summary>
    public void SetInvoiceLanguage(DocumentLanguage? language)
    {
        InvoiceLanguage = language;
    }
    public bool IsDeleted { get; private set; }
    public Marketer Marketer { get; private set; }
    public Markets.Market Market { get; private set; }

    // Audit fields
    public Guid CreatedBy { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public Guid? UpdatedBy { get; private set; }
    public DateTime? UpdatedAt { get; private set; }
    public Guid? DepartmentId { get; private set; }
    public Domains.Departments.Department Department { get; private set; }
    /// <summary>
    /// Takes a non-nullable Guid, so this setter cannot set DepartmentId back to null.
    /// </summary>
    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

    // Branch sync: a customer can be linked to an internal department
    public Guid? LinkedDepartmentId { get; private set; }
    public Domains.Departments.Department LinkedDepartment { get; private set; }
    /// <summary>
    /// Depends only on LinkedDepartmentId, so passing null to SetLinkedDepartmentId makes it false
    /// again.
    /// </summary>
    public bool IsInternalBranch => LinkedDepartmentId.HasValue;
    public void SetLinkedDepartmentId(Guid? linkedDepartmentId) => LinkedDepartmentId = linkedDepartmentId;

    /// <summary>
    /// The optional parameters are always written. Leaving them out resets SecondPhoneNumber and
    /// DefaultSaleType to null and PriceLevel to 1, so pass the current values to keep them.
    /// Account, Type and the creation audit fields are not touched.
    /// </summary>
    public void Modify(decimal allowedValue, int maximumPaymentPeriod, int number, string phoneNumber, bool isVIP, bool isCompletedData, string email, string note, DateTime startDate, Guid updatedBy, string secondPhoneNumber = null, PaymentType? defaultSaleType = null, byte priceLevel = 1)
    {
        // The deleted check runs first, so a removed customer throws InvalidOperationException
        // whatever the arguments are.
        if (IsDeleted) throw new InvalidOperationException("Cannot modify a deleted customer.");
        if (number <= 0) throw new ArgumentException("Customer number must be positive.", nameof(number));
        if (priceLevel < 1 || priceLevel > 3) throw new ArgumentException("Price level must be 1, 2 or 3.", nameof(priceLevel));
        AllowedValue = allowedValue;
        MaximumPaymentPeriod = maximumPaymentPeriod;
        Number = number;
        PhoneNumber = phoneNumber;
        SecondPhoneNumber = secondPhoneNumber;
        IsVIP = isVIP;
        IsCompletedData = isCompletedData;
        Email = email;
        Note = note;
        StartDate = startDate;
        DefaultSaleType = defaultSaleType;
        PriceLevel = priceLevel;
        UpdatedBy = updatedBy;
        UpdatedAt = DateTime.Now;
    }

    /// <summary>
    /// Deletion reuses UpdatedBy and UpdatedAt to record who removed the customer and when.
    /// </summary>
    public void Remove(Guid deletedBy)
    {
        if (IsDeleted) throw new InvalidOperationException("Customer is already deleted.");
        IsDeleted = true;
        UpdatedBy = deletedBy;
        UpdatedAt = DateTime.Now;
    }
}
