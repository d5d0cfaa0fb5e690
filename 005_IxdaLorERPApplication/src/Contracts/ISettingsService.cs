/*
 * Reads and writes settings by string key, scoped globally by default or by a scope plus optional
 * scope id. Reads are synchronous, while writes, deletes, listing and cache refresh are
 * asynchronous.
 */
using IxdaLor.ERP.Core.Domains.Settings;

namespace IxdaLor.ERP.Application.Contracts
{
    public interface ISettingsService
    {
        /// <summary>
        /// Get falls back to defaultValue, while TryGet reports the same lookup through a bool and
        /// an out value.
        /// </summary>
        T Get<T>(string key, T defaultValue = default!, SettingScope scope = SettingScope.Global, Guid? scopeId = null);
        bool TryGet<T>(string key, out T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null);

        Task SetAsync<T>(string key, T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null,
                         CancellationToken ct = default);
        /// <summary>
        /// Takes an already-formed nullable string, unlike SetAsync, which takes a typed value.
        /// </summary>
        Task SetRawAsync(string key, string? rawValue, SettingScope scope = SettingScope.Global, Guid? scopeId = null,
                         CancellationToken ct = default);
        Task DeleteAsync(string key, SettingScope scope, Guid? scopeId = null, CancellationToken ct = default);
        Task<IReadOnlyDictionary<string, string?>> GetAllAsync(SettingScope scope = SettingScope.Global,
                                                               Guid? scopeId = null, CancellationToken ct = default);
        Task RefreshCacheAsync(CancellationToken ct = default);
    }
}
