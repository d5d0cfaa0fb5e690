using Microsoft.AspNetCore.Identity;

using IxdaLor.ERP.Application.Contracts.Services;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// تنفيذ خدمة التشفير لكلمة المرور.
/// صيغة التخزين هي نفسها خوارزمية ASP.NET Core Identity.
/// </summary>
public class PasswordHasherService : IPasswordHasherService
{
	/// <summary>نُمرّر كائنًا ثابتًا لأن خوارزمية التشفير لا تعتمد على الكائن أبدًا.</summary>
	private static readonly PasswordHasher<object> Hasher = new(null!);

	/// <summary>كائن وهمي ثابت يعمل كـ "مستخدم" داخل المشفّر.</summary>
	private static readonly object HashUser = new();

	/// <summary>
	/// A stored hash shorter than this cannot be an Identity hash, so it is treated as plain text
	/// without trying to decode it.
	/// </summary>
	private const int MinimumEncodedLength = 40;
	private const int MinimumDecodedLength = 33;

	/// <summary>
	/// Blank or whitespace-only passwords are rejected with an exception rather than hashed, so no
	/// account can end up with an empty secret.
	/// </summary>
	public string Hash(string password)
	{
		if (string.IsNullOrWhiteSpace(password))
			throw new ArgumentException("كلمة المرور مطلوبة.", nameof(password));

		return Hasher.HashPassword(HashUser, password);
	}

	/// <summary>
	/// Returns false for empty input or a value that does not look hashed; a rehash-needed result
	/// still counts as a match.
	/// </summary>
	public bool Verify(string storedHash, string password)
	{
		if (string.IsNullOrEmpty(storedHash) || string.IsNullOrEmpty(password))
			return false;

		// إن كانت القيمة المخزّنة نصًّا عاديًّا، نرفض المقارنة صراحةً
		// ليُجبَر المستخدم على إعادة تعيين كلمة المرور.
		if (!IsHashed(storedHash))
			return false;

		var result = Hasher.VerifyHashedPassword(HashUser, storedHash, password);

		// PasswordVerificationResult.SuccessRehashNeeded يعني أن نقبل
		// لكن يجب إعادة التشفير عند الحفظ التالي (تحديث الملح/الخوارزمية).
		return result != PasswordVerificationResult.Failed;
	}

	/// <summary>
	/// Cheap structural check only: Base64 that decodes to at least 33 bytes and starts with 0x00
	/// or 0x01 passes, even if it is not a real hash.
	/// </summary>
	public bool IsHashed(string storedValue)
	{
		if (string.IsNullOrWhiteSpace(storedValue) || storedValue.Length < MinimumEncodedLength)
			return false;

		// محاولة فك Base64 — إن فشلت فالنص عادي قطعًا.
		var buffer = new byte[storedValue.Length];
		// The buffer is as long as the encoded text, which is always enough for the decoded bytes.
		if (!Convert.TryFromBase64String(storedValue, buffer, out var decodedLength))
			return false;

		if (decodedLength < MinimumDecodedLength)
			return false;

		// أول بايت = علامة الإصدار (0 = PBKDF2 v2، 1 = PBKDF2 v3 الحديثة).
		return buffer[0] is 0x00 or 0x01;
	}
}
