using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Core.Models.Customer
{
    /// <summary>
    /// نموذج فلترة وترقيم للعملاء.
    /// يُستخدم لإرسال معايير البحث والترقيم.
    /// </summary>
    public class FilterModel:IPagination
    {
        /// <summary>
        /// فلترة العملاء حسب حالة اكتمال البيانات.
        /// </summary>
        public bool IsCompletedData { get; set; } = true;

        /// <summary>
        /// فلترة باسم العميل.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// بحث نصي عام.
        /// </summary>
        public string Search { get; set; }

        /// <summary>
        /// فلترة برقم العميل.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// فلترة بالهاتف.
        /// </summary>
        public string? PhoneNumber { get; set; }

        /// <summary>
        /// رقم الصفحة الحالية (الافتراضي 1).
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Paging defaults are page 1 with 25 rows.
        /// </summary>
        public int PageSize { get; set; } = 25;
    }
}
