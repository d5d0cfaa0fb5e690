using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.Departments;

namespace IxdaLor.ERP.Application.Constant.IRepositories.Departments {
    /// <summary>
    /// Hierarchy is encoded in Number: prefix and last-child lookups assume a child's number
    /// extends its parent's.
    /// </summary>
    public interface IDepartmentRepository : IRepository<Department> {
        Task<bool> HasItemAsync(Guid id);

        /// <summary>فحص وجود قيود مرتبطة بالقسم — حماية من حذف قسم له قيود</summary>
        Task<bool> HasAccountsAsync(Guid departmentId);

        /// <summary>فحص وجود قسم رئيسي، مع إمكانية استثناء قسم معيّن</summary>
        Task<bool> AnyMainExistsAsync(Guid? excludeId = null);

        /// <summary>معرّفات الأقسام التي يبدأ رقمها بالبادئة المعطاة</summary>
        Task<IReadOnlyList<Guid>> GetByNumberPrefixAsync(string numberPrefix);

        /// <summary>يقرأ آخر رقم فرع داخل قسم Parent — يستخدم لتوليد رقم الفرع التالي</summary>
        Task<string?> GetLastChildNumberAsync(string? parentNumber);

        /// <summary>يرجع القسم بالرقم الهرمي الكامل (Number)</summary>
        Task<Department?> GetByNumberAsync(string number);

        /// <summary>هل يحتوي القسم على فروع (أبناء) — يمنع حذف الفرع الأب</summary>
        Task<bool> HasChildrenAsync(string number);

        /// <summary>هل يوجد فرع آخر بنفس الاسم</summary>
        Task<bool> IsNameTakenAsync(string name, Guid? excludeId = null);
    }
}
