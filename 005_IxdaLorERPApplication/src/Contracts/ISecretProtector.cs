namespace IxdaLor.ERP.Application.Contracts;

/// <summary>
/// تشفير/فك تشفير للأسرار المخزّنة في ملفات الإعدادات —
/// كلمات المرور، API keys، connection strings الحساسة.
/// </summary>
public interface ISecretProtector
{
    /// <summary>
    /// إرجاع القيمة مشفّرة.
    /// </summary>
    string Protect(string plaintext);

    /// <summary>
    /// فك تشفير القيمة.
    /// </summary>
    string? Unprotect(string? protectedValue);

    /// <summary>
    /// هل الحماية فعّالة؟
    /// </summary>
    bool IsConfigured { get; }
}
