/*
 * Checks which transaction dates DateGuard.ValidateAsync lets through, using stub users, fiscal
 * years and settings. A null result means the date passes, and a refusal carries
 * ResponseState.Unacceptable. The cases cover the back-dating window, future dates, missing or
 * closed fiscal years and callers that are not signed in.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Tests.Application;

public class DateGuardTests
{
    /// <summary>
    /// A signed-in user in the main department with every permission, so only the date rules can
    /// refuse.
    /// </summary>
    private sealed class User : IAuthenticatedUser
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string? TenantId => "t";
        public string Name => "u";
        Guid? ICurrentUser.DepartmentId => DepartmentId;
        Guid? ICurrentUser.CurrentBranchId => CurrentBranchId;
        public Guid DepartmentId { get; } = Guid.NewGuid();
        public Guid CurrentBranchId => DepartmentId;
        public bool IsAuthenticated => true;
        public bool IsMainDepartment => true;
        public bool HasPermission(EnumPermission permission) => true;
    }

    /// <summary>
    /// Not authenticated, with no tenant, department or permissions.
    /// </summary>
    private sealed class Anonymous : ICurrentUser
    {
        public Guid Id => Guid.Empty;
        public string? TenantId => null;
        public string Name => "";
        public Guid? DepartmentId => null;
        public Guid? CurrentBranchId => null;
        public bool IsAuthenticated => false;
        public bool IsMainDepartment => false;
        public bool HasPermission(EnumPermission permission) => false;
    }

    /// <summary>
    /// Finds the first year whose range holds the date. Every other member throws, so a test fails
    /// if the guard reaches one of them.
    /// </summary>
    private sealed class Years(params FiscalYear[] years) : IFiscalYearRepository
    {
        public Task<FiscalYear?> GetByDateAsync(DateTime date) => Task.FromResult(years.FirstOrDefault(y => y.IsDateInRange(date)));
        public Task AddAsync(FiscalYear entity) => throw new NotSupportedException();
        public Task<FiscalYear?> FindAsync(Guid id) => throw new NotSupportedException();
        public Task<FiscalYear?> GetByCodeAsync(string code) => throw new NotSupportedException();
        public Task<FiscalYear?> GetActiveAsync() => throw new NotSupportedException();
        public Task<IReadOnlyList<FiscalYear>> GetAllAsync() => throw new NotSupportedException();
        public Task<bool> CodeExistsAsync(string code) => throw new NotSupportedException();
    }

    /// <summary>
    /// Answers only the back-dating key with the given number of days and returns the caller's
    /// default for any other key. Every other member throws.
    /// </summary>
    private sealed class Window(int days) : ISettingsService
    {
        public T Get<T>(string key, T defaultValue = default!, SettingScope scope = SettingScope.Global, Guid? scopeId = null)
            => key == "DateGuard.BackdateWindowDays" ? (T)(object)days : defaultValue;
        public bool TryGet<T>(string key, out T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null) => throw new NotSupportedException();
        public Task SetAsync<T>(string key, T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task SetRawAsync(string key, string? rawValue, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task DeleteAsync(string key, SettingScope scope, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task<IReadOnlyDictionary<string, string?>> GetAllAsync(SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task RefreshCacheAsync(CancellationToken ct = default) => throw new NotSupportedException();
    }

    /// <summary>
    /// All dates are offsets from midnight today, so time of day plays no part.
    /// </summary>
    private static readonly DateTime Today = DateTime.Now.Date;

    /// <summary>
    /// The year runs from a year before today to a year after, so the fiscal year alone never
    /// refuses a test date.
    /// </summary>
    private static FiscalYear OpenYear() => new("Y", Today.AddYears(-1), Today.AddYears(1), Guid.NewGuid());

    [Fact]
    public async Task A_date_within_the_window_of_an_open_year_passes()
    {
        var guard = new DateGuard(new User(), new Years(OpenYear()), new Window(7));

        Assert.Null(await guard.ValidateAsync(Today));
        // With a 7-day window, exactly 7 days back still passes, so the boundary day is included.
        Assert.Null(await guard.ValidateAsync(Today.AddDays(-7)));
    }

    [Fact]
    public async Task Future_dates_dates_outside_any_year_closed_years_and_old_dates_are_refused()
    {
        var closed = OpenYear();
        closed.Close(Guid.NewGuid());

        // Settings are null here, which the guard tolerates. A day ahead is refused even inside an
        // open year.
        var future = await new DateGuard(new User(), new Years(OpenYear()), null!).ValidateAsync(Today.AddDays(1));
        var noYear = await new DateGuard(new User(), new Years(), null!).ValidateAsync(Today);
        var inClosed = await new DateGuard(new User(), new Years(closed), null!).ValidateAsync(Today);
        // 8 days back is one day past the 7-day window.
        var tooOld = await new DateGuard(new User(), new Years(OpenYear()), new Window(7)).ValidateAsync(Today.AddDays(-8));

        // Each result must be non-null and carry Unacceptable.
        Assert.All(new[] { future, noYear, inClosed, tooOld }, r => Assert.Equal(ResponseState.Unacceptable, r!.Value.State));
    }

    [Fact]
    public async Task Without_settings_the_window_is_seven_days_and_a_negative_window_allows_only_today()
    {
        // With null settings, 8 days back is refused, which matches a default window of 7 days.
        Assert.NotNull(await new DateGuard(new User(), new Years(OpenYear()), null!).ValidateAsync(Today.AddDays(-8)));
        // A window of −3 refuses even yesterday, so only today passes.
        Assert.NotNull(await new DateGuard(new User(), new Years(OpenYear()), new Window(-3)).ValidateAsync(Today.AddDays(-1)));
    }

    [Fact]
    public async Task Callers_that_are_not_signed_in_users_are_not_checked()
    {
        // No fiscal year exists and the date is 30 days ahead, yet an anonymous caller passes.
        Assert.Null(await new DateGuard(new Anonymous(), new Years(), null!).ValidateAsync(Today.AddDays(30)));
    }
}
