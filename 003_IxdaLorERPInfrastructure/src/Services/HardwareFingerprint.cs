using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Versioning;

namespace IxdaLor.ERP.Infrastructure.Services
{
    /// <summary>
    /// بصمة الأجهزة — نفس خوارزمية مولّد النسخة المرخَّصة (LicenseGenerator.Core.HardwareFingerprint).
    /// يجب أن تبقيا متطابقتين حرفًا بحرف.
    ///
    /// المكونات الأربعة كما ترجعها WMI (Windows فقط): أسماء مكوّنات الأجهزة.
    /// وإذا لم يُرجع بعضها بيانات فالترتيب ثابت + "|" الفاصل.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class HardwareFingerprint
    {
        // الخوارزمية محفوظة ضد الانجراف: أي تغيير يكسر هذه الثوابت فورًا.
        // يجب أن تبقى هذه القيم متطابقة في:
        //   • src/IxdaLor.ERP.Infrastructure/Services/HardwareFingerprint.cs
        //   • tools/LicenseGenerator/LicenseGenerator.Core/HardwareFingerprint.cs
        // SHA-256 of the joined string BOARD-A1|CPU-B2|BIOS-C3|DISK-D4 (must match tools/LicenseGenerator)
        public const string GoldenInputJoined = "BOARD-A1|CPU-B2|BIOS-C3|DISK-D4";
        /// <summary>
        /// Selftest hashes GoldenInputJoined and compares the result with this value, so the two
        /// constants must be changed together.
        /// </summary>
        public const string GoldenHash        = "812e162efb8ba70dda9b7dad4dd6042e5b5e2c1f4f3cb97bb492c47a1fa7aada";

        /// <summary>
        /// The value is computed once per process and reused. Hardware changes are not picked up
        /// until a restart.
        /// </summary>
        private static readonly Lazy<string> _cached = new(Compute);

        /// <summary>بصمة السيرفر الحالية (hex لكل 64 خانة).</summary>
        public static string Current => _cached.Value;

        /// <summary>
        /// اختبار قبل الإطلاق: يتأكد أن الخوارزمية لم تنجرف ضد golden،
        /// ويرمي استثناءً عند أي اختلاف.
        /// </summary>
        public static void Selftest()
        {
            // The golden string is split into four parts and put through the same hashing path as
            // the real components, so any drift in joining or encoding shows up here.
            var computedHash = HashComponents(GoldenInputJoined.Split('|'));
            if (!string.Equals(computedHash, GoldenHash, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    $"HardwareFingerprint algorithm drift detected. " +
                    $"Expected {GoldenHash} got {computedHash}. " +
                    "Algorithm no longer matches the license authority — every customer .lic will fail validation.");
            }
        }

        private static string Compute()
        {
            // الترتيب الثابت للمكوّنات (مهم! — يجب أن يطابق الموجود في مولّد المفاتيح)
            var components = new[]
            {
                QueryFirst("Win32_BaseBoard",   "SerialNumber"),
                QueryFirst("Win32_Processor",   "ProcessorId"),
                QueryFirst("Win32_BIOS",        "SerialNumber"),
                QueryFirst("Win32_DiskDrive",   "SerialNumber", "MediaType='Fixed hard disk media'")
            };

            // At least two of the four components must be non-blank. For example, if only the CPU
            // and BIOS values return, the count is 2 and the hash is still computed, with the
            // missing components left as empty strings in their positions.
            var knownCount = components.Count(c => !string.IsNullOrWhiteSpace(c));
            if (knownCount < 2)
            {
                throw new InvalidOperationException(
                    $"Hardware fingerprint cannot be computed: only {knownCount}/4 WMI components returned data. " +
                    "WMI may be disabled or restricted on this machine.");
            }

            return HashComponents(components);
        }

        private static string HashComponents(string[] components)
        {
            // The separator and the order of components are part of the hash. Changing either one
            // produces a different fingerprint for every machine.
            var joined = string.Join("|", components);
            var hash   = SHA256.HashData(Encoding.UTF8.GetBytes(joined));
            // The result is 32 bytes, written as 64 lowercase hex characters. Convert.ToHexString
            // gives uppercase, so it is lowered to keep the comparison with GoldenHash exact.
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// استعلام WMI آمن: يعيد أول قيمة لا فارغة لخاصية معينة مع where clause اختياري.
        /// يعيد "" (نص فارغ) عند الفشل بدل الـnull لأننا نحتاج ضمان ثبات الترتيب.
        /// </summary>
        private static string QueryFirst(string wmiClass, string property, string? whereClause = null)
        {
            try
            {
                var query = whereClause == null
                    ? $"SELECT {property} FROM {wmiClass}"
                    : $"SELECT {property} FROM {wmiClass} WHERE {whereClause}";

                using var searcher = new ManagementObjectSearcher(query);
                foreach (var obj in searcher.Get())
                {
                    // Each value is trimmed, so surrounding whitespace in a WMI value does not
                    // change the fingerprint.
                    var value = obj[property]?.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                        return value.Trim();
                }
            }
            catch
            {
                // WMI قد يكون معطَّل أو لا تتوفر الصلاحيات — سنعتمد على المكوّنات الأخرى
            }

            // An empty string keeps the component's position in the join. A null would also join
            // as empty but would not be counted as known.
            return "";
        }
    }
}
