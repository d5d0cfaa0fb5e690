using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// خدمة استرداد كلمة المرور.
/// مبادئ الأمان (OWASP Forgot Password / Account Recovery) المطبّقة هنا:
/// 1) لا تسريب لوجود الحساب: رسالة واحدة عامة في الحالتين.
/// 2) الرمز عشوائيّ في RandomNumberGenerator ولا يُخزَّن إلا hash=SHA-256،
///    ويُقارَن بمدّة ثابتة الزمن.
/// 3) الرمز لمرة واحدة وبمهلة قصيرة، ويُبطَل كل رموز المستخدم عند كل طلب أو تغيير.
/// 4) تقييد الطلبات: حدّ أقصى للرموز الصادرة خلال فترة لكل مستخدم.
/// 5) حدّ محاولات إدخال الرمز (مرتبط بلوغىّ Account Lockout).
/// </summary>
public class PasswordResetService(
	IUnitOfWork unitOfWork,
	IPasswordHasherService passwordHasher,
	IEmailService emailService,
	ICurrentUser currentUser,
	IOptions<PasswordPolicySettings> passwordPolicy,
	ILogger<PasswordResetService> logger)
	: IPasswordResetService
{
	/// <summary>
	/// 32 characters, so each random pick carries 5 bits; 8 picks give 40 bits.
	/// </summary>
	private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
	private const int CodeLength = 8;
	/// <summary>
	/// Also the rate-limit window: at most 3 codes per user in any 15-minute span.
	/// </summary>
	private const int TokenLifetimeMinutes = 15;
	private const int MaxCodesPerWindow = 3;
	private readonly IUnitOfWork _unitOfWork = unitOfWork;
	private readonly IPasswordHasherService _passwordHasher = passwordHasher;
	private readonly IEmailService _emailService = emailService;
	private readonly ICurrentUser _currentUser = currentUser;
	private readonly PasswordPolicySettings _passwordPolicy = passwordPolicy.Value;
	private readonly ILogger<PasswordResetService> _logger = logger;

	private static string GenericRequestMessage => Messages.PasswordResetCodeSentGeneric;
	private static string GenericResetFailureMessage => Messages.PasswordResetCodeInvalid;

	/// <summary>
	/// Every branch returns the same success message, so the response never reveals whether the
	/// account exists, has an email, is rate limited or the mail failed.
	/// </summary>
	public async Task<Response> RequestCodeAsync(string username, string requestIp, CancellationToken ct = default)
	{
		// نُرجع دائمًا النجاح بنفس الرسالة مهما كانت النتيجة.
		if (string.IsNullOrWhiteSpace(username))
			return Response.Success(GenericRequestMessage);

		var user = await _unitOfWork.Users.FindByNameAsync(username.Trim());
		if (user is null || string.IsNullOrWhiteSpace(user.Email))
		{
			// ملاحظة أمنيّة: لا تميّز في الاستجابة بين "غير موجود" و"بلا بريد"،
			// لكن السجل الداخلي يحفظ الحالة لمراجعة السجلات.
			_logger.LogInformation("طلب استرداد لحساب غير موجود أو بلا بريد: {User}", username);
			return Response.Success(GenericRequestMessage);
		}

		var since = DateTime.Now.AddMinutes(-TokenLifetimeMinutes);
		var issued = await _unitOfWork.PasswordResetTokens.CountIssuedSinceAsync(user.Id, since);
		// The 4th request within the window is dropped silently, still reporting success.
		if (issued >= MaxCodesPerWindow)
		{
			_logger.LogWarning("تجاوز حدّ طلبات الاسترداد للمستخدم {UserId}", user.Id);
			return Response.Success(GenericRequestMessage);
		}

		// إبطال كل الرموز السابقة قبل إصدار الرمز الجديد.
		await _unitOfWork.PasswordResetTokens.InvalidateAllForUserAsync(user.Id);

		// The plain code leaves this method only in the email; only its hash is saved.
		var code = GenerateCode();
		var token = new PasswordResetToken(
			user.Id,
			HashCode(code),
			DateTime.Now.AddMinutes(TokenLifetimeMinutes),
			requestIp);
		await _unitOfWork.PasswordResetTokens.AddAsync(token);
		// The token is committed before sending, so a failed email still leaves a stored, usable
		// code.
		await _unitOfWork.CompleteAsync();

		var sent = await _emailService.SendPasswordResetCodeAsync(user.Email, user.Name ?? "مستخدم", code, TokenLifetimeMinutes);
		if (!sent)
		{
			_logger.LogError("تعذّر إرسال رمز الاسترداد للمستخدم {UserId}", user.Id);
		}

		return Response.Success(GenericRequestMessage);
	}

	/// <summary>
	/// Password policy is checked first, so policy errors are returned even for unknown users or
	/// wrong codes.
	/// </summary>
	public async Task<Response> ResetWithCodeAsync(string username, string code, string newPassword, CancellationToken ct = default)
	{
		var validator = new SharesValidation();
		await validator.MeetsPasswordPolicy(
			newPassword,
			"newPassword",
			Titles.UserPassword,
			_passwordPolicy.MinimumLength,
			_passwordPolicy.RequireUppercase,
			_passwordPolicy.RequireLowercase,
			_passwordPolicy.RequireDigit,
			_passwordPolicy.RequireSpecialCharacter);
		if (validator.Errors.Count > 0)
		{
			return Response.Fail(validator, ResponseState.BadRequest);
		}

		if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(code))
		{
			return Response.Fail(ResponseState.BadRequest, GenericResetFailureMessage);
		}

		var user = await _unitOfWork.Users.FindByNameAsync(username.Trim());
		if (user is null)
		{
			// نفس الرسالة كما لو أن الرمز خاطئ — لا تمييز بين الحالتين.
			return Response.Fail(ResponseState.BadRequest, GenericResetFailureMessage);
		}

		var now = DateTime.Now;
		// Filtered again in memory against the same instant used for this whole check.
		var candidates = (await _unitOfWork.PasswordResetTokens.GetUsableAsync(user.Id))
			.Where(t => t.IsUsable(now))
			.ToList();

		// Normalised to match how codes are hashed on issue; lowercase or padded input still
		// matches.
		var normalizedCode = code.Trim().ToUpperInvariant();
		var expectedHash = HashCode(normalizedCode);

		var matched = candidates.FirstOrDefault(t => FixedTimeEquals(t.CodeHash, expectedHash));

		// A wrong code counts against every still-usable token of the user, not just one.
		if (matched is null)
		{
			// تسجيل محاولة فاشلة على كل الرموز المتبقية — لتفعيل حدّ المحاولات.
			foreach (var t in candidates)
				t.RegisterFailedAttempt();
			await _unitOfWork.CompleteAsync();

			return Response.Fail(ResponseState.BadRequest, GenericResetFailureMessage);
		}

		// --- النجاح: نُجري كل الإجراءات بقول واحد ---
		matched.MarkUsed();

		// إلغاء كل الرموز الأخرى للمستخدم (لربما رمز ثانٍ قبل هذا)
		await _unitOfWork.PasswordResetTokens.InvalidateAllForUserAsync(user.Id);

		// إغلاق كل الجلسات (حتى التي سجّلت دخول على أجهزة أخرى).
		await _unitOfWork.RefreshTokens.RevokeAllForUserAsync(user.Id, "password-changed");

		// The new password is trimmed before hashing, while policy was checked on the untrimmed
		// value.
		user.ChangePassword(_passwordHasher.Hash(newPassword.Trim()));

		await _unitOfWork.UserLogs.AddAsync(new UserLog(
			user.Id,
			LogProcessType.Edit,
			string.Format(Messages.PasswordRecoveredByEmailCode, user.Name)));

		// Token use, invalidation, session revocation, the password change and the log are saved
		// in one commit.
		await _unitOfWork.CompleteAsync();

		return Response.Success(Messages.PasswordChangedLoginAgain);
	}

	/// <summary>
	/// Requires the Manage permission; deleted users are reported as not found.
	/// </summary>
	public async Task<Response<string>> AdminResetAsync(Guid userId, CancellationToken ct = default)
	{
		if (!_currentUser.HasPermission(EnumPermission.EditSetting))
		{
			return Response.Fail(ResponseState.Forbidden);
		}

		var user = await _unitOfWork.Users.FindAsync(userId);
		if (user is null || user.IsDelete)
		{
			return Response.Fail(ResponseState.NotFound, Messages.UserNotFound);
		}

		// Reuses the 8-character code generator, so the temporary password is 8 characters from
		// the code alphabet.
		var temporaryPassword = GenerateCode();
		user.ResetPasswordToTemporary(_passwordHasher.Hash(temporaryPassword));

		// إبطال كل الرموز المفتوحة لهذا الحساب (لو أطلق الراغب رمزاً على الحساب ثم جاء المدير بـ"نسيان نفسه").
		await _unitOfWork.PasswordResetTokens.InvalidateAllForUserAsync(user.Id);

		// إنهاء كل الجلسات المفتوحة على كل الأجهزة — الدخول التالي سيُجبر على التغيير بسبب IsResetPassword.
		await _unitOfWork.RefreshTokens.RevokeAllForUserAsync(user.Id, "password-changed");

		// Logged under the acting administrator, not the affected user.
		await _unitOfWork.UserLogs.AddAsync(new UserLog(
			_currentUser.Id,
			LogProcessType.Edit,
			string.Format(Messages.PasswordResetToTemporary, user.Name)));

		await _unitOfWork.CompleteAsync();

		// The temporary password is returned in plain text once; only its hash is stored.
		return Response.Success<string>(temporaryPassword);
	}

	/// <summary>
	/// رمز بحروف كبيرة + أرقام، استثنينا المتشابهات (0/O, 1/I) لسهولة الكتابة.
	/// قوة الرمز: 32^8 ≈ 10^12 نسبة إلى مهلة 15 دقيقة ومحاولات محدودة 
	/// = اختراق بالقوة الغاشمة غير عملي.
	/// </summary>
	private static string GenerateCode()
	{
		// GetInt32 gives an unbiased index, so each character is uniform over the alphabet.
		var chars = new char[CodeLength];
		for (int i = 0; i < CodeLength; i++)
			chars[i] = CodeAlphabet[RandomNumberGenerator.GetInt32(CodeAlphabet.Length)];
		return new string(chars);
	}

	private static string HashCode(string code)
	{
		// نُطبّق SHA-256 بدلاً من تخزين الرمز النصّيّ.
		// المزايا:
		//   • الرمز لا يُخزَّن أبدًا — حتى من له حقّ قراءة الجدول يرى التجزئة فقط.
		//   • التحويل إلى UPPER قبل التجزئة: إن كتب المستخدم a3f8... بحروف صغيرة ينجح.
		//   • التجزئة بهذا الشكل لا تُكشف بها أطوال الرموز (كلها 44 بايت مهما كانت الأصل).
		var normalized = code.Trim().ToUpperInvariant();
		// The 32-byte digest becomes a 44-character Base64 string regardless of input length.
		var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(normalized));
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// قارن تجزئتين بزمن ثابت — أساسيّ لمنع تسريب معلومات عبر توقيت الردّ.
	/// </summary>
	private static bool FixedTimeEquals(string storedHash, string candidateHash)
	{
		// Both strings are 44-character Base64, so lengths match and the comparison covers all
		// bytes.
		var storedBytes = Encoding.UTF8.GetBytes(storedHash);
		var candidateBytes = Encoding.UTF8.GetBytes(candidateHash);
		return CryptographicOperations.FixedTimeEquals(storedBytes, candidateBytes);
	}
}
