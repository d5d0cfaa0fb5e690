using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;

namespace IxdaLor.ERP.Web.Infrastructure.Auth;

/// <summary>
/// يخزّن التوكن بشكل مشفّر على المتصفح (ProtectedLocalStorage).
/// </summary>

// Using .v2 keys + cleanup of the v1 (plain) keys makes existing sessions start
// signed-out once after this upgrade, so nothing is left as plaintext forever.
// Reconnect-safe: storage errors do NOT fail the component (they leave it usable),
// so a reconnect never shows the error page. If the storage is genuinely
// undecryptable (CryptographicException -> server restarted with new data-protection
// keys) the old blob can NEVER be read and would break the console on every reload,
// so we purge it and reset to "signed out". Any other error leaves the stored session
// untouched and loading is retried on the next call.
//
// Refresh: exposes the short-lived access token plus the longer-lived refresh token
// (persisted under v2 keys). RefreshLock serialises refresh attempts.
/// <summary>
/// إشعار انتهاء الجلسة: يُطلق حدث SessionExpired عند انتهاء الجلسة فتعرض الواجهة
/// رسالة واضحة ("انتهت جلسة الدخول") بدل التحويل الصامت لصفحة الدخول.
/// </summary>
public sealed class TokenStore(ProtectedLocalStorage storage)
{
    private ProtectedLocalStorage _storage = storage;
    private const string TokenKey = "erp.token.v2";
    private const string RefreshKey = "erp.refresh.v2";
    private bool _loaded;
    private Task? _loading;

    public string? Token { get; private set; }
    public string? RefreshToken { get; private set; }

    /// <summary>
    /// يُطلق لما الجلسة تنتهي؛ الواجهة تشترك وتعرض رسالة الانتهاء.
    /// </summary>
    public event Action? SessionExpired;

    // المطالبة الإجبارية بتغيير كلمة السر: يُطلق هذا فتنتقل الواجهة لصفحة تغيير
    // كلمة المرور بدل رسالة "انتهت الجلسة".
    public event Action? MustChangePassword;

    public void NotifySessionExpired() => SessionExpired?.Invoke();

    public void NotifyMustChangePassword() => MustChangePassword?.Invoke();

    /// <summary>
    /// يحمّل التوكنات من التخزين مرة واحدة (التحميل السابق يكفي).
    /// </summary>
    public async Task EnsureLoadedAsync()
    {
        if (_loaded)
        {
            return;
        }

        // A second caller arriving mid-load awaits the same in-flight read instead of starting a
        // parallel one.
        var loading = _loading ??= LoadAsync();
        try
        {
            await loading;
        }
        finally
        {
            if (ReferenceEquals(_loading, loading))
            {
                _loading = null;
            }
        }
    }

    private async Task LoadAsync()
    {
        // Purge any legacy plaintext tokens from earlier builds.
        foreach (var legacy in LegacyKeys)
        {
            // Each delete is attempted independently; a failure on one legacy key never stops the
            // other or the v2 read below.
            try { await _storage.DeleteAsync(legacy); } catch { }
        }

        var undecryptable = false;
        try
        {
            var token = await _storage.GetAsync<string>(TokenKey);
            var refresh = await _storage.GetAsync<string>(RefreshKey);

            Token = token.Success ? token.Value : null;
            RefreshToken = refresh.Success ? refresh.Value : null;
            _loaded = true;
        }
        catch (Exception ex) when (IsUndecryptable(ex))
        {
            // Data-protection keys rotated — the old token can never be read
            // again. Purge and start signed-out (no login loop).
            undecryptable = true;
            _loaded = true;
        }
        catch
        {
            // Transient/prerender — retry next call. Do NOT clear the session.
            _loaded = false;
        }

        if (undecryptable)
        {
            Token = null;
            RefreshToken = null;
            // Purge failure is swallowed because the in-memory tokens are already null, so the
            // session reads as signed out either way.
            try { await ClearAsync(); } catch { }
        }
    }

    /// <summary>True if the exception chain contains a CryptographicException
    /// (stored payload can no longer be decrypted after a key rotation).</summary>
    private static bool IsUndecryptable(Exception ex)
    {
        // Walks the whole InnerException chain, since the CryptographicException is usually
        // wrapped by the storage layer. The loop ends when InnerException is null.
        for (Exception e = ex; e != null; e = e.InnerException!)
        {
            if (e is System.Security.Cryptography.CryptographicException)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A single permit: only one refresh runs at a time. Callers must release it themselves; this
    /// class never acquires it.
    /// </summary>
    public SemaphoreSlim RefreshLock { get; } = new(1, 1);

    public async Task SetAsync(
        string? token,
        string? refreshToken)
    {
        Token = token;
        // A fresh value counts as loaded, so a later EnsureLoadedAsync does not overwrite it with
        // the stored one.
        _loaded = true;

        await _storage.SetAsync(TokenKey, token);

        // An empty or null refresh token keeps the previously stored one, both in memory and in
        // storage. Only ClearAsync removes it.
        if (string.IsNullOrEmpty(refreshToken))
        {
            return;
        }


        RefreshToken = refreshToken;
        await _storage.SetAsync(RefreshKey, refreshToken);
    }

    public async Task ClearAsync()
    {
        // Memory is cleared before storage, so if a delete throws, the in-memory state is still
        // signed out.
        Token = null;
        RefreshToken = null;

        await _storage.DeleteAsync(TokenKey);
        await _storage.DeleteAsync(RefreshKey);
    }

    private static readonly string[] LegacyKeys =
        { "erp.token", "erp.refresh" };
}
