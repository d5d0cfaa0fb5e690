/*
 * Account kinds stored as a byte, each with a Title key. All is 0, and the values 5 and 9 are not
 * used.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

public enum AccountType : byte
{
    [Title("All")]
    All = 0,
    [Title("Market")]
    Market = 1,
    [Title("Marketer")]
    Marketer = 2,
    [Title("Customers")]
    Customer = 3,
    [Title("SupplierCompany")]
    SupplierCompany = 4,
    [Title("PaymentType")]
    PaymentMethod = 6,
    [Title("Accounting")]
    Accounting = 7,
    [Title("Treasury")]
    Treasury = 8,
    [Title("Expenses")]
    Expenses = 10,
    [Title("revenues")]
    Revenues = 11,
    [Title("Productos")]
    Productos = 12,
    [Title("liabilities")]
    Liabilities = 13,

    [Title("InterBranch")]
    InterBranch = 14,
    /// <summary>
    /// Agent takes 15 after InterBranch at 14, and the following members count up to Bank at 21.
    /// </summary>
    [Title("Agent")] Agent,
    [Title("QuadPartite")] QuadPartite,
    [Title("Distributor")] Distributor,
    [Title("Cash")] Cash,
    [Title("Provider")] Provider,
    [Title("Target")] Target,
    [Title("Bank")] Bank,
}
