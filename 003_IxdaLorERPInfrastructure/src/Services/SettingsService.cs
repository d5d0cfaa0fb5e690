/*
 * Keeps an in-memory copy of stored settings and reads typed values from it, with writes going to
 * the database first. RefreshCacheAsync loads every row into the cache and marks it initialized;
 * until that call, Get and TryGet return the default or false. SetAsync, SetRawAsync and
 * DeleteAsync each open their own DI scope and DbContext, save, and then update the cache.
 * GetAllAsync queries the database directly, so it works before the cache is loaded. Cache keys
 * join the scope's byte value, the scope id or "_", and the key: a scope with byte value 0, no id
 * and key "Email.SmtpPort" gives "0|_|Email.SmtpPort".
 */
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// DB-backed implementation of <see cref="ISettingsService"/>.
/// 
/// Cache key layout: scope + "|" + scopeId + "|" + key.
/// </summary>
public sealed partial class SettingsService : ISettingsService
{
    private readonly IServiceScopeFactory _scopeFactory;
    /// <summary>
    /// The ordinal comparer makes key lookups exact and case-sensitive, so "email.smtpport" and
    /// "Email.SmtpPort" are different entries.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _cache = new(StringComparer.Ordinal);
    private readonly SemaphoreSlim _initLock = new(1, 1);
    private bool _initialized;

    public SettingsService(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    /// <summary>
    /// Returns defaultValue in three cases: the cache is not loaded yet, the key is absent, or the
    /// stored text cannot be converted to T.
    /// </summary>
    public T? Get<T>(string key, T? defaultValue = default, SettingScope scope = SettingScope.Global, Guid? scopeId = null)
    {
        if (!_initialized)
        {
            // Cache hasn't been loaded — caller must await the host's initial load first.
            return defaultValue;
        }

        var raw = _cache.TryGetValue(BuildKey(scope, scopeId, key), out var value) ? value : null;
        if (raw is null)
            return defaultValue;

        try
        {
            // Conversion can throw, for example a FormatException when "abc" is read as int. The
            // catch below turns any such exception into the default.
            return Deserialize<T>(raw);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Unlike Get, this separates a stored value from a missing or unconvertible one. False leaves
    /// value at default(T).
    /// </summary>
    public bool TryGet<T>(string key, out T? value, SettingScope scope = SettingScope.Global, Guid? scopeId = null)
    {
        value = default;
        if (!_initialized)
            return false;

        if (!_cache.TryGetValue(BuildKey(scope, scopeId, key), out var raw) || raw is null)
            return false;

        try
        {
            value = Deserialize<T>(raw);
            return true;
        }
        catch
        {
            value = default;
            return false;
        }
    }

    public async Task SetAsync<T>(string key, T? value, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default)
    {
        var serialized = Serialize(value);
        var cacheKey = BuildKey(scope, scopeId, key);

        using var dbScope = _scopeFactory.CreateScope();
        var ctx = dbScope.ServiceProvider.GetRequiredService<ERPDbContext>();

        var existing = await ctx.Settings
            .FirstOrDefaultAsync(s => s.Scope == scope && s.ScopeId == scopeId && s.Key == key, ct)
            .ConfigureAwait(false);

        if (existing is null)
        {
            ctx.Settings.Add(new Setting(key, serialized, scope, scopeId));
        }
        else
        {
            existing.SetValue(serialized);
        }

        await ctx.SaveChangesAsync(ct).ConfigureAwait(false);
        // The cache changes only after SaveChangesAsync succeeds, so a failed save leaves the
        // cache holding the previous value.
        _cache[cacheKey] = serialized;
    }

    /// <summary>Raw-string write that stores the value as given, without serialization.</summary>
    public async Task SetRawAsync(string key, string rawValue, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default)
    {
        var cacheKey = BuildKey(scope, scopeId, key);

        using var dbScope = _scopeFactory.CreateScope();
        var ctx = dbScope.ServiceProvider.GetRequiredService<ERPDbContext>();

        var existing = await ctx.Settings
            .FirstOrDefaultAsync(s => s.Scope == scope && s.ScopeId == scopeId && s.Key == key, ct)
            .ConfigureAwait(false);

        if (existing is null)
        {
            ctx.Settings.Add(new Setting(key, rawValue, scope, scopeId));
        }
        else
        {
            existing.SetValue(rawValue);
        }

        await ctx.SaveChangesAsync(ct).ConfigureAwait(false);
        _cache[cacheKey] = rawValue;
    }

    public async Task DeleteAsync(string key, SettingScope scope, Guid? scopeId = null, CancellationToken ct = default)
    {
        var cacheKey = BuildKey(scope, scopeId, key);

        using var dbScope = _scopeFactory.CreateScope();
        var ctx = dbScope.ServiceProvider.GetRequiredService<ERPDbContext>();

        var existing = await ctx.Settings
            .FirstOrDefaultAsync(s => s.Scope == scope && s.ScopeId == scopeId && s.Key == key, ct)
            .ConfigureAwait(false);
        // If no row matches, the method returns without saving and leaves the cache as it is.
        if (existing is null)
            return;

        ctx.Settings.Remove(existing);
        await ctx.SaveChangesAsync(ct).ConfigureAwait(false);
        // The cache entry is removed only after the delete has been saved.
        _cache.TryRemove(cacheKey, out _);
    }

    public async Task<IReadOnlyDictionary<string, string>> GetAllAsync(SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default)
    {
        using var dbScope = _scopeFactory.CreateScope();
        var ctx = dbScope.ServiceProvider.GetRequiredService<ERPDbContext>();

        // ToDictionaryAsync throws if two rows in this scope and id share a Key.
        return await ctx.Settings
            .Where(s => s.Scope == scope && s.ScopeId == scopeId)
            .ToDictionaryAsync(s => s.Key, s => s.Value, ct)
            .ConfigureAwait(false);
    }

    /// <summary>Reloads the full snapshot.</summary>
    public async Task RefreshCacheAsync(CancellationToken ct = default)
    {
        using var dbScope = _scopeFactory.CreateScope();
        var ctx = dbScope.ServiceProvider.GetRequiredService<ERPDbContext>();

        // Project to an anonymous type rather than materializing tracked Setting entities.
        var rows = await ctx.Settings
            .Select(s => new { s.Scope, s.ScopeId, s.Key, s.Value })
            .ToListAsync(ct)
            .ConfigureAwait(false);

        // Clear runs before the loop refills the cache, so a Get between the two finds no entry
        // and returns its default.
        _cache.Clear();
        foreach (var row in rows)
        {
            _cache[BuildKey(row.Scope, row.ScopeId, row.Key)] = row.Value;
        }

        // Set only after the whole snapshot is in place; this is what lets Get and TryGet start
        // reading the cache.
        _initialized = true;
    }

    // ---------------- Internals ----------------

    private static string BuildKey(SettingScope scope, Guid? scopeId, string key)
        => $"{(byte)scope}|{scopeId?.ToString() ?? "_"}|{key}";

    private static T? Deserialize<T>(string raw)
    {
        var t = typeof(T);
        // Unwraps Nullable<T>: for T = int?, underlying is int, so "42" parses to 42 and is cast
        // back to int?.
        var underlying = Nullable.GetUnderlyingType(t) ?? t;

        // Fast paths for primitives; anything else goes through Convert.ChangeType.
        if (underlying == typeof(string)) return (T?)(object?)raw;
        // bool.Parse accepts "True" or "false" in any letter case, but "1" throws.
        if (underlying == typeof(bool)) return (T?)(object?)bool.Parse(raw);
        if (underlying == typeof(byte)) return (T?)(object?)byte.Parse(raw, CultureInfo.InvariantCulture);
        if (underlying == typeof(int)) return (T?)(object?)int.Parse(raw, CultureInfo.InvariantCulture);
        if (underlying == typeof(long)) return (T?)(object?)long.Parse(raw, CultureInfo.InvariantCulture);
        if (underlying == typeof(decimal)) return (T?)(object?)decimal.Parse(raw, CultureInfo.InvariantCulture);
        if (underlying == typeof(double)) return (T?)(object?)double.Parse(raw, CultureInfo.InvariantCulture);
        if (underlying == typeof(Guid)) return (T?)(object?)Guid.Parse(raw);
        // RoundtripKind keeps the DateTimeKind written in the text, so a trailing "Z" yields a Utc
        // value.
        if (underlying == typeof(DateTime)) return (T?)(object?)DateTime.Parse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        // Enums are read from their integer text: "2" gives the member whose value is 2, while a
        // name such as "Active" makes long.Parse throw.
        if (underlying.IsEnum) return (T?)Enum.ToObject(underlying, long.Parse(raw, CultureInfo.InvariantCulture));

        // Other types need IConvertible support; otherwise ChangeType throws InvalidCastException,
        // which Get and TryGet catch.
        return (T?)System.Convert.ChangeType(raw, underlying, CultureInfo.InvariantCulture);
    }
}
