/*
 * Keeps account numbers as shared string constants so callers use one fixed set of codes.
 * CashTreasury, CashCustomer and ChequesUnderCollection have ten digits and the rest have eight.
 * InterBranchPrefix has only five digits, so it is the leading part of a number rather than a full
 * account.
 */
namespace IxdaLor.ERP.Resource;

public class AccountsNumbers
{
    public const string CashTreasury = "1020100001";
    public const string CashCustomer = "1030100001";
    public const string ChequesUnderCollection = "1020300001";
    public const string EarnedDiscount = "30100001";
    public const string Sales = "30200001";
    public const string RecoveredPurchase = "30300001";
    public const string TransportationExpenses = "40200001";
    public const string LaborExpenses = "40100001";
    public const string AllowableDiscount = "40300001";
    public const string PurchasesForSale = "40400001";
    public const string Commission = "40500001";
    public const string RecoveredSales = "40600001";
    public const string FirstPeriodProductos = "50100001";
    public const string LastPeriodProducts = "50200001";
    public const string ShareCapital = "20200001";
    public const string Profit = "20300001";
    public const string ExchangeRateDifference = "40700001";
    /// <summary>
    /// Five digits, unlike the full codes above, so it can only match the start of a longer account
    /// number.
    /// </summary>
    public const string InterBranchPrefix = "10401";
}
