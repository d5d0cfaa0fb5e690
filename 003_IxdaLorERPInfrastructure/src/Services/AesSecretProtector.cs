using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services
{
    /// <summary>
    /// تصميم هذا المصنع:
    ///
    /// 1) <b>المفتاح من البيئة لا من قاعدة البيانات.</b> مفتاح تشفير في
    ///    الجدول بجانب البيانات المشفَّرة ليس تشفيراً بل ترقيماً. ومن
    ///    يملك قراءة الجدول يملك قراءة المفتاح — بلا اقتحام يُذكر.
    ///
    /// 2) <b>AES-GCM لا CBC.</b> GCM يُصدر وسماً (Tag) يتحقق من النص
    ///    المشفَّر قبل فكّه. إن عُبث بقيمة مخزَّنة رُفض فكّها.
    ///
    /// 3) <b>الحاوية:</b> [عشوائي][وسم][نصّ مشفَّر] ثمّ Base64.
    /// </summary>
    public sealed class AesSecretProtector : ISecretProtector
    {
        private const string KeyPath = "Secrets:EncryptionKey";
        private const int KeySizeBytes = 32;   // AES-256
        /// <summary>
        /// The container layout depends on these three sizes; changing NonceSizeBytes or
        /// TagSizeBytes makes every value stored before the change unreadable.
        /// </summary>
        private const int NonceSizeBytes = 12; // موصى به لـ GCM
        private const int TagSizeBytes = 16;   // أقصى الأطوال

        private readonly byte[]? _key;
        private readonly ILogger<AesSecretProtector> _logger;

        public AesSecretProtector(IConfiguration configuration, ILogger<AesSecretProtector> logger)
        {
            _logger = logger;

            // A missing key leaves _key null, and Protect then throws while Unprotect returns
            // null; a bad key is treated the same way.
            var raw = configuration[KeyPath];
            if (string.IsNullOrWhiteSpace(raw))
            {
                // ليس خطأ — النشر الأول لا مفتاح فيه. الحفظ يمتنع بقول
                // واضح، والقراءة تتجاهل الأسرار لا تكسرها.
                _logger.LogInformation(
                    "{Key} غير مضبوط — حفظ الأسرار في قاعدة البيانات معطَّل.", KeyPath);
                return;
            }

            try
            {
                // The key must decode to exactly 32 bytes. For example, 44 Base64 characters with
                // one '=' of padding decode to 32 bytes.
                var key = Convert.FromBase64String(raw.Trim());
                if (key.Length != KeySizeBytes)
                {
                    // مفتاح خطأ أدهى من لا مفتاح: يُظهر "تعمل" ويحوّل
                    // كل عملية حفظ إلى فشل لاحق.
                    _logger.LogError(
                        "{Key} طوله {Actual} بايت والمطلوب {Expected} — التشفير معطَّل.",
                        KeyPath, key.Length, KeySizeBytes);
                    return;
                }

                _key = key;
            }
            catch (FormatException)
            {
                _logger.LogError("{Key} ليس Base64 صالحاً — التشفير معطَّل.", KeyPath);
            }
        }

        public bool IsConfigured => _key != null;

        public string Protect(string plaintext)
        {
            if (_key == null)
            {
                throw new InvalidOperationException(
                    "تعذّر حفظ السرّ: Secrets:EncryptionKey غير مضبوط. اضبط متغيّر البيئة "
                    + "Secrets__EncryptionKey بمفتاح 32 بايت بترميز Base64 ثم أعد المحاولة.");
            }

            var plain = Encoding.UTF8.GetBytes(plaintext);
            // A fresh random nonce per call means the same plaintext encrypts differently each
            // time; reusing a nonce under one GCM key breaks its guarantees.
            var nonce = RandomNumberGenerator.GetBytes(NonceSizeBytes);
            var cipher = new byte[plain.Length];
            var tag = new byte[TagSizeBytes];

            using var aes = new AesGcm(_key, TagSizeBytes);
            aes.Encrypt(nonce, plain, cipher, tag);

            // Packed length is 12 + 16 + the UTF-8 length of the plaintext, so "abc" gives 31
            // bytes, which is 44 Base64 characters.
            var packed = new byte[NonceSizeBytes + TagSizeBytes + cipher.Length];

            nonce.CopyTo(packed, 0);
            tag.CopyTo(packed, NonceSizeBytes);
            cipher.CopyTo(packed, NonceSizeBytes + TagSizeBytes);

            return Convert.ToBase64String(packed);
        }

        public string? Unprotect(string? protectedValue)
        {
            if (_key == null || string.IsNullOrWhiteSpace(protectedValue))
                return null;

            try
            {
                var packed = Convert.FromBase64String(protectedValue);
                // Anything shorter than 28 bytes cannot hold a nonce and tag. Exactly 28 bytes is
                // an empty secret and decrypts to "".
                if (packed.Length < NonceSizeBytes + TagSizeBytes)
                    return null;

                var nonce = packed.AsSpan(0, NonceSizeBytes);
                var tag = packed.AsSpan(NonceSizeBytes, TagSizeBytes);
                var cipher = packed.AsSpan(NonceSizeBytes + TagSizeBytes);

                var plain = new byte[cipher.Length];
                using var aes = new AesGcm(_key, TagSizeBytes);
                // Decrypt checks the tag before writing any plaintext; a mismatch throws
                // CryptographicException, which is caught below and returned as null.
                aes.Decrypt(nonce, cipher, tag, plain);

                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception ex) when (ex is CryptographicException
                                       || ex is FormatException
                                       || ex is ArgumentException)
            {
                // وسم لا يطابق = عُبث بالقيمة أو غُيّر المفتاح. لا نكسر الواجهة:
                // القيمة لا تُقرأ.
                _logger.LogWarning("تعذّر فكّ تشفير سرّ مخزَّن — سيُتجاهَل ويُستخدم الإعداد من الملف.");
                return null;
            }
        }
    }
}
