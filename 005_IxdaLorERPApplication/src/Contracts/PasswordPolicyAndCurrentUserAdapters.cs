using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Application;

namespace IxdaLor.ERP.Application.Contracts;

public class PasswordPolicySettings
{
    public bool RequireUppercase { get; set; } 
    public bool RequireLowercase { get; set; } 
    public bool RequireDigit { get; set; }  
    public bool RequireSpecialCharacter { get; set; } 
    /// <summary>
    /// Defaults to no character-class rules and a minimum length of four.
    /// </summary>
    public int  MinimumLength { get; set; } = 4;   
}

/// <summary>
/// Single shared instance; the private constructor blocks creating others, and every permission
/// check returns false.
/// </summary>
public sealed class AnonymousCurrentUser : ICurrentUser
{
    private AnonymousCurrentUser() { }
    public Guid Id => Guid.Empty;
    public string Name => string.Empty;
    public string TenantId => string.Empty;
    public Guid? DepartmentId => null;
    public Guid? CurrentBranchId => null;
    public bool IsAuthenticated => false;
    public bool IsMainDepartment => false;
    public bool HasPermission(EnumPermission permission) => false;
    public static readonly AnonymousCurrentUser Instance = new();
}

/// <summary>
/// Adapts the UserLogin entity to the ICurrentUser abstraction
/// consumed by Application code (services, handlers, guards).
///
/// This is the Application-Core boundary: Application code depends on
/// ICurrentUser (an interface), never on the concrete UserLogin class.
/// Swapping the underlying UserLogin entity for a different user
/// representation later requires changes ONLY in this adapter, not
/// across every Application service.
/// </summary>
public sealed class UserLoginCurrentUserAdapter : IAuthenticatedUser
{
    private readonly UserLogin _user;

    /// <summary>
    /// Pre-resolved at construction so both ICurrentUser.DepartmentId
    /// (nullable, from the old interface) and IAuthenticatedUser.DepartmentId
    /// (Guid, unwrapped) read a single resolved value — no null-check
    /// duplication across both properties.
    /// </summary>
    private readonly Guid _departmentId;

    /// <summary>
    /// Pre-resolved at construction (same reasoning as _departmentId):
    /// an adapted UserLogin always has a real department, so
    /// CurrentBranchId and IAuthenticatedUser.CurrentBranchId can never
    /// disagree — both read this one resolved value.
    ///
    /// Branch-selection rule:
    ///   - Non-main department user   → always their own DepartmentId
    ///   - Main-department user with a selected branch → that branch
    ///   - Main-department user with no branch selected → falls back to
    ///     DepartmentId (itself a main department)
    /// </summary>
    private readonly Guid _currentBranchId;

    /// <param name="user">The logged-in user (UserLogin entity with
    /// DepartmentId and SelectedBranchId resolved) to adapt.</param>
    public UserLoginCurrentUserAdapter(UserLogin user)
    {
        // A null user is rejected here; callers wanting the anonymous user go through
        // AsCurrentUser instead.
        _user = user ?? throw new ArgumentNullException(nameof(user));

        // Fails fast rather than letting DepartmentId and CurrentBranchId become Guid.Empty.
        if (!_user.DepartmentId.HasValue)
            throw new InvalidOperationException(
                $"User {_user.Id} ('{_user.Name}') has no DepartmentId — cannot build authenticated CurrentUser. " +
                "Database invariant violated: every user must belong to a department.");

        _departmentId = _user.DepartmentId.Value;
        // For example, a main-department user with SelectedBranchId null gets their own
        // DepartmentId as the branch.
        _currentBranchId = _user.IsMainDepartment
            ? _user.SelectedBranchId ?? _departmentId
            : _departmentId;
    }

    public Guid Id => _user.Id;
    public string Name => _user.Name;
    /// <summary>
    /// Blank or whitespace tenant ids map to "default", so TenantId is never empty for an
    /// authenticated user.
    /// </summary>
    public string TenantId => string.IsNullOrWhiteSpace(_user.TenantId) ? "default" : _user.TenantId;
    
    public bool IsAuthenticated => true;
    public bool IsMainDepartment => _user.IsMainDepartment;
    public bool HasPermission(EnumPermission permission) => _user.HasPermission(permission);
    public Guid DepartmentId => _departmentId;
    public Guid CurrentBranchId => _currentBranchId;

    /// <summary>
    /// Explicit implementations wrap the same resolved values, so both interfaces always report
    /// identical ids.
    /// </summary>
    Guid? ICurrentUser.DepartmentId => _departmentId;
    Guid? ICurrentUser.CurrentBranchId => _currentBranchId;
}

public static class UserLoginCurrentUserExtensions
{
    /// <summary>
    /// Converts any user object into ICurrentUser. Returns Anonymous
    /// when the object isn't a UserLogin instance.
    ///
    /// This overload exists for callers that only have an opaque
    /// object. Prefer the typed overload (AsCurrentUser(this UserLogin?))
    /// everywhere a UserLogin is already in hand — this overload
    /// delegates to it after the pattern match.
    /// </summary>
    public static ICurrentUser AsCurrentUserFromSessionObject(this object sessionUser)
        => (sessionUser as UserLogin).AsCurrentUser();

    /// <summary>
    /// Typed conversion for the common, preferred case: a known
    /// UserLogin (nullable). Null → Anonymous; non-null → adapted
    /// ICurrentUser backed by that user's resolved permissions and
    /// SelectedBranchId.
    ///
    /// Prefer this over AsCurrentUserFromSessionObject(object) whenever the
    /// caller already has a UserLogin in hand — it avoids the runtime
    /// pattern match entirely.
    /// </summary>
    public static ICurrentUser AsCurrentUser(this UserLogin? user)
        => user is not null
            ? new UserLoginCurrentUserAdapter(user)
            : AnonymousCurrentUser.Instance;
}
