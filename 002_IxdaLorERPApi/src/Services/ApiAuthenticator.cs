/*
 * Authenticates users through the unit of work, issues short-lived HMAC-SHA256 JWT access tokens
 * and manages rotating refresh tokens grouped into families. LoginAsync stores the signed-in user
 * on the instance, and HasPermissionAsync and LogoutAsync work from that state. StartSessionAsync
 * opens a family whose id is also the "sid" claim. RefreshAsync swaps one refresh token for a new
 * one and revokes the whole family when a rotated token comes back. EndSessionAsync and
 * SwitchSessionBranchAsync act on every token in a family. Refresh tokens are stored only as
 * SHA-256 hashes, and each session method persists its changes with a single CompleteAsync at the
 * end.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using IxdaLor.ERP.Api.HostBuilders;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Abstractions;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Services;

public class ApiAuthenticator : IApiAuthenticator
{
    /// <summary>
    /// The value of this claim is the refresh-token family id, which SwitchSessionBranchAsync takes
    /// as its session id.
    /// </summary>
    public const string SessionClaim = "sid";

    // رسالة واحدة عامة لكل إخفاقات التجديد: لا تكشف سبب/نوع الرفض
    // لمن يجرّب بتوكنات عشوائية.
    private const string GenericRefreshFailure = "انتهت الجلسة، يُرجى تسجيل الدخول من جديد";

    /// <summary>
    /// These fallbacks apply when Security:AccessTokenMinutes or Security:RefreshTokenDays is
    /// absent from configuration.
    /// </summary>
    private const int DefaultAccessTokenMinutes = 15;
    private const int DefaultRefreshTokenDays = 30;

    // عتبة التقليم: 2× فترة العمر لتبقى علامة «معاد استخدامه» متاحة كشاهد
    // إعادة الاستخدام، ولا تُحذف قبل انقضاء صلاحيتها بكثير.
    private const int PruneAfterMultiplier = 2;

    private readonly IUnitOfWork _unitOfWork;
    private readonly IConfiguration _configuration;
    private readonly ILogger<ApiAuthenticator> _logger;

    /// <summary>
    /// Only LoginAsync sets this and only LogoutAsync clears it; RefreshAsync builds its own user
    /// and leaves it untouched.
    /// </summary>
    private IUserLogin? _currentUser;

    public ApiAuthenticator(
        IUnitOfWork unitOfWork,
        IConfiguration configuration,
        ILogger<ApiAuthenticator> logger)
    {
        _unitOfWork = unitOfWork;
        _configuration = configuration;
        _logger = logger;
    }

    public IUserLogin? CurrentUser => _currentUser;

    public bool MustChangePassword { get; private set; }

    /// <summary>
    /// Read from configuration on each use rather than cached in a field.
    /// </summary>
    private int AccessTokenMinutes =>
        _configuration.GetValue("Security:AccessTokenMinutes", DefaultAccessTokenMinutes);

    private int RefreshTokenDays =>
        _configuration.GetValue("Security:RefreshTokenDays", DefaultRefreshTokenDays);

    // ── الدخول واشتقاق الهوية ────────────────────────────
    public async Task<IUserLogin?> LoginAsync(LoginRequest request, CancellationToken ct)
    {
        // A null result means the name and password were rejected.
        User? user = await _unitOfWork.Users.LoginAsync(new InputModel
        {
            Name = request.Username,
            Password = request.Password
        });

        if (user == null)
        {
            // تشخيص فقط (لا يغيّر رسالة الخطأ العامة المُرجعة للعميل —
            // لا يُكشف سبب الرفض خارج الخادم).
            string typed = request.Username?.Trim() ?? string.Empty;
            // The extra lookup only chooses the logged reason; the client gets the same exception
            // in both cases.
            bool nameExists = await _unitOfWork.Users.FindByNameAsync(typed) != null;
            // Parsed only so the log can name the server and database; a missing connection string
            // gives empty values.
            var csb = new SqlConnectionStringBuilder(
                _configuration.GetConnectionString("ConnectionString") ?? string.Empty);
            _logger.LogWarning(
                "فشل تسجيل دخول: {Reason} | الاسم المُدخَل='{Typed}' | خادم={DataSource} قاعدة={Catalog}",
                nameExists ? "كلمة المرور غير صحيحة (الاسم موجود)" : "لا يوجد مستخدم بهذا الاسم",
                typed, csb.DataSource, csb.InitialCatalog);
            throw new UnauthorizedAccessException(Messages.UserLoginFail);
        }

        // Copied to the UserLogin as well, because GenerateTokenForBranchAsync reads it from there
        // to add the must_change_password claim.
        MustChangePassword = user.MustChangePassword;
        OutputModel model = user.ToLoginModel();
        _currentUser = new UserLogin(
            model.Id,
            model.Name,
            model.PermissionsNames,
            model.DepartmentId,
            model.IsMainDepartment)
        { MustChangePassword = user.MustChangePassword };

        return _currentUser;
    }

    // ── توكن صغير الحجم (<4KB) ────────────────────────────
    // Claims = الصلاحيات (مصدر واحد) + الهوية + الفرع + الجلسة. لا مصفوفات
    // لانهائية، لا حجم الفروع.
    public Task<string> GenerateTokenAsync(IUserLogin user)
        => GenerateTokenForBranchAsync(user, user.DepartmentId, null);

    /// <summary>
    /// A null branchId falls back to the user's department, and a null sessionId leaves out the sid
    /// claim. For example, a user in department D with no branch gets selectedBranchId = D.
    /// </summary>
    public Task<string> GenerateTokenForBranchAsync(
        IUserLogin user,
        Guid? branchId,
        Guid? sessionId = null)
    {
        // القسم إلزامي لكل مستخدم؛ هذا الفحص تحصين من الطبقة الخارجية
        // لأي مسار لاحق.
        if (user.DepartmentId == null)
        {
            throw new InvalidOperationException(
                $"Cannot issue token for user {user.Id} ('{user.Name}') — DepartmentId is required. " +
                $"Database invariant violated: every user must belong to a department.");
        }

        // Jti is a fresh Guid, so two tokens issued in the same second still differ.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, user.Id.ToString()),
            new(ClaimTypes.Name, user.Name),
            new(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
            // قسم المستخدم — مصدر الحق
            new("departmentId", user.DepartmentId!.Value.ToString()),
            // الفرع التشغيلي الحالي (يتغيّر بتبديل الفرع دون إعادة دخول)
            new("selectedBranchId", (branchId ?? user.DepartmentId.Value).ToString()),
        };

        if (sessionId.HasValue)
        {
            claims.Add(new Claim(SessionClaim, sessionId.Value.ToString()));
        }

        // Falls back to "default" when ApplicationSettings:TenantId is not configured.
        claims.Add(new Claim("tenant_id",
            _configuration["ApplicationSettings:TenantId"] ?? "default"));

        // Users that are not the concrete UserLogin get neither claim, and CurrentUser then treats
        // them as not main-department.
        if (user is UserLogin ul)
        {
            claims.Add(new Claim("isMainDepartment", ul.IsMainDepartment.ToString()));
            if (ul.MustChangePassword)
            {
                claims.Add(new Claim("must_change_password", "true"));
            }
        }

        // الصلاحيات كمصدر واحد: claims (بدل DB lookup لكل طلب)
        foreach (string permission in user.Permissions)
        {
            // Each permission name becomes its own claim, so token size grows with the permission
            // count.
            claims.Add(new Claim("permission", permission));
        }

        // Whatever validates these tokens must use the same UTF-8 bytes of this secret.
        var signingKey = new SigningCredentials(
            new SymmetricSecurityKey(Encoding.UTF8.GetBytes(CustomJwtAuthExtention.ReadJwtSecretKey(_configuration))),
            SecurityAlgorithms.HmacSha256);

        // Only the expiry is set: with the default, 15 minutes after UtcNow.
        var jwt = new JwtSecurityToken(
            claims: claims,
            expires: DateTime.UtcNow.AddMinutes(AccessTokenMinutes),
            signingCredentials: signingKey);

        // All the work is synchronous and is wrapped in a completed task.
        return Task.FromResult(new JwtSecurityTokenHandler().WriteToken(jwt));
    }

    // ── الجلسة: دخول/تجديد/خروج/تبديل فرع (Rotation + كشف إعادة الاستخدام) ──

    public async Task<SessionTokens> StartSessionAsync(
        IUserLogin user, Guid? selectedBranchId, string? ip, string? userAgent)
    {
        // With the default of 30 days, the cutoff passed is 60 days before now.
        await _unitOfWork.RefreshTokens.PruneAsync(
            user.Id, DateTime.Now.AddDays(-RefreshTokenDays * PruneAfterMultiplier));

        // One id serves as the family key for refresh tokens and as the sid claim of every access
        // token in this session.
        Guid familyId = Guid.NewGuid();

        string accessToken = await GenerateTokenForBranchAsync(user, selectedBranchId, familyId);
        // The branch stored with the refresh token matches the selectedBranchId claim just issued.
        Guid branchId = selectedBranchId ?? user.DepartmentId!.Value;
        (RefreshToken _, string rawRefreshToken) =
            await IssueRefreshTokenAsync(user.Id, familyId, branchId, ip, userAgent);

        // This saves the refresh token added by IssueRefreshTokenAsync.
        await _unitOfWork.CompleteAsync();
        return new SessionTokens(accessToken, rawRefreshToken);
    }

    public async Task<RefreshResult> RefreshAsync(string rawRefreshToken, string? ip, string? userAgent)
    {
        // Every failure path returns this same message with null tokens, so callers cannot tell an
        // empty, unknown, reused, expired or disabled token apart.
        if (string.IsNullOrWhiteSpace(rawRefreshToken))
        {
            return new RefreshResult(null, GenericRefreshFailure);
        }

        // Lookup goes through the hash because the raw value is never stored.
        RefreshToken? stored =
            await _unitOfWork.RefreshTokens.FindByHashAsync(HashToken(rawRefreshToken));

        if (stored == null)
        {
            return new RefreshResult(null, GenericRefreshFailure);
        }

        // كشف سرقة/إعادة استخدام: توكن سبق تدويره = افتراض اختراق
        // العائلة، إبطالها بالكامل (المهاجم وصاحب التوكن كلاهما يُرفضان).
        if (stored.WasRotated)
        {
            // This check runs before IsActive, so a reused token that is also inactive still
            // revokes the family instead of failing quietly.
            await this.RevokeFamilyAsync(
                stored.FamilyId,
                "reuse-detected");
            await this._unitOfWork.CompleteAsync();
            return new RefreshResult(null, GenericRefreshFailure);
        }

        // Expiry was set with DateTime.Now in IssueRefreshTokenAsync, so the comparison uses the
        // same local clock.
        if (!stored.IsActive(DateTime.Now))
        {
            return new RefreshResult(null, GenericRefreshFailure);
        }

        // هوية طازجة من قاعدة البيانات عند كل تجديد: صلاحيات/أقسام/فروع
        // محدّثة آنيًا + إبطال العائلة إذا لم تعد بيانات المستخدم متاحة.
        OutputModel? data = await _unitOfWork.Users.GetSessionLoginDataAsync(stored.UserId);
        // A user with no data or no department revokes the family, so the session cannot be
        // renewed any further.
        if (data == null || data.DepartmentId == null)
        {
            await RevokeFamilyAsync(stored.FamilyId, "user-disabled");
            await _unitOfWork.CompleteAsync();
            return new RefreshResult(null, GenericRefreshFailure);
        }

        var user = new UserLogin(
            data.Id, data.Name, data.PermissionsNames,
            data.DepartmentId, data.IsMainDepartment)
        { MustChangePassword = data.MustChangePassword };

        // A main-department user keeps the branch stored on the token, which may have been
        // switched. Anyone else is pinned back to their own department, even if an earlier token
        // held another branch.
        Guid branchId = data.IsMainDepartment
            ? stored.SelectedBranchId
            : data.DepartmentId!.Value;

        string accessToken =
            await GenerateTokenForBranchAsync(user, branchId, stored.FamilyId);

        (RefreshToken replacement, string rawReplacement) = await IssueRefreshTokenAsync(
            stored.UserId, stored.FamilyId, branchId, ip, userAgent);

        // Revoked only after the replacement exists, so its Id can be recorded with the reason
        // "rotated".
        stored.Revoke("rotated", replacement.Id);

        // One save persists the new token and the revocation of the old one together.
        await _unitOfWork.CompleteAsync();
        return new RefreshResult(new SessionTokens(accessToken, rawReplacement), null);
    }

    /// <summary>
    /// Blank or unknown tokens return silently. A known token revokes its whole family, not only
    /// itself.
    /// </summary>
    public async Task EndSessionAsync(string rawRefreshToken)
    {
        if (string.IsNullOrWhiteSpace(rawRefreshToken))
        {
            return;
        }

        RefreshToken? stored =
            await _unitOfWork.RefreshTokens.FindByHashAsync(HashToken(rawRefreshToken));
        if (stored == null)
        {
            return;
        }

        await RevokeFamilyAsync(stored.FamilyId, "logout");
        await _unitOfWork.CompleteAsync();
    }

    // تبديل الفرع: تطبيقه فورًا على جميع توكنات العائلة النشطة.
    public async Task SwitchSessionBranchAsync(Guid sessionId, Guid branchId)
    {
        // The sessionId is the family id from the sid claim. Only active tokens get the new
        // branch, and the next refresh carries it into a new access token. Access tokens already
        // issued keep their old selectedBranchId until they are replaced.
        IEnumerable<RefreshToken> family = await _unitOfWork.RefreshTokens.GetFamilyAsync(sessionId);
        DateTime now = DateTime.Now;
        foreach (RefreshToken token in family.Where(t => t.IsActive(now)))
        {
            token.SwitchBranch(branchId);
        }

        await _unitOfWork.CompleteAsync();
    }

    public Task<bool> ValidateTokenAsync(string token)
        => Task.FromResult(true);

    public Task LogoutAsync()
    {
        // This only clears the in-memory user; refresh tokens are revoked through EndSessionAsync.
        _currentUser = null;
        return Task.CompletedTask;
    }

    // ── الصلاحيات من المستخدم الحالي (صفر اتصال قاعدة بيانات) ──────────────
    public Task<bool> HasPermissionAsync(Core.EnumPermission permission)
        => Task.FromResult(_currentUser?.HasPermission(permission) ?? false);

    // ── مساعدات الجلسة ────────────────────────────────────────────────────

    private async Task<(RefreshToken Token, string RawToken)> IssueRefreshTokenAsync(
        Guid userId, Guid familyId, Guid selectedBranchId,
        string? ip, string? userAgent)
    {
        // 64 random bytes become an 88-character Base64 string.
        string raw = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
        // Only the hash is kept. Expiry is RefreshTokenDays from local now, and the user agent is
        // cut to 256 characters.
        var entity = new RefreshToken(
            userId,
            HashToken(raw),
            familyId,
            selectedBranchId,
            DateTime.Now.AddDays(RefreshTokenDays),
            ip,
            Truncate(userAgent, 256));

        await _unitOfWork.RefreshTokens.AddAsync(entity);
        // The raw value is returned here once; the store cannot give it back later.
        return (entity, raw);
    }

    /// <summary>
    /// Revokes every token in the family whatever its state. The caller must call CompleteAsync for
    /// this to be saved.
    /// </summary>
    private async Task RevokeFamilyAsync(Guid familyId, string reason)
    {
        IEnumerable<RefreshToken> family = await _unitOfWork.RefreshTokens.GetFamilyAsync(familyId);
        foreach (RefreshToken token in family)
        {
            token.Revoke(reason);
        }
    }

    /// <summary>
    /// SHA-256 of the UTF-8 bytes, Base64-encoded into 44 characters. It is deterministic, so the
    /// same raw token always finds the same row.
    /// </summary>
    private static string HashToken(string rawToken)
        => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(rawToken)));

    /// <summary>
    /// For example, a 300-character value keeps its first 256 characters; null passes through
    /// unchanged.
    /// </summary>
    private static string? Truncate(string? value, int maxLength)
        => value is null || value.Length <= maxLength ? value : value[..maxLength];
}
