/*
 * Key/value setting with a scope and an optional scope id. IsProtected flags keys that end in the
 * protected suffix, and a mask constant is defined alongside it. SetValue replaces the value and
 * its audit stamp.
 */
namespace IxdaLor.ERP.Core.Domains.Settings
{
    public class Setting
    {
        public const string ProtectedSuffix = ".Protected";

        public const string ProtectedMask = "********";

        /// <summary>
        /// Ordinal match, so it is case-sensitive: "Mail.Password.Protected" matches, but
        /// "Mail.Password.protected" does not.
        /// </summary>
        public static bool IsProtected(string key) => key.EndsWith(ProtectedSuffix, StringComparison.Ordinal);

        public Guid Id { get; private set; } = Guid.NewGuid();
        public string Key { get; private set; } = string.Empty;

        private Setting() { }

        public Setting(string key, string value, SettingScope scope = SettingScope.Global, Guid? scopeId = null)
        {
            Key = key;
            Value = value;
            Scope = scope;
            ScopeId = scopeId;
            UpdatedAt = DateTime.Now;
        }

        public string Value { get; private set; }
        public SettingScope Scope { get; private set; }
        public Guid? ScopeId { get; private set; }
        public DateTime UpdatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }

        public void SetValue(string value, Guid? updatedBy = null)
        {
            Value = value;
            UpdatedAt = DateTime.Now;
            // Overwritten even when null is passed, which clears any earlier updater.
            UpdatedBy = updatedBy;
        }
    }
}
