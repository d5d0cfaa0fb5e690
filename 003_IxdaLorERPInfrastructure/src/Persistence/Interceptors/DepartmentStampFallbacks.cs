using System.Collections.Concurrent;

namespace IxdaLor.ERP.Infrastructure.Persistence.Interceptors;

/// <summary>
/// عَدّاد لمسارات الختم الاحتياطي: كل كيان جديد بلا DepartmentId يملؤه
/// <see cref="DepartmentStampingInterceptor"/> عند الحفظ يُسجَّل هنا باسم نوعه
/// ويُكتب سطر بذلك في Trace.
/// </summary>
public static class DepartmentStampFallbacks
{
    /// <summary>
    /// Keyed by entity type name, so types with the same short name in different namespaces share
    /// one counter.
    /// </summary>
    private static readonly ConcurrentDictionary<string, int> _hits = new();

    public static void Record(string entityType)
    {
        // The first hit for a type stores 1, and each later hit adds 1, so the third stamp of a
        // Voucher logs "3".
        var count = _hits.AddOrUpdate(entityType, 1, (_, c) => c + 1);
        System.Diagnostics.Trace.WriteLine(
            $"[DepartmentStamp fallback] {entityType} — لا ختم inline في موقع الإنشاء (المرّة {count}).");
    }

    /// <summary>
    /// Returns the live concurrent dictionary, so readers see counts change while they hold it.
    /// </summary>
    public static IReadOnlyDictionary<string, int> Snapshot => _hits;

    public static void Clear() => _hits.Clear();
}
