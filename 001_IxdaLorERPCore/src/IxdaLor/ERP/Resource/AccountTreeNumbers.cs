namespace IxdaLor.ERP.Resource
{
    /// <summary>
    /// Account codes are strings that grow by prefix. A child code is its parent code followed by
    /// two digits, for example Cash "10201" under CurrentAssets "102" under Assets "1".
    /// </summary>
    public static class AccountTreeNumbers
    {
        // 1 - الأصول
        public const string Assets = "1";
            
        public const string FixedAssets = "101"; // الأصول الثابتة
        public const string CurrentAssets = "102"; // الأصول المتداولة
        public const string Cash = "10201"; // النقد في الصندوق
        public const string Bank = "10202"; // المصرف
        public const string ChequesUnderCollection = "10203"; // شيكات برسم التحصيل
        public const string Debtors = "103"; // المدينون
        public const string Customers = "10301"; // العملاء
        /// <summary>
        /// "104" has no child codes defined in this class.
        /// </summary>
        public const string InterBranchAccounts = "104"; // حسابات داخلية بين التجار والفروع

        // 2 - الخصوم
        public const string Liabilities = "2";
        public const string OtherCreditors = "201"; // دائنون آخرون
        public const string Supplier = "20101"; // الموردون
        public const string ShareCapital = "202"; // رأس المال
        /// <summary>
        /// Profit sits under Liabilities "2" as code "203".
        /// </summary>
        public const string Profit = "203"; // الربح

        // 3 - الإيرادات
        public const string Revenues = "3";
        /// <summary>
        /// DiscountPayments is filed under Revenues, and its counterpart DiscountReceipts "403" is
        /// under Expenses.
        /// </summary>
        public const string DiscountPayments = "301"; // عندما نقوم بالدفع للمورد ونأخذ منه خصم سندر
        public const string SalesRevenue = "302"; // إيرادات المبيعات
        /// <summary>
        /// A purchase return is booked as revenue, while a sales return goes to RecoveredSales
        /// "406" under Expenses.
        /// </summary>
        public const string RecoveredPurchases = "303"; // المشتريات المستردة

        // 4 - المصروفات
        public const string Expenses = "4";
        public const string GeneralExpenses = "401"; // المصاريف العامة
        public const string ShippingExpenses = "402"; // مصاريف شحن
        public const string DiscountReceipts = "403"; // خصم المستلم
        public const string Purchases = "404"; // المشتريات
        public const string WagesAndSalaries = "405"; // الأجور والرواتب
        public const string RecoveredSales = "406"; // المبيعات المستردة
        /// <summary>
        /// Exchange rate differences are always filed under Expenses "4".
        /// </summary>
        public const string ExchangeRateDifferences = "407"; // فروقات أسعار الصرف

        // 5 - البضاعة
        public const string Productos = "5";
        public const string FirstPeriodProductos = "501"; // بضاعة أول المدة
        public const string LastPeriodProducts = "502"; // بضاعة آخر المدة
    }
}
